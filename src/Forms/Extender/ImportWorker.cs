/*
 * Adds the windowed full import of documents, invoices and bank statements. The platform injects
 * ImportParams, and Start maps each property onto a DokParam before running StartImport with
 * TypImportu.wszystko. Exceptions from the import, such as a company missing in Saldeo, become a
 * warning with their text.
 */
using System;
using Soneta.Business;
using Soneta.Business.UI;
using Soneta.Types;
using Soneta.Business.Licence;
using TeldaRia.Classes;
using TeldaRia.Configuration;
[assembly: Soneta.Business.Worker(typeof(TeldaRia.Forms.Extender.ImportWorker), typeof(Soneta.Core.DokEwidencji))]


namespace TeldaRia.Forms.Extender
{
    public class ImportWorker : DravevanSaldeoContext
    {
        private readonly Context context;

        [Context]
        public ImportParams Params { get; set; }
        public ImportWorker(Context cx) : base(cx) {
            context = cx;
        }
        
        [Action("/&SaldeoSMART/&Import/&Import dokumentów, faktur i wyciągów",
           Description = "Import dokumentów, faktur wystawionych w SaldeoSMART i transakcji bankowych z SaldeoSMART",
           Priority = 3,
           Icon = ActionIcon.Synchronize,
           Mode = ActionMode.SingleSession,
           Target = ActionTarget.ToolbarWithText
           )]
        public object Start()
        {
            Session.Login.CheckAddinLicence(DravevanTools.Producent, DravevanTools.Nazwa, DravevanTools.enovaPublicKey, DravevanTools.Produkcja, true);


            Import imp = new Import(context);
            // Both statement options and ImportowacObrazyDok are taken from the window here. The
            // invoice-only worker sets ImportowacObrazyDok to false.
            DokParam dpar = new DokParam(context)
            {
                Oczekiwanie = Params.OdpowiedzSaldeo,
                Wprowadzony = Params.StatusWprowadzony,
                Kod_generuje_enova = Params.KodKontrahentaGenerowanyWGEnova,
                Do_nr_dodatkowy = Params.NumerZSaldeoJakoNumerDodatkowy,
                Bez_platnosci = Params.UsunPlatnosc,
                Termin_platnosci = Params.TerminPlatnosciDataDokumentu,
                RozliczOperacjeBankowe = Params.RozliczenieOperacjiBankowych,
                TypDatyNaWyciagu = Params.DataTyp,
                ImportowacObrazyDok = Params.ImportowacObrazyDok,
                Url = Params.Url,
                TerminWgUmowy = Params.TerninPlatWgUmowy,
                IloscDniTermPlat = Params.IloscDniTermPlat,
                DataEwidencjiTyp = Params.DataEwidencjiTyp,
            };

            try
            {
                return imp.StartImport(context, Session, TypImportu.wszystko, dpar);
            }
            catch (Exception msg)
            {
                return Obsluga.Msg("Błąd", msg.Message, MessageBoxInformationType.Warning);
            }
        }

        /// <summary>
        /// Visible when OknoParametrow is true (the default). ImportBezOknaWorker is visible under
        /// the opposite condition, and the two actions use different menu paths.
        /// </summary>
        public static bool IsVisibleStart(Context context) {
            return Get<bool>(context, "OknoParametrow", true);
        }
    }
}
