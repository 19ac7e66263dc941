// Stand-in for enova365 (Soneta), which cannot be had here: Soneta.Ksiega (accounts, postings, matrices, analytic descriptions).
using System.Collections.Generic;
using System.Linq;
using Soneta.Business;
using Soneta.Core;
using Soneta.Kasa;
using Soneta.Types;

namespace Soneta.Ksiega
{
    public class KsiegaModule : Module
    {
        public KsiegaModule(Session session) : base(session)
        {
            Matryce = new MatrycaTable(session);
            OpisAnalityczny = new Table(session, "OpisAnalityczny");
            Konta = new Konta(session);
        }
        public static KsiegaModule GetInstance(Session session) => session.GetModule(s => new KsiegaModule(s));
        public MatrycaTable Matryce { get; }
        public Table OpisAnalityczny { get; }
        public Konta Konta { get; }

        public class MatrycaTable : Table
        {
            public MatrycaTable(Session session) : base(session, "Matryce") { }
            public TableIndex<string, Matryca> WgSymbol =>
                new TableIndex<string, Matryca>(s => Rows.Cast<Matryca>().FirstOrDefault(m => m.Symbol == s));
        }
    }

    public class Matryca : Row
    {
        public string Symbol { get; set; } = "";
        public override string ToString() => Symbol;
    }

    // a payment matrix; Execute records each application (its payment)
    public class MatrycaZaplaty : Matryca
    {
        public List<Wykonanie> Wykonania { get; } = new List<Wykonanie>();
        public void Execute(Row dokument, Zaplata zaplata, Params parametry) => Wykonania.Add(new Wykonanie(zaplata));
        public class Wykonanie
        {
            public Wykonanie(Zaplata zaplata) { Zaplata = zaplata; }
            public Zaplata Zaplata { get; }
        }
    }

    public class OkresObrachunkowy : Row { }

    public class Konta : Table
    {
        public Konta(Session session) : base(session, "Konta") { }
    }

    public class Konto : Row
    {
        public OkresObrachunkowy Okres { get; set; }
        public string Symbol { get; set; } = "";
        public string Nazwa { get; set; } = "";
        public string NazwaPelna { get; set; } = "";
        public string Kod { get; set; } = "";
        public string Grupa { get; set; } = "";
        public bool Syntetyczne { get; set; }
        public bool ZabronioneKsiegowanie { get; set; }
    }

    public class ZapisKPiR
    {
        public int Lp { get; set; }
    }

    public class Dekret : Row
    {
        public Row Dokument { get; set; }
        public string Numer { get; set; } = "";
        public ZapisKPiR KPiR { get; set; } = new ZapisKPiR();
    }

    public class ElemOpisuAnalitycznego : Row
    {
        public string Wymiar { get; set; } = "";
        public string Symbol { get; set; } = "";
        public Currency Kwota { get; set; }
        public Currency KwotaDodatkowa { get; set; }
        public string Opis { get; set; } = "";
        public CentrumKosztow CentrumKosztow { get; set; }
    }

    public class ElementOpisuEwidencji : ElemOpisuAnalitycznego
    {
        public ElementOpisuEwidencji(DokEwidencji ewidencja) { Ewidencja = ewidencja; }
        public DokEwidencji Ewidencja { get; }
    }

    public class ElementOpisuZrodla : ElemOpisuAnalitycznego
    {
        public ElementOpisuZrodla(Zaplata zaplata) { Zaplata = zaplata; }
        public Zaplata Zaplata { get; }
    }
}
