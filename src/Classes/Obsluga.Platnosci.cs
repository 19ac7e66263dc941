/*
 * Sends the enova payment methods to Saldeo. A ROOT is filled by Przygotuj_formy_platnosc, written
 * to a per-company file and sent, and after waiting Sek the log is read and appended to the
 * success message.
 */
using System;

namespace TeldaRia.Classes
{
    public partial class Obsluga
    {
        /// <summary>
        /// Wysłanie do Saldeo sposobów zapłaty z enova (bez zablokowanych)
        /// </summary>
        internal string Formy_platnosci(Soneta.Business.Session session)
        {
            Payment_metod.ROOT xml_formy_platnosci = new Payment_metod.ROOT();
            string plik = path + "\\payment_methods" + Company_program_id + ".xml";
            Przygotuj_formy_platnosc(session, xml_formy_platnosci);
            // An empty list stops here with an exception, so no empty file is sent. A failed send
            // returns without reading the log.
            if (xml_formy_platnosci.PAYMENT_METHODS.Count == 0)
                throw new Exception("Brak sposobów płatności do wysłania ");
            Create_xml(plik, xml_formy_platnosci);

            if (!Wyslij(plik, Common.RodzajPliku.payment_metod, Company_program_id))
                return "Operacja przerwana ";
            Czekaj(Sek);
            return "Sposoby płatności wysłane poprawnie.\n" + Read_log(plik, Common.RodzajPliku.payment_metod);
        }
    }
}
