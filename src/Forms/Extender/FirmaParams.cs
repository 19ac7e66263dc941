/*
 * Holds the company record for the "Dodaj firmę" action and exposes each of its fields as a
 * bindable property. The constructor calls UtworzenieFirmy to set up firma, xml and eksport. If
 * that throws, the exception is shown with ExceptionForm and construction still completes.
 * FirmaWorker then checks firma and serialises xml through eksport. Every text property reads and
 * writes straight through to firma, so edits made in the form change the record that gets
 * exported.
 */
using EnovaSaldeo.classes;
using Soneta.Business;
using Soneta.Business.Licence;

using Soneta.Types;
using TeldaRia.Classes;
using Soneta.Forms;

namespace TeldaRia.Forms.Extender
{
    public partial class FirmaParams : DravevanSaldeoContext
    {
        /// <summary>
        /// Starts as an empty string.
        /// </summary>
        public string wynik;
        internal COMPANY firma;
        internal EnovaSaldeo.classes.ROOT xml;
        public TeldaRia.Classes.Obsluga eksport;
        /// <summary>
        /// The wait time that FirmaWorker passes to eksport.Czekaj after a successful send. Czas
        /// exposes it for editing.
        /// </summary>
        public int sek;

        public FirmaParams(Context context) : base(context) 
        {
            wynik = "";
            try
            {
                // Errors are caught here so that building the params object never fails. A failure
                // is shown to the user instead of being thrown to the framework.
                UtworzenieFirmy();
            }
            catch(System.Exception ex)
            {
                ExceptionForm.Show(ex);
            }
            
        }
        public string PelnaNazwa { get { return firma.FULL_NAME; } set { firma.FULL_NAME = value; } }

        public string KrotkaNazwa { get { return firma.SHORT_NAME; } set { firma.SHORT_NAME = value; } }

        public string KodPocztowy { get { return firma.POSTCODE; } set { firma.POSTCODE = value; } }

        public string Miasto {get { return firma.CITY; } set { firma.CITY = value; } }

        public string Ulica { get { return firma.STREET; } set { firma.STREET = value; } }

        public string Nip { get { return firma.VAT_NUMBER; } set { firma.VAT_NUMBER = value; } }

        public string Login { get { return firma.USERNAME; } set { firma.USERNAME = value; } }

        public string Imie { get { return firma.FIRST_NAME; } set { firma.FIRST_NAME = value; } }

        public string Nazwisko { get { return firma.LAST_NAME; } set { firma.LAST_NAME = value; } }

        public string Mail { get { return firma.EMAIL; } set { firma.EMAIL = value; } }

        public int Czas { get { return sek; } set { sek = value; } }

    }

}
