using System.Diagnostics;
using Soneta.Business;
using Soneta.Import;
using dalreFen;

namespace TeldaRia.Classes
{
    /// <summary>
    /// Dodawanie dokumentów Saldeo innych niż zakup i sprzedaż.
    /// </summary>
    public static class AddDocuments
    {
        /// <summary>
        /// Dokument "Faktura importowa - enova" jako faktura importowa w ewidencji VAT enova.
        /// </summary>
        public static bool AddFI(DOCUMENT dok, ref RESPONSE dokumenty, Context ct, ref DokParam dokpar)
        {
            Obsluga obsluga = new Obsluga(dokpar.Oczekiwanie, ct.Session, ct);
            if (obsluga.Dodaj_ewidencje(new FakturaImportowaEwidencja(), dok, ct.Session, dokumenty.CONTRACTORS, dokpar) == 1)
                return true;
            Trace.WriteLine(obsluga.Wynik, Common.TraceName);
            return false;
        }
    }
}
