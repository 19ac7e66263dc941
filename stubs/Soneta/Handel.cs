// Stand-in for enova365 (Soneta), which cannot be had here: Soneta.Handel (trade documents and their positions).
using System;
using System.Linq;
using Soneta.Business;
using Soneta.Core;
using Soneta.CRM;
using Soneta.Towary;
using Soneta.Types;

namespace Soneta.Handel
{
    public class HandelModule : Module
    {
        public HandelModule(Session session) : base(session)
        {
            DokHandlowe = new Table(session, "DokHandlowe");
            PozycjeDokHan = new Table(session, "PozycjeDokHan");
            DefDokHandlowych = new DefDokHandlowychTable(session);
        }
        public static HandelModule GetInstance(Session session) => session.GetModule(s => new HandelModule(s));
        public Table DokHandlowe { get; }
        public Table PozycjeDokHan { get; }
        public DefDokHandlowychTable DefDokHandlowych { get; }

        public class DefDokHandlowychTable : Table
        {
            public DefDokHandlowychTable(Session session) : base(session, "DefDokHandlowych") { }
            public TableIndex<string, DefDokHandlowego> WgSymbolu =>
                new TableIndex<string, DefDokHandlowego>(s => Rows.Cast<DefDokHandlowego>().FirstOrDefault(d => d.Symbol == s));
        }
    }

    public class DefDokHandlowego : Row
    {
        public string Symbol { get; set; } = "";
    }

    // a trade document is added only with its definition set
    public class DokumentHandlowy : Row
    {
        public DefDokHandlowego Definicja { get; set; }
        public string NumerObcy { get; set; } = "";
        public Kontrahent Kontrahent { get; set; }
        public Date Data { get; set; }
        public StanEwidencji Stan { get; set; }
        public SubTable Pozycje => Related("PozycjeDokHan", r => ((PozycjaDokHandlowego)r).Dokument == this);
        protected internal override void OnAdding()
        {
            if (Definicja == null) throw new InvalidOperationException("Dokument handlowy musi mieć definicję");
        }
    }

    public class PozycjaDokHandlowego : Row
    {
        public PozycjaDokHandlowego(DokumentHandlowy dokument) { Dokument = dokument; }
        public DokumentHandlowy Dokument { get; }
        public Towar Towar { get; set; }
        public decimal Ilosc { get; set; }
        public Currency Cena { get; set; }
        public Currency WartoscNetto { get; set; }
        public DefinicjaStawkiVat DefinicjaStawki { get; set; }
    }
}
