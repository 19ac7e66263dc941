/*
 * Parameter window for bank statement import. The constructor loads each setting from the context
 * with its own default: Saldeo response 3, contractor codes generated in enova true, bank
 * operation settlement false, and date type 0 cast to wycTypDat. ImportWyciagowWorker copies these
 * values into DokParam.
 */
using TeldaRia.Classes;
using System;
using Soneta.Business;

namespace TeldaRia.Forms.Extender
{
    public class ImportWyciagowParams : DravevanSaldeoContext
    {
        public ImportWyciagowParams(Context context) : base(context)
        {
            this.odpowiedzSaldeoField = Get<int>(Context, "OdpowiedzSaldeo", 3);
            this.kodKontrahentaGenerowanyWGEnovaField = Get<bool>(Context, "KodKontrahentaGenerowanyWGEnova", true);
            this.rozliczenieOperacjiBankowychField = Get<bool>(Context, "RozliczenieOperacjiBankowych", false);
            // The setting is stored as an int, so an int with no matching wycTypDat member is
            // still cast without an error.
            this.dataTypField = (Configuration.wycTypDat)Get<int>(Context, "DataTyp", 0); 
        }
        
        public int OdpowiedzSaldeo { get{return odpowiedzSaldeoField;} set { odpowiedzSaldeoField = value; } }
       
        public bool KodKontrahentaGenerowanyWGEnova { get { return kodKontrahentaGenerowanyWGEnovaField; } set { kodKontrahentaGenerowanyWGEnovaField = value; } }

        public Boolean RozliczenieOperacjiBankowych { get { return rozliczenieOperacjiBankowychField; } set { rozliczenieOperacjiBankowychField = value; } }

        public Configuration.wycTypDat DataTyp { get { return dataTypField; } set { dataTypField = value; } }

        int odpowiedzSaldeoField;
        bool kodKontrahentaGenerowanyWGEnovaField;
        Boolean rozliczenieOperacjiBankowychField;

        Configuration.wycTypDat dataTypField;
    }
}
