/*
 * Collects the import options in one object. The constructor reads each add-in setting through
 * DravevanSaldeoContext.Get, which falls back to the given default when a setting is missing or
 * does not convert. The public setters let a caller with a dialog overwrite those values
 * afterwards. The object is then passed by reference into adding documents, where AddFI gives
 * Oczekiwanie to Obsluga and the whole object to Dodaj_ewidencje.
 */
using Soneta.Business;
using TeldaRia.Configuration;

namespace TeldaRia.Classes
{
    /// <summary>
    /// Parametry importu z Saldeo. Konstruktor odczytuje ustawienia dodatku (akcje bez okna), akcje z oknem nadpisują je parametrami.
    /// </summary>
    public class DokParam
    {
        public DokParam(Context context)
        {
            // For example, with no OdpowiedzSaldeo setting this gives 3, a stored " 5 " is trimmed
            // and gives 5, and "abc" fails conversion and also gives 3. Every line below follows
            // the same rule.
            Oczekiwanie = DravevanSaldeoContext.Get<int>(context, "OdpowiedzSaldeo", 3);
            Wprowadzony = DravevanSaldeoContext.Get<bool>(context, "StatusWprowadzony", false);
            Kod_generuje_enova = DravevanSaldeoContext.Get<bool>(context, "KodKontrahentaGenerowanyWGEnova", true);
            Do_nr_dodatkowy = DravevanSaldeoContext.Get<bool>(context, "NumerZSaldeoJakoNumerDodatkowy", true);
            Bez_platnosci = DravevanSaldeoContext.Get<bool>(context, "UsunPlatnosc", false);
            Termin_platnosci = DravevanSaldeoContext.Get<bool>(context, "TerminPlatnosciDataDokumentu", true);
            ImportowacObrazyDok = DravevanSaldeoContext.Get<bool>(context, "ImportowacObrazyDok", false);
            Url = DravevanSaldeoContext.Get<string>(context, "Url", "");
            // Enum settings are stored as integers and cast, so an absent setting yields the enum
            // member with value 0. Each key is read exactly as spelled here.
            TerminWgUmowy = (terminWgUmowy)DravevanSaldeoContext.Get<int>(context, "TerninPlatWgUmowy", 0);
            IloscDniTermPlat = DravevanSaldeoContext.Get<int>(context, "IloscDniTermPlat", 30);
            DataEwidencjiTyp = (dataEwidencji)DravevanSaldeoContext.Get<int>(context, "DataEwidencjiTyp", 0);
            RozliczOperacjeBankowe = DravevanSaldeoContext.Get<bool>(context, "RozliczenieOperacjiBankowych", false);
            TypDatyNaWyciagu = (wycTypDat)DravevanSaldeoContext.Get<int>(context, "DataTyp", 0);
            TowaryMaterialyDoHandlu = DravevanSaldeoContext.Get<bool>(context, "TowaryMaterialyDoHandlu", false);
        }

        public int Oczekiwanie { get; set; }
        public bool Wprowadzony { get; set; }
        public bool Kod_generuje_enova { get; set; }
        public bool Do_nr_dodatkowy { get; set; }
        public bool Bez_platnosci { get; set; }
        public bool Termin_platnosci { get; set; }
        public bool ImportowacObrazyDok { get; set; }
        public string Url { get; set; }
        public terminWgUmowy TerminWgUmowy { get; set; }
        public int IloscDniTermPlat { get; set; }
        public dataEwidencji DataEwidencjiTyp { get; set; }
        public bool RozliczOperacjeBankowe { get; set; }
        public wycTypDat TypDatyNaWyciagu { get; set; }
        public bool TowaryMaterialyDoHandlu { get; set; }
    }
}
