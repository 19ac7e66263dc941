// Stand-in for enova365 (Soneta), which cannot be had here: Soneta.EwidencjaVat (VAT register documents).
using Soneta.Business;
using Soneta.Core;
using Soneta.Types;

namespace Soneta.EwidencjaVat
{
    public enum RodzajSprzedazyVAT { Towary, Uslugi, UslugiUproszczone, UslugiOdwrotneObciazenie, OdwrotneObciazenie, ProceduraMarzy }
    public enum RodzajZakupuVAT { Towary, Uslugi, UslugiUproszczone, Paliwo, PojazdyDo3500Kg, Eliminacja, Nieruchomosci, UslugiTransportuPublicznego, Inny }
    public enum OdliczeniaVAT { Odliczany, Nieodliczany, Warunkowo }
    public enum DzialalnoscGospodarcza { Prowadzona, NieProwadzona, ProwadzonaOcenianyDziałalnosc }

    public class EwidencjaVatModule : Module
    {
        public EwidencjaVatModule(Session session) : base(session) { ElemEwidencjiVAT = new Table(session, "ElemEwidencjiVAT"); }
        public static EwidencjaVatModule GetInstance(Session session) => session.GetModule(s => new EwidencjaVatModule(s));
        public Table ElemEwidencjiVAT { get; }
    }

    public class HandlowyEwidencja : DokEwidencji
    {
        public SubTable ElementyVAT => Related("ElemEwidencjiVAT", r => ((ElemEwidencjiVAT)r).Dokument == this);
    }

    // a line of a document's VAT table
    public class ElemEwidencjiVAT : Row
    {
        public ElemEwidencjiVAT(HandlowyEwidencja dokument) { Dokument = dokument; }
        public HandlowyEwidencja Dokument { get; }
        public DefinicjaStawkiVat DefinicjaStawki { get; set; }
        public Currency Netto { get; set; }
        public Currency VAT { get; set; }
        public Currency Brutto { get; set; }
        public RodzajZakupuVAT Rodzaj { get; set; }
        public RodzajSprzedazyVAT RodzajSprzedazy { get; set; }
        public OdliczeniaVAT Odliczenia { get; set; }
        public DzialalnoscGospodarcza Dzialalnosc { get; set; }
        public Percent NKUP { get; set; }
        public string KolumnaKPiR { get; set; } = "";
    }

    public class ZakupEwidencja : HandlowyEwidencja
    {
        public ZakupEwidencja() { Typ = TypDokumentu.Zakup; }
    }

    public class SprzedazEwidencja : HandlowyEwidencja
    {
        public SprzedazEwidencja() { Typ = TypDokumentu.Sprzedaz; }
    }
}
