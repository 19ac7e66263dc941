// Stand-in for enova365 (Soneta), which cannot be had here: Soneta.Towary (goods and contractors' codes for them).
using Soneta.Business;
using Soneta.CRM;

namespace Soneta.Towary
{
    public class TowaryModule : Module
    {
        public TowaryModule(Session session) : base(session)
        {
            Towary = new Table(session, "Towary");
            KodyTwrKontrahent = new Table(session, "KodyTwrKontrahent");
        }
        public static TowaryModule GetInstance(Session session) => session.GetModule(s => new TowaryModule(s));
        public Table Towary { get; }
        public Table KodyTwrKontrahent { get; }
    }

    public class Jednostka
    {
        public Jednostka(string kod) { Kod = kod; }
        public string Kod { get; }
        public override string ToString() => Kod;
    }

    public class Towar : Row
    {
        public string Kod { get; set; } = "";
        public string Nazwa { get; set; } = "";
        public bool Blokada { get; set; }
        public Jednostka Jednostka { get; set; } = new Jednostka("szt");
        public string PKWiU { get; set; } = "";
        public SubTable KodyKontrahenta => Related("KodyTwrKontrahent", r => ((KodTwrKontrahent)r).Towar == this);
        public override string ToString() => Kod;
    }

    // a contractor's own code for a good
    public class KodTowaru
    {
        public KodTowaru(string kod, string nazwa = "") { Kod = kod; Nazwa = nazwa; }
        public string Kod { get; }
        public string Nazwa { get; }
        public override string ToString() => Kod;
    }

    public class KodTwrKontrahent : Row
    {
        public Towar Towar { get; set; }
        public Kontrahent Kontrahent { get; set; }
        public KodTowaru Kod { get; set; }
        public override string ToString() => Kod?.ToString();
    }
}
