/*
 * Adds an action that synchronises one company with Saldeo. If the injected parameters already
 * hold a message box, Start returns it unchanged. Otherwise it reuses or creates an Obsluga,
 * clears its path, and requires exactly one selected company. It then shows the text returned by
 * SynchronizujFirme for that company's COMPANY_ID.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using Soneta.Types;
using Soneta.Core;
using Soneta.Business;
using Soneta.Business.UI;
using Soneta.Business.Licence;
using TeldaRia.Classes;
[assembly: Soneta.Business.Worker(typeof(TeldaRia.Forms.Extender.SynchronizujFirmeWorker), typeof(Soneta.Core.DokEwidencji))]


namespace TeldaRia.Forms.Extender
{
    public class SynchronizujFirmeWorker : DravevanSaldeoContext
    {
        private readonly Context context;
        private TeldaRia.Classes.Obsluga eksport;

        [Context]
        public SynchronizujFirmeParams Params { get; set; }
        public SynchronizujFirmeWorker(Context cx) : base(cx) {
            context = cx;
        }
        
        [Action("/&SaldeoSMART/&Synchronizacja firmy z Saldeo",
                Description = "Synchronizacja firmy z Saldeo",
                Priority = 5,
                Icon = ActionIcon.Synchronize,
                Mode = ActionMode.SingleSession,
                Target = ActionTarget.ToolbarWithText
                )]
        public object Start()
        {
            Session.Login.CheckAddinLicence(DravevanTools.Producent, DravevanTools.Nazwa, DravevanTools.enovaPublicKey, DravevanTools.Produkcja, true);

            // A prepared message from the parameters takes priority, and no synchronisation is
            // attempted.
            if (Params.MsgBox != null)
            {
                return Params.MsgBox;
            }
            else
            {
                // The Obsluga is cached in a field, so a later Start on the same worker instance
                // keeps the first one.
                if (eksport == null)
                {
                    eksport = new TeldaRia.Classes.Obsluga(3, Session, base.Context);

                }
                // This call runs outside the try below, so its failures are not turned into a
                // warning.
                DravevanSaldeoContext.Empty(eksport.Path);
                // Zero or several selected companies lead to the warning in the else branch.
                if (Params.SelectedCompany.Length == 1)
                {
                    try
                    {
                        string firmaId = Params.SelectedCompany[0].COMPANY_ID;
                        string wynik = "";
                        // The wynik passed by ref is not used after the call; only the returned
                        // string is shown.
                        return Obsluga.Msg("Synchronizacja firmy z Saldeo", eksport.SynchronizujFirme(firmaId, ref wynik), MessageBoxInformationType.Information);
                    }
                    catch (Exception ex)
                    {
                        return Obsluga.Msg("Błąd", ex.Message, MessageBoxInformationType.Warning);
                    }
                }
                else
                {
                    return Obsluga.Msg("Błąd", "Należy wybrać dokładnie jedną firmę do synchronizacji.", MessageBoxInformationType.Warning);
                }
            }
        }
    }
}
