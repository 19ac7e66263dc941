/*
 * Builds a Saldeo COMPANY record from the enova company stamp and wraps it in a ROOT request. The
 * record is keyed by the Company_program_id of a new Obsluga, and the results are stored in the
 * fields eksport, firma and xml for the rest of the class.
 */
using Soneta.Core;
using EnovaSaldeo.classes;
using TeldaRia.Classes;

namespace TeldaRia.Forms.Extender
{
    public partial class FirmaParams
    {
        /// <summary>
        /// Przygotowanie danych firmy z enova do wysłania do Saldeo.
        /// </summary>
        private void UtworzenieFirmy()
        {
            // A missing or unparsable OdpowiedzSaldeo setting gives 3.
            sek = Get<int>(Context, "OdpowiedzSaldeo", 3);
            eksport = new Obsluga(sek, Session, Context);
            var pieczatka = CoreModule.GetInstance(Session).Config.Firma.Pieczątka;
            firma = new COMPANY()
            {
                COMPANY_PROGRAM_ID = eksport.Company_program_id,
                SHORT_NAME = pieczatka.Nazwa,
                FULL_NAME = pieczatka.NazwaPelna,
                VAT_NUMBER = pieczatka.NIP,
                CITY = pieczatka.Adres.Miejscowosc,
                POSTCODE = pieczatka.Adres.KodPocztowyS,
                STREET = pieczatka.Adres.Ulica
            };
            xml = new EnovaSaldeo.classes.ROOT();
            xml.COMPANIES.Add(firma);
        }
    }
}
