using System;
using Soneta.Business;
using dalreFen;

namespace TeldaRia.Classes
{
    public static class AddDocuments
    {
        public static bool AddFI(DOCUMENT dok, ref RESPONSE dokumenty, Context ct, ref DokParam dokpar)
        {
            throw new NotImplementedException("Faktura importowa (J5) - issue 5");
        }
    }
}
