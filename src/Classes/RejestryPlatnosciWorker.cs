/*
 * Registers an enova worker for DokEwidencji records. It adds a toolbar action that checks the
 * add-in licence, then hands the export to the context-supplied parameters object. Any exception
 * from that export is turned into an error message box. IsEnabledStart allows the action only when
 * the session's licence gives both the KPiR and KS modules the colour Brak.
 */
using TeldaRia.Forms;
using Soneta.Business;
using Soneta.Business.UI;
using Soneta.Types;
using TeldaRia.Classes;
using Soneta.Business.Licence;
[assembly: Soneta.Business.Worker(typeof(TeldaRia.RejestryPlatnosciWorker), typeof(Soneta.Core.DokEwidencji))]


namespace TeldaRia
{
    public class RejestryPlatnosciWorker : DravevanSaldeoContext
    {
        [Context]
        public RejestryPlatnosciWorkerParams @params { get; set; }


        public RejestryPlatnosciWorker(Context context)
            : base(context)
        {
        }




        [Action("/&SaldeoSMART/&Eksport rejestrów i sposobów płatności", Priority = 1001,
          Icon = ActionIcon.Export,
          Mode = ActionMode.Progress | ActionMode.ReadOnlySession,
          Target = ActionTarget.ToolbarWithText)]
        public object Start()
        {
            // This sits outside the try, so anything it throws does not become the message box
            // below.
            Session.Login.CheckAddinLicence(DravevanTools.Producent, DravevanTools.Nazwa, DravevanTools.enovaPublicKey, DravevanTools.Produkcja);
            System.Diagnostics.Trace.Write("SHOWOUTPUT", DravevanTools.TraceName);
            try
            {



                return @params.Wyslij();

            }

            catch (System.Exception e)
            {
              
                return Obsluga.Msg("Błąd", e.Message, MessageBoxInformationType.Error);
            }
        }

        /// <summary>
        /// Returns false as soon as either module has a colour other than Brak. For example, a
        /// licensed KPiR alone already disables the action.
        /// </summary>
        public static bool IsEnabledStart(Session s)
        {
            if (s.Login.GetLicenceData().Available.KolorModulu(LicencjaProgramu.KPiR) != Kolor.Brak)
                return false;
            if (s.Login.GetLicenceData().Available.KolorModulu(LicencjaProgramu.KS) != Kolor.Brak)
                return false;

          

            return true;
        }

    }
}
