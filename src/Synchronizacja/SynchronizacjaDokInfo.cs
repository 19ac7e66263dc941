/*
 * Adds an action that synchronises document numbers for a date range chosen in a parameter window.
 * Start checks the licence, builds an Obsluga with the fixed value sek, and clears its path. It
 * then shows the text returned by SynchronizacjaDokInfo for the selected dates.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using Soneta.Types;
using Soneta.Business;
using Soneta.Business.UI;
using Soneta.Business.Licence;
using TeldaRia.Classes;
[assembly: Soneta.Business.Worker(typeof(TeldaRia.Forms.Extender.SynchronizujDokInfoWorker), typeof(Soneta.Core.DokEwidencji))]



namespace TeldaRia.Forms.Extender
{
    public class SynchronizujDokInfoWorker : DravevanSaldeoContext
    {
        private TeldaRia.Classes.Obsluga eksport;
        private readonly Context context;
        /// <summary>
        /// Passed as Obsluga's first constructor argument, the slot the import and export workers
        /// fill from OdpowiedzSaldeo.
        /// </summary>
        private readonly int sek = 15;

        [Context]
        public SynchronizujDokInfoParams Params { get; set; }
        public SynchronizujDokInfoWorker(Context cx) : base(cx)
        {
            this.context = cx;
        }

        [Action("/&SaldeoSMART/&Synchronizuj numery dokumentów ",
       Description = "Wymiana danych z systemem Saldeo",
       Priority = 1005,
       Icon = ActionIcon.Synchronize,
       Mode = ActionMode.SingleSession,
       Target = ActionTarget.ToolbarWithText
       )]
        public object Start()
        {
            Session.Login.CheckAddinLicence(DravevanTools.Producent, DravevanTools.Nazwa, DravevanTools.enovaPublicKey, DravevanTools.Produkcja, true);

            try
            {
                eksport = new TeldaRia.Classes.Obsluga(sek, Session, base.Context);
                if (eksport != null)
                {
                    DravevanSaldeoContext.Empty(eksport.Path);
                }

                // No check is made that DataStart is not after DataStop; both are passed straight
                // to SynchronizacjaDokInfo.
                return Obsluga.Msg("Synchronizuj numery dokumentów", eksport.SynchronizacjaDokInfo(Session, Params.DataStart, Params.DataStop), MessageBoxInformationType.Information);
            }
            catch(Exception ex)
            {
                // Any failure, including one from building Obsluga, becomes a warning with the
                // exception text.
                return Obsluga.Msg("Błąd", ex.Message, MessageBoxInformationType.Warning);
            }
        }
    }
}
