// Stand-in for enova365 (Soneta), which cannot be had here: Soneta.Kasa (cash/bank registers, reports, payments, settlements).
using System;
using System.Linq;
using System.Text;
using Soneta.Business;
using Soneta.Core;
using Soneta.CRM;
using Soneta.Types;
using Soneta.Waluty;

namespace Soneta.Kasa
{
    public interface IPodmiotKasowy : IPodmiot { }

    public enum TypEwidencjiSP { Kasowa, Bankowa }
    public enum StanRozliczenia { Brak, Częściowe, Całkowite }

    public class KasaModule : Module
    {
        public KasaModule(Session session) : base(session)
        {
            EwidencjeSP = new Table(session, "EwidencjeSP");
            RaportyESP = new Table(session, "RaportyESP");
            Zaplaty = new Table(session, "Zaplaty");
            Platnosci = new PlatnoscTable(session);
            RozliczeniaSP = new Table(session, "RozliczeniaSP");
            SposobyZaplaty = new Table(session, "SposobyZaplaty");
            RachBankPodmiot = new Table(session, "RachBankPodmiot");
        }
        public static KasaModule GetInstance(Session session) => session.GetModule(s => new KasaModule(s));
        public Table EwidencjeSP { get; }
        public Table RaportyESP { get; }
        public Table Zaplaty { get; }
        public PlatnoscTable Platnosci { get; }
        public Table RozliczeniaSP { get; }
        public Table SposobyZaplaty { get; }
        public Table RachBankPodmiot { get; }

        public class PlatnoscTable : Table
        {
            public PlatnoscTable(Session session) : base(session, "Platnosci") { }
            public TableIndex<IPodmiotKasowy, SubTable> WgPodmiot =>
                new TableIndex<IPodmiotKasowy, SubTable>(p => new SubTable(this, r => ((Platnosc)r).Podmiot == p));
        }
    }

    public class NumerRachunku
    {
        public NumerRachunku(string pelny = "") { Pełny = pelny; }
        // the number as entered, e.g. "PL61 1090 1014 0000 0712 1981 2874"
        public string Pełny { get; set; }
        // the 26 digits of the NRB
        public string PełnyNRB
        {
            get
            {
                var sb = new StringBuilder();
                foreach (char c in Pełny ?? "") if (char.IsDigit(c)) sb.Append(c);
                return sb.ToString();
            }
        }
        public override string ToString() => Pełny ?? "";
    }

    public class RachunekBankowy
    {
        public NumerRachunku Numer { get; set; } = new NumerRachunku();
    }

    public class EwidencjaSP : Row
    {
        public TypEwidencjiSP Typ { get; set; }
        public string Symbol { get; set; } = "";
        public string Nazwa { get; set; } = "";
        public bool Blokada { get; set; }
        public RachunekBankowy Rachunek { get; } = new RachunekBankowy();
        // the register's currency; PLN unless set
        public Waluta Waluta { get; set; }
        protected internal override void OnAdding()
        {
            if (Waluta == null) Waluta = RowsOf<Waluta>("Waluty").FirstOrDefault(w => w.Guid == Waluta.PLN);
        }
    }

    public class RaportESP : Row
    {
        FromTo okres;
        public RaportESP(Session session, EwidencjaSP kasa) { Session = session; Kasa = kasa; }
        public EwidencjaSP Kasa { get; }
        public string Numer { get; set; }
        public bool Zamknięty { get; set; }
        // reports of one register may not overlap
        public FromTo Okres
        {
            get => okres;
            set
            {
                if (Table != null) Sprawdz(value);
                okres = value;
            }
        }
        public Date OkresDzien { get => okres.From; set => Okres = new FromTo(value, value); }

        void Sprawdz(FromTo o)
        {
            if (o.IsEmpty) return;
            var inny = Table.Root.Rows.Cast<RaportESP>().FirstOrDefault(r => r != this && r.Kasa == Kasa && !r.okres.IsEmpty && r.okres.Overlaps(o));
            if (inny != null)
                throw new DuplicatedRowException($"Raport {inny.Numer} ewidencji {Kasa?.Symbol} za okres {inny.okres} pokrywa się z okresem {o}", inny);
        }
        protected internal override void OnAdding()
        {
            Sprawdz(okres);
            if (string.IsNullOrEmpty(Numer))
                Numer = $"{Kasa?.Symbol}/{Table.Root.Rows.Cast<RaportESP>().Count(r => r.Kasa == Kasa) + 1:0000}";
        }
    }

    public class Zaplata : Row
    {
        Currency? kwotaRaportu;
        protected Zaplata(RaportESP raport) { Raport = raport; if (raport != null) DataDokumentu = raport.Okres.From; }
        public RaportESP Raport { get; }
        public EwidencjaSP Ewidencja => Raport?.Kasa;
        // the document the payment belongs to: its bank/cash report
        public Row Dokument => Raport;
        public bool Zwrot { get; set; }
        public Currency Kwota { get; set; }
        public Date DataDokumentu { get; set; }
        public string Opis { get; set; } = "";
        public IPodmiotKasowy Podmiot { get; set; }
        public bool Rozliczana { get; set; } = true;
        public double Kurs { get; set; } = 1;
        public Currency WartoscWgKursu { get; set; }
        // the amount in the register's currency: the amount itself when the currencies agree, unless set
        public Currency KwotaRaportu
        {
            get => kwotaRaportu ?? (Kwota.Symbol == (Ewidencja?.Waluta?.Symbol ?? "PLN") ? Kwota : new Currency(0m, Ewidencja?.Waluta?.Symbol));
            set => kwotaRaportu = value;
        }
    }

    public class WplataRaport : Zaplata { public WplataRaport(RaportESP raport) : base(raport) { } }
    public class WyplataRaport : Zaplata { public WyplataRaport(RaportESP raport) : base(raport) { } }

    public class Platnosc : Row
    {
        public Row Dokument { get; set; }
        public IPodmiotKasowy Podmiot { get; set; }
        public string NumerDokumentu { get; set; } = "";
        public Currency Kwota { get; set; }
        public Date Termin { get; set; }
        public Currency Rozliczono { get; set; }
        public StanRozliczenia StanRozliczenia { get; set; }
        public override string ToString() => $"{NumerDokumentu} {Kwota}";
    }

    // settles a payment with a receipt/payout; adding it updates the payment's state
    public class RozliczenieSP : Row
    {
        public RozliczenieSP(Platnosc platnosc, Zaplata zaplata)
        {
            Platnosc = platnosc ?? throw new ArgumentNullException(nameof(platnosc));
            Zaplata = zaplata ?? throw new ArgumentNullException(nameof(zaplata));
            decimal pozostalo = platnosc.Kwota.Value - platnosc.Rozliczono.Value;
            Kwota = new Currency(Math.Min(Math.Abs(zaplata.Kwota.Value), pozostalo), platnosc.Kwota.Symbol);
        }
        public Platnosc Platnosc { get; }
        public Zaplata Zaplata { get; }
        public Currency Kwota { get; }
        protected internal override void OnAdding()
        {
            if (Platnosc.StanRozliczenia == StanRozliczenia.Całkowite)
                throw new InvalidOperationException($"Płatność {Platnosc} jest już rozliczona");
        }
        protected internal override void OnAdded()
        {
            Platnosc.Rozliczono = new Currency(Platnosc.Rozliczono.Value + Kwota.Value, Platnosc.Kwota.Symbol);
            Platnosc.StanRozliczenia = Platnosc.Rozliczono.Value >= Platnosc.Kwota.Value ? StanRozliczenia.Całkowite : StanRozliczenia.Częściowe;
        }
    }

    public class SposobZaplaty : Row
    {
        public string Nazwa { get; set; } = "";
        public bool Blokada { get; set; }
    }

    public class RachunekBankowyKontrahenta : Row
    {
        public RachunekBankowyKontrahenta(Kontrahent podmiot) { Podmiot = podmiot; }
        public Kontrahent Podmiot { get; }
        public bool Blokada { get; set; }
        public RachunekBankowy Rachunek { get; } = new RachunekBankowy();
    }
}
