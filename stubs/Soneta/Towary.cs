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
        }
        public static TowaryModule GetInstance(Session session) => session.GetModule(s => new TowaryModule(s));
        public Table Towary { get; }
    }

    public class Jednostka
    {
        public Jednostka(string kod) { Kod = kod; }
        public string Kod { get; }
    }

    public class Towar : Row
    {
        public string Kod { get; set; } = "";
        public string Nazwa { get; set; } = "";
        public bool Blokada { get; set; }
        public Jednostka Jednostka { get; set; } = new Jednostka("szt");
        public string PKWiU { get; set; } = "";
        public SubTable KodyKontrahenta => Related("KodyTwrKontrahent", r => ((KodTwrKontrahent)r).Towar == this);
    }

    // a contractor's own code for a good
    public class KodTowaru
    {
        public string Kod { get; }
    }

    public class KodTwrKontrahent : Row
    {
        public Towar Towar { get; set; }
        public Kontrahent Kontrahent { get; set; }
        public KodTowaru Kod { get; set; }
    }
}
