using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using EnovaSaldeo.Classes;
using Soneta.Core;

namespace TeldaRia.Classes
{
    public partial class Obsluga
    {
        /// <summary>
        /// Pobiera z Saldeo listę firm dostępnych dla użytkownika Saldeo Pulpit.
        /// </summary>
        internal void PobierzFirmy()
        {
            string plik = path + "\\firmy" + Company_program_id + ".xml";
            if (!Wyslij(plik, Common.RodzajPliku.firmy, Company_program_id))
                throw new Exception("Operacja przerwana");
            Czekaj(Sek);
            Read_log(plik, Common.RodzajPliku.firmy);
            using (XmlReader reader = XmlReader.Create(path + "\\firmy" + Company_program_id + "-response.xml"))
                firmy = (RESPONSE)new XmlSerializer(typeof(RESPONSE)).Deserialize(reader);
        }

        /// <summary>
        /// Ilość firm w Saldeo połączonych z tą bazą enova.
        /// </summary>
        internal int Is_synchronized()
        {
            return firmy.COMPANIES.Count(f => f.COMPANY_PROGRAM_ID == Company_program_id);
        }

        /// <summary>
        /// Firmy z Saldeo o NIP firmy z enova, jeszcze nie połączone z żadną bazą.
        /// </summary>
        internal List<COMPANY> FirmyDoSynchronizacji()
        {
            var pieczatka = CoreModule.GetInstance(session).Config.Firma.Pieczątka;
            string nip = pieczatka.EuVAT.Replace("-", "").Replace(" ", "");
            if (string.IsNullOrEmpty(nip))
                nip = pieczatka.NIP.Replace("-", "").Replace(" ", "");
            return firmy.COMPANIES.Where(f => string.IsNullOrEmpty(f.COMPANY_PROGRAM_ID)
                && (f.VAT_NUMBER ?? "").Replace("-", "").Replace(" ", "") == nip).ToList();
        }

        /// <summary>
        /// Łączy firmę Saldeo o podanym identyfikatorze z tą bazą enova.
        /// </summary>
        internal string SynchronizujFirme(string firmaId, ref string wynik)
        {
            var xml = new EnovaSaldeo.classes.ROOT();
            xml.COMPANIES.Add(new EnovaSaldeo.classes.COMPANY() { COMPANY_ID = firmaId, COMPANY_PROGRAM_ID = Company_program_id });
            string plik = path + "\\firma_merge" + Company_program_id + ".xml";
            Create_xml(plik, xml);
            if (!Wyslij(plik, Common.RodzajPliku.firma_marge, Company_program_id))
                return wynik = "Operacja przerwana";
            Czekaj(Sek);
            return wynik = Read_log(plik, Common.RodzajPliku.firma_marge);
        }
    }
}
