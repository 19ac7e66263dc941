/*
 * Registers a toolbar action on DokEwidencji views that sends the company held in FirmaParams to
 * Saldeo. Control passes through a licence check, then field validation, then writing the XML
 * file, then sending it, then an optional wait. The result of each step becomes a message box. The
 * plik field carries the file path from the step that builds it to the steps that create, send and
 * read the log.
 */
using Soneta.Business;
using Soneta.Types;
using TeldaRia.Classes;
using Soneta.Business.Licence;
[assembly: Soneta.Business.Worker(typeof(TeldaRia.Forms.Extender.FirmaWorker), typeof(Soneta.Core.DokEwidencji))]


namespace TeldaRia.Forms.Extender
{
    public class FirmaWorker : DravevanSaldeoContext
    {
        /// <summary>
        /// Set on each click before it is used, so no value carries over between steps of one run.
        /// </summary>
        private string plik;
       
        public FirmaWorker(Context context)
            : base(context)
        {
        }

        [Context]
        public FirmaParams Params { get; set; }

        [Action("/&SaldeoSMART/&Dodaj firmę",
              Description = "Wymiana danych z systemem Saldeo", Priority = 4, Icon = ActionIcon.Up, Mode = ActionMode.Immediate, Target = ActionTarget.ToolbarWithText)]
        public object BExecute_Click()
        {
            // This sits outside the try blocks, so a licence failure escapes to the caller instead
            // of turning into a message box.
            base.Session.Login.CheckAddinLicence(DravevanTools.Producent, DravevanTools.Nazwa, DravevanTools.enovaPublicKey, produkcja: DravevanTools.Produkcja);

            try
            {
                try
                {
                    // A validation failure returns a "Brak danych" error box before any file is
                    // written.
                    Uzupelnij_dane_firmy();
                }

                catch (System.Exception ex)
                {
                    return TeldaRia.Classes.Obsluga.Msg("Brak danych", ex.Message, Soneta.Business.UI.MessageBoxInformationType.Error);
                }

                // Builds the path from the export directory, "firma", the company id and ".xml".
                // For example, Path "dir" and id "12" give "dir\firma12.xml".
                plik = Params.eksport.Path + "\\firma" + Params.eksport.Company_program_id + ".xml";

                Params.eksport.Create_xml(plik, Params.xml);

                // A false result ends the action with "Operacja przerwana". On success the message
                // shown is the text that Read_log returns for the same file.
                if (Params.eksport.Wyslij(plik, Common.RodzajPliku.firma,"","1.18") == false)
                {
                    return TeldaRia.Classes.Obsluga.Msg("Dodaj firmę", "Operacja przerwana", Soneta.Business.UI.MessageBoxInformationType.Information);
                }
                else 
                {
                    Params.eksport.Czekaj(Params.sek);
                    return TeldaRia.Classes.Obsluga.Msg("Dodaj firmę", Params.eksport.Read_log(plik, Common.RodzajPliku.firma), Soneta.Business.UI.MessageBoxInformationType.Information);
                }
            }

            catch(System.Exception ex)
            {
                return TeldaRia.Classes.Obsluga.Msg("Błąd",ex.Message, Soneta.Business.UI.MessageBoxInformationType.Error);
            }
        }

        /// <summary>
        /// Checks the fields in a fixed order: short name, then email presence, then email format.
        /// The first rule that fails throws, and its text becomes the message.
        /// </summary>
        private void Uzupelnij_dane_firmy()
        {

            if (string.IsNullOrEmpty(Params.firma.SHORT_NAME))
            {
                throw new System.Exception("Nazwa skrócona jest wymagana.");
            }
            // An empty or null email goes to the else branch. So email is required, and only a
            // non-empty value reaches the IsEmail check.
            if (string.IsNullOrEmpty(Params.firma.EMAIL) == false)
            {
                if (!Params.eksport.IsEmail(Params.firma.EMAIL))
                {
                    throw new System.Exception("Niepoprawy format adresu Email.");
                }
            }
            else
            {
                throw new System.Exception("Email jest wymagany.");
            }
        }

    }
}
