// Stand-in for enova365 (Soneta), which cannot be had here: Soneta.Deklaracje (tax declarations).
using System.Collections.Generic;
using System.Linq;
using Soneta.Business;
using Soneta.Kasa;
using Soneta.Types;

namespace Soneta.Deklaracje
{
    public class NumerDeklaracji
    {
        public NumerDeklaracji(int numer) { Numer = numer; }
        public int Numer { get; }
    }
}

namespace Soneta.Deklaracje.PIT
{
    // the base of the declarations the add-in reports
    public class PIT : Row
    {
        public string Typ { get; set; } = "";
        public YearMonth RokMiesiac { get; set; }
        public FromTo Okres { get; set; }
        public Date Data { get; set; }
        public NumerDeklaracji Numer { get; set; } = new NumerDeklaracji(1);
        public PIT DeklaracjaKorygowana { get; set; }
        // the payments made for this declaration
        public List<Platnosc> Platnosci => RowsOf<Platnosc>("Platnosci").Where(p => p.Dokument == this).ToList();
    }

    public class PIT5 : PIT
    {
        public decimal DoZaplaty { get; set; }
    }
}

namespace Soneta.Deklaracje.VAT
{
    public class VAT7 : global::Soneta.Deklaracje.PIT.PIT
    {
        public decimal DoZaplaty { get; set; }
        public decimal NaKonto { get; set; }
        public decimal DoPrzeniesienia { get; set; }
    }
}
