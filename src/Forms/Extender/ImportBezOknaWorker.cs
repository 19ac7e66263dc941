/*
 * Adds the window-less "import everything" action on records lists. Start checks the licence and
 * builds Import and a DokParam from the context alone, so every import option comes from
 * DokParam's own construction. It then runs StartImport with TypImportu.wszystko.
 */
using System;
using Soneta.Business;
using Soneta.Business.UI;
using Soneta.Types;
using Soneta.Business.Licence;
using TeldaRia.Classes;
[assembly: Soneta.Business.Worker(typeof(TeldaRia.Forms.Extender.ImportBezOknaWorker), typeof(Soneta.Core.DokEwidencji))]


namespace TeldaRia.Forms.Extender
{
    public class ImportBezOknaWorker : DravevanSaldeoContext
    {
        private readonly Context context;

        public ImportBezOknaWorker(Context cx) : base(cx){
            context = cx;
        }

        [Action("/&SaldeoSMART/&Import/&Import dokumentów i wyciągów",
       Description = "Import dokumentów z Saldeo",
       Priority = 3,
       Icon = ActionIcon.Synchronize,
       Mode = ActionMode.SingleSession,
       Target = ActionTarget.ToolbarWithText
       )]
        public object Start()
        {
            Session.Login.CheckAddinLicence(DravevanTools.Producent, DravevanTools.Nazwa, DravevanTools.enovaPublicKey, DravevanTools.Produkcja, true);


            Import imp = new Import(context);
            // No option is overridden here, unlike ImportWorker, which copies values from its
            // parameter window.
            DokParam dpar = new DokParam(context);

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
        /// Shown only when OknoParametrow is false (it defaults to true). ImportWorker shows the
        /// windowed import under the opposite condition.
        /// </summary>
        public static bool IsVisibleStart(Context context) {
            return !Get<bool>(context, "OknoParametrow", true);
        }
    }
}
