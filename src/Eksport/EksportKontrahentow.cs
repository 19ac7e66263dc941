/*
 * Adds a contractor-export action to the contractor list that runs without a parameter window.
 * Start checks the add-in licence, builds an Obsluga from the OdpowiedzSaldeo setting and clears
 * its working path. It then sends contractors in batches sized by MaxIlKontrWPaczce and writes the
 * returned report to the trace.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using Soneta.Business;
using Soneta.Business.UI;
using Soneta.Business.App;
using Soneta.Business.Licence;
using TeldaRia.Classes;
using Soneta.Handel;
[assembly: Soneta.Business.Worker(typeof(TeldaRia.Forms.Extender.EksportKontrahentowBezOknaWorker), typeof(Soneta.CRM.Kontrahent))]


namespace TeldaRia.Forms.Extender
{
    public class EksportKontrahentowBezOknaWorker : DravevanSaldeoContext
    {
        private TeldaRia.Classes.Obsluga eksport;
        private readonly Context context;

        public EksportKontrahentowBezOknaWorker(Context cx) : base(cx)
        {
            this.context = cx;
        }

        [Action("/&SaldeoSMART/&Eksportuj kontrahentów",
       Description = "Eksport kontrahentów",
       Priority = 1004,
       Icon = ActionIcon.Synchronize,
       Mode = ActionMode.SingleSession,
       Target = ActionTarget.ToolbarWithText
       )]
        public object Start()
        {
            // This call sits before the try, so anything it raises is not caught by the handler
            // below.
            Session.Login.CheckAddinLicence(DravevanTools.Producent, DravevanTools.Nazwa, DravevanTools.enovaPublicKey, DravevanTools.Produkcja, true);

            try
            {
                eksport = new TeldaRia.Classes.Obsluga(Get<int>(base.Context, "OdpowiedzSaldeo", 3), Session, this.context);
                DravevanSaldeoContext.Empty(eksport.Path);

                // The settings fall back to 3 and 5000 when unset. The report goes only to the
                // trace, and the user sees a fixed message pointing to the log.
                Trace.WriteLine(eksport.kontrahenci_send_paczkowanie(Session, null, Get<int>(base.Context, "MaxIlKontrWPaczce", 5000)), Common.TraceName);
                return Obsluga.Msg("Eksport kontrahentów", "Operacja zakońcozna. Szczegóły w logu", MessageBoxInformationType.Information);
            }
            catch (Exception ex)
            {
                // Errors are shown in an exception form, and the method then returns false instead
                // of a message box.
                Soneta.Forms.ExceptionForm.Show(ex);
            }
            return false;
        }

        /// <summary>
        /// Shown only when OknoParametrow is false (it defaults to true). EksportKontrahentowWorker
        /// uses the same action path with the opposite test, so only one of the two entries appears
        /// for a given setting.
        /// </summary>
        public static bool IsVisibleStart(Context context) {
            return !Get<bool>(context, "OknoParametrow", true);
        }
    }
}
