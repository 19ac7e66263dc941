/*
 * Adds the "Import dokumentów" action to DokEwidencji views. It runs without a parameter window,
 * using a DokParam built with no overrides. ImportDokumentowWorker uses the same menu path. The
 * two IsVisibleStart methods test the "OknoParametrow" setting in opposite ways, so only one of
 * the two actions shows. When the import fails, the exception is written to the logs and a fixed
 * error box is returned.
 */
using TeldaRia.Classes;
using Soneta.Business;
using Soneta.Business.Licence;
using Soneta.Types;
using System;
[assembly: Soneta.Business.Worker(typeof(TeldaRia.Forms.Extender.ImportDokumentowBezOknaWorker), typeof(Soneta.Core.DokEwidencji))]


namespace TeldaRia.Forms.Extender
{

    public class ImportDokumentowBezOknaWorker : DravevanSaldeoContext
    {
        readonly Context context;

        public ImportDokumentowBezOknaWorker(Context cx)
            : base(cx)
        {
            this.context = cx;
        }

        [Action("/&SaldeoSMART/&Import/&Import dokumentów",
                   Description = "Import dokumentów z Saldeo", Mode = ActionMode.Immediate, Priority = 1, Icon = ActionIcon.Excel, Target = ActionTarget.ToolbarWithText)]
        public object Start()
        {
            // Sits outside the try block, so a licence failure is not caught by the import's error
            // handling.
            base.Session.Login.CheckAddinLicence(DravevanTools.Producent, DravevanTools.Nazwa, DravevanTools.enovaPublicKey, produkcja: DravevanTools.Produkcja);


            Import mi = new Import(this.context);
            // No properties are set here, so the import runs with whatever DokParam sets up from
            // the context.
            TeldaRia.Classes.DokParam dokParams = new DokParam(this.context);

            try
            {
                return mi.StartImport(this.context, base.Session, TypImportu.dokumenty, dokParams);
            }
            catch (Exception ex)
            {

                Obsluga.WriteExceptionInLogs(ex, "");

                return TeldaRia.Classes.Obsluga.Msg("Błąd", "Wystąpił błąd przy imprcie.\n Import nie został zakończony.", Soneta.Business.UI.MessageBoxInformationType.Error);
            }
        }

        public static bool IsVisibleStart(Context context)
        {
            // The setting defaults to true. So when it has never been set, this window-less
            // variant is hidden.
            return !Get<bool>(context, "OknoParametrow", true);
        }
    }
}
