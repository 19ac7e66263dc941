/*
 * Adds the windowed variant of the contractor export. The platform injects
 * EksportKontrahentowParams through the [Context] property, and Start reads both values from it
 * rather than from settings. The flow is otherwise the same: licence check, new Obsluga, clearing
 * its path, then batched sending whose report goes to the trace.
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
[assembly: Soneta.Business.Worker(typeof(TeldaRia.Forms.Extender.EksportKontrahentowWorker), typeof(Soneta.CRM.Kontrahent))]


namespace TeldaRia.Forms.Extender
{
    public class EksportKontrahentowWorker : DravevanSaldeoContext
    {
        private TeldaRia.Classes.Obsluga eksport;
        private readonly Context context;
        /// <summary>
        /// Filled by the platform before Start runs, so Start relies on it being set.
        /// </summary>
        [Context]
        public EksportKontrahentowParams @params { get; set; }

        public EksportKontrahentowWorker(Context cx) : base(cx)
        {
            this.context = cx;
        }

        [Action("/&SaldeoSMART/&Eksportuj kontrahentów",
       Description = "Eksport kontrahentów",
       Priority = 1001,
       Icon = ActionIcon.Synchronize,
       Mode = ActionMode.SingleSession,
       Target = ActionTarget.ToolbarWithText
       )]
        public object Start()
        {
            // This call sits outside the try, so its failures are not turned into the error
            // message below.
            Session.Login.CheckAddinLicence(DravevanTools.Producent, DravevanTools.Nazwa, DravevanTools.enovaPublicKey, DravevanTools.Produkcja, true);

            try
            {
                eksport = new TeldaRia.Classes.Obsluga(@params.OdpowiedzSaldeo, Session, this.context);
                DravevanSaldeoContext.Empty(eksport.Path);

                // The batch size is the value edited in the window, not the stored setting.
                Trace.WriteLine(eksport.kontrahenci_send_paczkowanie(Session, null, @params.MaxIlKontrWPaczce), Common.TraceName);
                return Obsluga.Msg("Eksport kontrahentów", "Operacja zakończona. Szczegóły w logu", MessageBoxInformationType.Information);
            }
            catch (Exception ex)
            {
                // Unlike the window-less variant, errors come back as an error message box showing
                // only the exception text.
                return Obsluga.Msg("Eksport kontrahentów", ex.Message, MessageBoxInformationType.Error);
            }
        }

        /// <summary>
        /// Visible when OknoParametrow is true, which is also the default. This is the opposite of
        /// EksportKontrahentowBezOknaWorker.IsVisibleStart.
        /// </summary>
        public static bool IsVisibleStart(Context context) {
            return Get<bool>(context, "OknoParametrow", true);
        }
    }
}
