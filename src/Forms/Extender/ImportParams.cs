/*
 * Holds every option of the full import window, covering documents, invoices and bank statements.
 * The constructor loads each value from stored settings with a fallback. ImportWorker reads the
 * properties one by one into a DokParam.
 */
using TeldaRia.Configuration;
using Soneta.Business;
using TeldaRia.Classes;

namespace TeldaRia.Forms.Extender
{
    public class ImportParams : DravevanSaldeoContext
    {
        private int odpowiedzSaldeoField;
        private bool statusWprowadzonyField;
        private bool kodKontrahentaGenerowanyWGEnovaField;
        private bool numerZSaldeoJakoNumerDodatkowyField;
        private bool usunPlatnoscField;
        private bool terminPlatnosciDataDokumentuField;
        private bool rozliczenieOperacjiBankowychField;
        private wycTypDat dataTypField;
        private dataEwidencji dataEwidencjiTypField;
        private bool importowacObrazyDokField;
        private string urlField;
        private terminWgUmowy TerninPlatWgUmowyField;
        private int IloscDniTermPlatField;

        /// <summary>
        /// The fallbacks are: response 3, status-entered false, contractor code generated true,
        /// number as additional number true, remove payment false, due date from document date
        /// true, bank settlement false, and 0 for DataTyp, DataEwidencjiTyp, TerninPlatWgUmowy and
        /// IloscDniTermPlat.
        /// </summary>
        public ImportParams(Context context) : base(context)
        {
            odpowiedzSaldeoField = DravevanSaldeoContext.Get<int>(base.Context, "OdpowiedzSaldeo", 3);
            statusWprowadzonyField = DravevanSaldeoContext.Get<bool>(base.Context, "StatusWprowadzony", false);
            kodKontrahentaGenerowanyWGEnovaField = DravevanSaldeoContext.Get<bool>(base.Context, "KodKontrahentaGenerowanyWGEnova", true);
            numerZSaldeoJakoNumerDodatkowyField = DravevanSaldeoContext.Get<bool>(base.Context, "NumerZSaldeoJakoNumerDodatkowy", true);
            usunPlatnoscField = DravevanSaldeoContext.Get<bool>(base.Context, "UsunPlatnosc", false);
            terminPlatnosciDataDokumentuField = DravevanSaldeoContext.Get<bool>(base.Context, "TerminPlatnosciDataDokumentu", true);
            rozliczenieOperacjiBankowychField = DravevanSaldeoContext.Get<bool>(base.Context, "RozliczenieOperacjiBankowych", false);
            // Enum options are stored as ints and cast. For example, an unset DataTyp gives
            // (wycTypDat)0, and any other stored number is cast the same way even if no member has
            // it.
            dataTypField = (wycTypDat)DravevanSaldeoContext.Get<int>(base.Context, "DataTyp", 0);
            importowacObrazyDokField = DravevanSaldeoContext.Get<bool>(context, "ImportowacObrazyDok", false);
            // Assigned through the property setters, which write the same backing fields as a
            // direct assignment would.
            DataEwidencjiTyp = (dataEwidencji)DravevanSaldeoContext.Get<int>(context, "DataEwidencjiTyp", 0);
            urlField = DravevanSaldeoContext.Get<string>(context, "Url", "");
            TerninPlatWgUmowy = (terminWgUmowy)DravevanSaldeoContext.Get<int>(context, "TerninPlatWgUmowy", 0);
            // The fallback is 0 here but 30 in ImportDokumentowParams, so the two windows can
            // start with different day counts when the setting is missing.
            IloscDniTermPlatField = DravevanSaldeoContext.Get<int>(context, "IloscDniTermPlat", 0);
        }

        public int OdpowiedzSaldeo
        {
            get { return this.odpowiedzSaldeoField; }
            set { this.odpowiedzSaldeoField = value; }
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
        public bool RozliczenieOperacjiBankowych
        {
            get { return this.rozliczenieOperacjiBankowychField; }
            set { this.rozliczenieOperacjiBankowychField = value; }
        }
        public wycTypDat DataTyp
        {
            get { return this.dataTypField; }
            set { this.dataTypField = value; }
        }
        public dataEwidencji DataEwidencjiTyp
        {
            get { return this.dataEwidencjiTypField; }
            set { this.dataEwidencjiTypField = value; }
        }
        /// <summary>
        /// Read-only, like Url, so the window shows the stored setting but cannot change it.
        /// </summary>
        public bool ImportowacObrazyDok
        {
            get { return this.importowacObrazyDokField; }
        }
        public string Url { get => urlField; }

        public terminWgUmowy TerninPlatWgUmowy
        {
            get { return this.TerninPlatWgUmowyField; }
            set { this.TerninPlatWgUmowyField = value; }
        }
        public int IloscDniTermPlat
        {
            get { return this.IloscDniTermPlatField; }
            set { this.IloscDniTermPlatField = value; }
        }
    }
}
