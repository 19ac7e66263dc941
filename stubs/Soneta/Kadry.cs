// Stand-in for enova365 (Soneta), which cannot be had here: Soneta.Kadry (employees).
using System;
using System.Linq;
using Soneta.Business;
using Soneta.Kasa;

namespace Soneta.Kadry
{
    public class KadryModule : Module
    {
        public KadryModule(Session session) : base(session) { Pracownicy = new PracownikTable(session); }
        public static KadryModule GetInstance(Session session) => session.GetModule(s => new KadryModule(s));
        public PracownikTable Pracownicy { get; }

        public class PracownikTable : Table
        {
            public PracownikTable(Session session) : base(session, "Pracownicy") { }
            public TableIndex<string, Pracownik> WgKodu =>
                new TableIndex<string, Pracownik>(kod => Rows.Cast<Pracownik>().FirstOrDefault(p => string.Equals(p.Kod, kod, StringComparison.OrdinalIgnoreCase)));
        }
    }

    public class Pracownik : Row, IPodmiotKasowy
    {
        public string Kod { get; set; } = "";
    }
}
