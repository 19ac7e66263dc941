/*
 * Holds one VAT line built from a Saldeo document item: rate definition, column, amounts, and the
 * purchase or sale kind, deductions and activity. Each of those last four is paired with a flag
 * telling whether it was assigned.
 */
using Soneta.Core;
using Soneta.Types;
using Soneta.EwidencjaVat;

namespace TeldaRia.Classes
{
    /// <summary>
    /// Pozycja tabeli VAT dokumentu budowana z pozycji dokumentu Saldeo; ustawienie rodzaju, odliczeń i działalności zapamiętuje, że zostały podane.
    /// </summary>
    public class Pozycja_VAT
    {
        private RodzajZakupuVAT rodzaj;
        private RodzajSprzedazyVAT rodzajSprzedazy;
        private OdliczeniaVAT odliczenia;
        private DzialalnoscGospodarcza dzialalnosc;

        public DefinicjaStawkiVat DefinicjaStawki { get; set; }
        public RodzajZakupuVAT Rodzaj { get { return rodzaj; } set { rodzaj = value; rodzaj_isSet = true; } }
        public RodzajSprzedazyVAT RodzajSprzedazy { get { return rodzajSprzedazy; } set { rodzajSprzedazy = value; rodzajSprzedazy_isSet = true; } }
        public OdliczeniaVAT Odliczenia { get { return odliczenia; } set { odliczenia = value; odliczenia_isSet = true; } }
        public DzialalnoscGospodarcza Dzialalnosc { get { return dzialalnosc; } set { dzialalnosc = value; dzialalnosc_isSet = true; } }
        public string kolumna { get; set; }
        public Percent NKUP_procent { get; set; }
        public Currency Netto { get; set; }
        public Currency VAT { get; set; }
        public Currency Brutto { get; set; }
        /// <summary>
        /// Each flag turns true only through its property's setter, so assigning even the default
        /// value counts as given. Code using the line can therefore tell a given value from an
        /// untouched field. The flags are public and can also be set directly.
        /// </summary>
        public bool odliczenia_isSet { get; set; }
        public bool rodzaj_isSet { get; set; }
        public bool rodzajSprzedazy_isSet { get; set; }
        public bool dzialalnosc_isSet { get; set; }
    }
}
