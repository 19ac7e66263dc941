// Stand-in for enova365 (Soneta), which cannot be had here: Soneta.EwidencjaVat (VAT register documents).
using Soneta.Business;
using Soneta.Core;

namespace Soneta.EwidencjaVat
{
    public enum RodzajSprzedazyVAT { Towary, Uslugi, UslugiUproszczone, UslugiOdwrotneObciazenie, OdwrotneObciazenie, ProceduraMarzy }
    public enum RodzajZakupuVAT { Towary, Uslugi, UslugiUproszczone, Paliwo, PojazdyDo3500Kg, Eliminacja, Nieruchomosci, UslugiTransportuPublicznego, Inny }
    public enum OdliczeniaVAT { Odliczany, Nieodliczany, Warunkowo }
    public enum DzialalnoscGospodarcza { Prowadzona, NieProwadzona, ProwadzonaOcenianyDziałalnosc }

    public class EwidencjaVatModule : Module
    {
        public EwidencjaVatModule(Session session) : base(session) { }
        public static EwidencjaVatModule GetInstance(Session session) => session.GetModule(s => new EwidencjaVatModule(s));
    }

    public class HandlowyEwidencja : DokEwidencji { }

    public class ZakupEwidencja : HandlowyEwidencja
    {
        public ZakupEwidencja() { Typ = TypDokumentu.Zakup; }
    }

    public class SprzedazEwidencja : HandlowyEwidencja
    {
        public SprzedazEwidencja() { Typ = TypDokumentu.Sprzedaz; }
    }
}
