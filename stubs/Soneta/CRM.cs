// Stand-in for enova365 (Soneta), which cannot be had here: Soneta.CRM (contractors).
using System;
using System.Linq;
using System.Text;
using Soneta.Business;
using Soneta.Core;
using Soneta.Kasa;

namespace Soneta.CRM
{
    public enum StatusPodmiotu { PodmiotGospodarczy, Finalny }
    public enum RodzajPodmiotu { Krajowy, Unijny, UnijnyTrójstronny, Zagraniczny, ZagranicznyBezVAT, KrajowyPodatnikNabywca, Eksportowy, EksportowyTaxFree }

    public class CRMModule : Module
    {
        public CRMModule(Session session) : base(session) { Kontrahenci = new KontrahentTable(session); }
        public static CRMModule GetInstance(Session session) => session.GetModule(s => new CRMModule(s));
        public KontrahentTable Kontrahenci { get; }

        public class KontrahentTable : Table
        {
            public KontrahentTable(Session session) : base(session, "Kontrahenci") { }
            // codes are unique regardless of letter case
            public TableIndex<string, Kontrahent> WgKodu =>
                new TableIndex<string, Kontrahent>(kod => Rows.Cast<Kontrahent>().FirstOrDefault(k => string.Equals(k.Kod, kod, StringComparison.OrdinalIgnoreCase)));
            // by EU VAT number or NIP, ignoring dashes and spaces
            public TableIndex<string, SubTable> WgEuVAT =>
                new TableIndex<string, SubTable>(nr => new SubTable(this, r => ((Kontrahent)r).MaNumerVat(nr)));
        }
    }

    public class Kontrahent : Row, IPodmiotKasowy
    {
        string kod = "";
        public string Kod
        {
            get => kod;
            set
            {
                value = value ?? "";
                if (Table != null) Sprawdz(value);
                kod = value;
            }
        }
        public string Nazwa { get; set; } = "";
        public string EuVAT { get; set; } = "";
        // the Polish NIP taken from EuVAT (its "PL" prefix dropped); "" for a foreign number
        public string NIP
        {
            get
            {
                string n = Normalizuj(EuVAT);
                if (n.Length > 2 && char.IsLetter(n[0]) && char.IsLetter(n[1])) return n.StartsWith("PL") ? n.Substring(2) : "";
                return n;
            }
        }
        public string KodKraju => Adres.KodKraju;
        public bool Blokada { get; set; }
        public int Termin { get; set; }
        public StatusPodmiotu StatusPodmiotu { get; set; }
        public RodzajPodmiotu RodzajPodmiotu { get; set; }
        public RodzajPodmiotu RodzajPodmiotuZakup { get; set; }
        public Adres Adres { get; } = new Adres();
        public SubTable Rachunki => Related("RachBankPodmiot", r => ((RachunekBankowyKontrahenta)r).Podmiot == this);

        public bool MaNumerVat(string numer)
        {
            string n = Normalizuj(numer);
            return n.Length > 0 && (Normalizuj(EuVAT) == n || NIP == n);
        }
        static string Normalizuj(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s ?? "") if (char.IsLetterOrDigit(c)) sb.Append(char.ToUpperInvariant(c));
            return sb.ToString();
        }

        void Sprawdz(string nowyKod)
        {
            var inny = Table.Root.Rows.Cast<Kontrahent>().FirstOrDefault(k => k != this && string.Equals(k.Kod, nowyKod, StringComparison.OrdinalIgnoreCase));
            if (inny != null)
                throw new DuplicatedRowException($"Kontrahent o kodzie '{nowyKod}' już istnieje.", inny);
        }

        protected internal override void OnAdding()
        {
            if (string.IsNullOrEmpty(kod))
            {
                // a code numbered by enova
                var kody = Table.Root.Rows.Cast<Kontrahent>().Select(k => k.Kod.ToUpperInvariant()).ToList();
                int n = kody.Count + 1;
                while (kody.Contains($"K{n:00000}")) n++;
                kod = $"K{n:00000}";
            }
            else Sprawdz(kod);
        }
    }
}
