// Stand-in for enova365 (Soneta), which cannot be had here: Soneta.Waluty (currencies, exchange-rate tables).
using System;
using System.Linq;
using Soneta.Business;

namespace Soneta.Waluty
{
    public class WalutyModule : Module
    {
        public WalutyModule(Session session) : base(session)
        {
            Waluty = new Table(session, "Waluty");
            TabeleKursowe = new TabelaKursowaTable(session);
        }
        public static WalutyModule GetInstance(Session session) => session.GetModule(s => new WalutyModule(s));
        public Table Waluty { get; }
        public TabelaKursowaTable TabeleKursowe { get; }

        public class TabelaKursowaTable : Table
        {
            public TabelaKursowaTable(Session session) : base(session, "TabeleKursowe") { }
            public TabelaKursowa NBP => Rows.Cast<TabelaKursowa>().FirstOrDefault(t => t.Symbol == "NBP");
        }
    }

    public class Waluta : Row
    {
        // the Guid of the Polish zloty row every database holds
        public static readonly Guid PLN = new Guid("d5b8a0a4-3c4e-4a8e-9f45-000000000985");
        public string Symbol { get; set; } = "";
    }

    public class TabelaKursowa : Row
    {
        public string Symbol { get; set; } = "";
        public string Nazwa { get; set; } = "";
    }
}
