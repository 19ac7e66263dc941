/*
 * Holds the document-import options edited in a parameter window and serves as the base of
 * ImportFakturWorkerParams. The constructor fills most fields from stored settings, each with a
 * fallback default. The fields are protected so the derived class shares the same storage.
 */
using Soneta.Business;
using TeldaRia.Classes;
using TeldaRia.Configuration;

namespace TeldaRia.Forms.Extender
{
    public class ImportDokumentowParams : DravevanSaldeoContext
    {
        protected int odpowiedzSaldeoField;
        protected int iloscDniTermPlat;
        protected bool statusWprowadzonyField;
        protected bool kodKontrahentaGenerowanyWGEnovaField;
        protected bool numerZSaldeoJakoNumerDodatkowyField;
        protected bool usunPlatnoscField;
        protected bool terminPlatnosciDataDokumentuField;
        protected bool importowacObrazyDokField;
        protected string urlField;
        protected dataEwidencji DataEwidencjiTypField;
        protected terminWgUmowy TerninPlatWgUmowyField;

        /// <summary>
        /// The defaults used when a setting is unset are: response 3, status-entered false,
        /// contractor code generated true, number as additional number true, remove payment false,
        /// due date from document date true, Url "" and days 30.
        /// </summary>
        public ImportDokumentowParams(Context context) : base(context)
        {
            odpowiedzSaldeoField = DravevanSaldeoContext.Get<int>(base.Context, "OdpowiedzSaldeo", 3);
            statusWprowadzonyField = DravevanSaldeoContext.Get<bool>(base.Context, "StatusWprowadzony", false);
            kodKontrahentaGenerowanyWGEnovaField = DravevanSaldeoContext.Get<bool>(base.Context, "KodKontrahentaGenerowanyWGEnova", true);
            numerZSaldeoJakoNumerDodatkowyField = DravevanSaldeoContext.Get<bool>(base.Context, "NumerZSaldeoJakoNumerDodatkowy", true);
            usunPlatnoscField = DravevanSaldeoContext.Get<bool>(base.Context, "UsunPlatnosc", false);
            terminPlatnosciDataDokumentuField = DravevanSaldeoContext.Get<bool>(base.Context, "TerminPlatnosciDataDokumentu", true);
            // Url is read here and exposed read-only, so the form can show it but not change it.
            urlField = DravevanSaldeoContext.Get<string>(context, "Url", "");
            // The fallback here is 30 days, while ImportParams falls back to 0 for the same key.
            iloscDniTermPlat = DravevanSaldeoContext.Get<int>(context, "IloscDniTermPlat", 30);
            // The setting is stored as an int and cast to the enum. A C# cast accepts any int,
            // including ones with no named member.
            TerninPlatWgUmowyField = (terminWgUmowy)DravevanSaldeoContext.Get<int>(base.Context, "TerninPlatWgUmowy", 0);
        }

        public int OdpowiedzSaldeo
        {
            get { return this.odpowiedzSaldeoField; }
            set { this.odpowiedzSaldeoField = value; }
        }
        public int IloscDniTermPlat
        {
            get { return this.iloscDniTermPlat; }
            set { this.iloscDniTermPlat = value; }
        }
        public bool StatusWprowadzony
        {
            get { return this.statusWprowadzonyField; }
            set { this.statusWprowadzonyField = value; }
        }
        public bool KodKontrahentaGenerowanyWGEnova
        {
            get { return this.kodKontrahentaGenerowanyWGEnovaField; }
            set { this.kodKontrahentaGenerowanyWGEnovaField = value; }
        }
        public bool NumerZSaldeoJakoNumerDodatkowy
        {
            get { return this.numerZSaldeoJakoNumerDodatkowyField; }
            set { this.numerZSaldeoJakoNumerDodatkowyField = value; }
        }
        public bool UsunPlatnosc
        {
            get { return this.usunPlatnoscField; }
            set { this.usunPlatnoscField = value; }
        }
        public bool TerminPlatnosciDataDokumentu
        {
            get { return this.terminPlatnosciDataDokumentuField; }
            set { this.terminPlatnosciDataDokumentuField = value; }
        }
        /// <summary>
        /// Never assigned in this class, so it stays false; ImportFakturWorker sets false on
        /// DokParam anyway.
        /// </summary>
        public bool ImportowacObrazyDok { get => importowacObrazyDokField; }
        public string Url { get => urlField; }
        /// <summary>
        /// Not loaded from settings, so it starts at the enum's zero value until the user changes
        /// it.
        /// </summary>
        public dataEwidencji DataEwidencjiTyp
        {
            get { return this.DataEwidencjiTypField; }
            set { this.DataEwidencjiTypField = value; }
        }
        public terminWgUmowy TerninPlatWgUmowy
        {
            get { return this.TerninPlatWgUmowyField; }
            set { this.TerninPlatWgUmowyField = value; }
        }

    }
}
