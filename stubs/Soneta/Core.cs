// Stand-in for enova365 (Soneta), which cannot be had here: Soneta.Core (company data, VAT rates, document registers, dictionaries).
using System;
using System.Linq;
using Soneta.Business;
using Soneta.Ksiega;
using Soneta.Types;

namespace Soneta.Core
{
    public interface IPodmiot
    {
        string Kod { get; }
    }

    public interface IElementSlownika
    {
        string Segment { get; }
    }

    public enum StatusStawkiVat { Opodatkowana, Zw, NiePodlega, Brutto }
    public enum TypDokumentu { Inny, Zakup, Sprzedaz }
    public enum StanEwidencji { Bufor, Wprowadzony }

    public class Adres
    {
        public string Ulica { get; set; } = "";
        public string NrDomu { get; set; } = "";
        public string NrLokalu { get; set; } = "";
        public string KodPocztowyS { get; set; } = "";
        public string ZagranicznyKodPocztowy { get; set; } = "";
        public string Miejscowosc { get; set; } = "";
        public string KodKraju { get; set; } = "PL";
        public string Telefon { get; set; } = "";
    }

    public class Pieczatka
    {
        public string Nazwa { get; set; } = "";
        public string NazwaPelna { get; set; } = "";
        public string NIP { get; set; } = "";
        public string EuVAT { get; set; } = "";
        public Adres Adres { get; } = new Adres();
    }

    public class CoreModule : Module
    {
        public CoreModule(Session session) : base(session)
        {
            Config = new ConfigInfo(session);
            DefStawekVat = new DefinicjaStawkiVatTable(session);
            DokEwidencja = new DokEwidencjaTable(session);
            DefDokumentow = new DefDokumentowTable(session);
            CentraKosztow = new CentraKosztow(session);
        }
        public static CoreModule GetInstance(Session session) => session.GetModule(s => new CoreModule(s));
        public static CoreModule GetInstance(Context context) => GetInstance(context.Session ?? throw new ArgumentException("Kontekst bez sesji"));

        public ConfigInfo Config { get; }
        public DefinicjaStawkiVatTable DefStawekVat { get; }
        public DokEwidencjaTable DokEwidencja { get; }
        public DefDokumentowTable DefDokumentow { get; }
        public CentraKosztow CentraKosztow { get; }

        public class ConfigInfo
        {
            public ConfigInfo(Session session) { Firma = new FirmaInfo(session.Login.Database.Pieczątka); }
            public FirmaInfo Firma { get; }
        }
        public class FirmaInfo
        {
            public FirmaInfo(Pieczatka pieczatka) { Pieczątka = pieczatka; }
            public Pieczatka Pieczątka { get; }
        }

        public class DefinicjaStawkiVatTable : Table
        {
            public DefinicjaStawkiVatTable(Session session) : base(session, "DefStawekVat") { }
            public DefinicjaStawkiVat this[StatusStawkiVat status, Percent procent, bool rolnicza] =>
                Rows.Cast<DefinicjaStawkiVat>().FirstOrDefault(d => !d.Blokada && d.Status == status && d.Procent == procent && d.Rolnicza == rolnicza);
            public DefinicjaStawkiVat NiePodlega => this[StatusStawkiVat.NiePodlega, Percent.Zero, false];
            public TableIndex<string, DefinicjaStawkiVat> WgKodu =>
                new TableIndex<string, DefinicjaStawkiVat>(kod => Rows.Cast<DefinicjaStawkiVat>().FirstOrDefault(d => d.Kod == kod));
        }

        public class DokEwidencjaTable : Table
        {
            public DokEwidencjaTable(Session session) : base(session, "DokEwidencja") { }
            public TableIndex<TypDokumentu, SubTable> WgTyp =>
                new TableIndex<TypDokumentu, SubTable>(typ => new SubTable(this, r => ((DokEwidencji)r).Typ == typ));
        }

        public class DefDokumentowTable : Table
        {
            public DefDokumentowTable(Session session) : base(session, "DefDokumentow") { }
            public TableIndex<TypDokumentu, SubTable> WgTypu =>
                new TableIndex<TypDokumentu, SubTable>(typ => new SubTable(this, r => ((DefinicjaDokumentu)r).Typ == typ));
        }

        // the generated base of DokEwidencji
        public class DokEwidencjiRow : Row
        {
            public string Numer { get; set; }
            public TypDokumentu Typ { get; set; }
            public DefinicjaDokumentu Definicja { get; set; }
            public Date DataDokumentu { get; set; }
            public string NumerDokumentu { get; set; } = "";
            public string Opis { get; set; } = "";
            public IPodmiot Podmiot { get; set; }
            public Date DataWplywu { get; set; }
            public Date DataEwidencji { get; set; }
            public Date DataOperacji { get; set; }
            public string NumerDodatkowy { get; set; } = "";
            public StanEwidencji Stan { get; set; }

            protected internal override void OnAdding()
            {
                if (string.IsNullOrEmpty(Numer))
                {
                    string symbol = Definicja?.Symbol ?? Typ.ToString().ToUpperInvariant();
                    int n = RowsOf<DokEwidencjiRow>(Table.Name).Count(d => d.Definicja == Definicja && d.Typ == Typ) + 1;
                    Numer = $"{symbol}/{n:000000}/{(DataDokumentu.IsEmpty ? Date.Today : DataDokumentu).Year}";
                }
            }
        }
    }

    public class DokEwidencji : CoreModule.DokEwidencjiRow
    {
        // the register entry itself (as enova's Ewidencja of a document)
        public DokEwidencji Ewidencja => this;
        public SubTable Dekrety => Related("Dekrety", r => ((Dekret)r).Dokument == this);
    }

    public class DefinicjaDokumentu : Row
    {
        public string Symbol { get; set; } = "";
        public TypDokumentu Typ { get; set; }
        public bool Blokada { get; set; }
    }

    public class DefinicjaStawkiVat : Row
    {
        public string Kod { get; set; } = "";
        public StatusStawkiVat Status { get; set; }
        public Percent Procent { get; set; }
        public bool Rolnicza { get; set; }
        public bool Blokada { get; set; }
        // the base rate this one belongs to (itself)
        public DefinicjaStawkiVat BazaVatowska => this;
    }

    public class CentraKosztow : Table
    {
        public CentraKosztow(Session session) : base(session, "CentraKosztow") { }
        public TableIndex<string, CentrumKosztow> WgNazwy =>
            new TableIndex<string, CentrumKosztow>(n => Rows.Cast<CentrumKosztow>().FirstOrDefault(c => c.Nazwa == n));
    }

    public class CentrumKosztow : Row
    {
        public string Nazwa { get; set; } = "";
        public string Opis { get; set; } = "";
        public bool Zablokowane { get; set; }
    }

    public class ElemSlownika : Row, IElementSlownika
    {
        public string Symbol { get; set; } = "";
        public string Segment => Symbol;
        public override string ToString() => Symbol;
    }
}
