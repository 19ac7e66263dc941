/*
 * Parameter window for document import. After the base constructor, it overrides two settings from
 * the context: the registration-date type, stored as an int (default 0) and cast to the enum, and
 * whether document images are imported (default false).
 */
using TeldaRia.Classes;
using Soneta.Business;

namespace TeldaRia.Forms.Extender
{
    public class ImportDokumentowEwidecnjiParams : ImportDokumentowParams
    {
        public ImportDokumentowEwidecnjiParams(Context context) : base(context)
        {
            this.DataEwidencjiTyp = (Configuration.dataEwidencji)Get<int>(context, "DataEwidencjiTyp", 0);
            this.importowacObrazyDokField = Get<bool>(context, "ImportowacObrazyDok", false);
        }
    }
}
