using System;
using System.Collections.Generic;
using System.IO;
using Soneta.Business;
using dalreFen;

namespace TeldaRia.Classes
{
    public partial class Obsluga
    {
        private int Dodaj_zakup(DOCUMENT dok, Session session, List<CONTRACTOR> kontrahenci)
        {
            throw new NotImplementedException("Import dokumentów (J5) - issue 5");
        }

        private int Dodaj_sprzedaz(Dok_fv_base dok, Session session, List<CONTRACTOR> kontrahenci)
        {
            throw new NotImplementedException("Import dokumentów i faktur (J5, J6) - issue 5");
        }

        private int Dodaj_zakup_pozycje(DOCUMENT dok, Session session, ref RESPONSE dokumenty)
        {
            throw new NotImplementedException("Import dokumentów (J5) - issue 5");
        }

        /// <summary>
        /// Odczyt samego logu Saldeo Pulpit, gdy nie przyszedł plik odpowiedzi: zgłasza wyjątek z tym, co mówi log.
        /// </summary>
        private void Read_only_log(string path, string plik, ref string komunikat)
        {
            using (StreamReader reader = new StreamReader(path + plik + ".log"))
                komunikat = reader.ReadToEnd().Trim();
            if (komunikat.Contains("ERROR=CONNECTION"))
                throw new Exception("Błąd połączenia z serwerem Saldeo. Spróbuj później");
            throw new Exception("Nie otrzymano pliku odpowiedzi z Saldeo. Saldeo Pulpit: " + komunikat);
        }

        /// <summary>
        /// Aktualizacja danych kontrahenta z Saldeo - wywoływana tylko przy aktualizowac = true, czego import nie ustawia.
        /// </summary>
        private void Kontrahent_update()
        {
        }
    }
}
