using System;
using Soneta.Business;

namespace TeldaRia.Classes
{
    public class RejestryPlatnosciWorkerParams : DravevanSaldeoContext
    {
        public RejestryPlatnosciWorkerParams(Context context) : base(context)
        {
        }

        public object Wyslij()
        {
            throw new NotImplementedException("Eksport rejestrów i sposobów płatności (J10) - issue 7");
        }
    }
}
