/*
 * Reuses ImportDokumentowParams unchanged as the parameter window type of the invoice import.
 */
using Soneta.Business;
using Soneta.Types;

namespace TeldaRia.Forms.Extender
{
    public class ImportFakturWorkerParams : ImportDokumentowParams
    {
        public ImportFakturWorkerParams(Context context) : base(context) { }
    }
}
