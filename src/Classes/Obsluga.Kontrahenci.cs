/*
 * Builds and sends contractor data to an external exchange service and matches contractors coming
 * back from it against the local CRM module. For export, kontrahenci_send_paczkowanie walks a view
 * of Kontrahent rows and passes each to dopisz_kontrahenta, which appends a CONTRACTOR entry to a
 * ROOT document. Every batch of up to max_paczki processed rows goes to
 * obsługa_wysłania_pliku_kontrahenci, which writes the XML file, sends it and reads the reply log.
 * For import, Synchronizacja_kontrahentow first makes sure the "dravevan_saldeo_kontrahent_id"
 * feature is defined through AddFeaturesKontrahenci. It then finds or creates a local row for each
 * incoming record, by program Guid, then VAT number, then code. DataFromString, Ustal_kurs and
 * Rachunek_bankowy_kontrahenta convert text fields and bank accounts of incoming documents, and
 * the methods share the class's path, session, Company_program_id and crmMod.
 */
using TeldaRia.Classes;
using Soneta.Business;
using Soneta.Business.Licence;
using Soneta.Core;
using Soneta.CRM;
using Soneta.Kasa;
using Soneta.Ksiega;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Soneta.Forms;

using dalreFen;
using Soneta.Types;
using System.Xml;

namespace TeldaRia.Classes
{
    public partial class Obsluga
    {
        /// <summary>
        /// Converts one contractor into a CONTRACTOR entry and appends it to
        /// xml_klient.CONTRACTORS, or returns without adding anything if the contractor is filtered
        /// out. The shared counter i is advanced through ref, so this method is what moves the
        /// caller's loop forward. nie_wyslane_zablokowane counts blocked contractors for the
        /// caller's summary. Any failure is logged to log.txt under path and rethrown, wrapped with
        /// the contractor code.
        /// </summary>
        private void dopisz_kontrahenta(Kontrahent k, ref int i, ref int nie_wyslane_zablokowane, ROOT xml_klient, bool tylko_wybrani)
        {

            
            try
            {
                // The counter is incremented before anything else, so it advances even when the
                // contractor is skipped or an exception follows. Without this, the caller's while
                // loop would retry the same row forever.
                i++;
                // In selective mode, only contractors whose K_SaldeoSYNC feature is true are
                // exported. The cast assumes that feature holds a bool.
                if (tylko_wybrani)
                {
                    if (!(bool)k.Features["K_SaldeoSYNC"])
                    {
                        return;
                    }
                }
                // Blocked contractors are never exported; they are only counted so the caller can
                // report how many were skipped.
                if (k.Blokada)
                {
                    nie_wyslane_zablokowane++;
                    return;
                }
                // The catch-all "!INCYDENTALNY" contractor is never exported, and unlike blocked
                // ones it is not counted.
                if (k.Kod.Equals("!INCYDENTALNY"))
                {
                    return;
                }

                // The local Guid is sent as CONTRACTOR_PROGRAM_ID. Synchronizacja_kontrahentow
                // later parses it back with new Guid to find the same row, so its text form must
                // round-trip.
                var k_xml = new CONTRACTOR()
                {

                    PROGRAM_PARAMETERS = new Program_parameters(),
                    CONTRACTOR_PROGRAM_ID = k.Guid.ToString(), //identyfikator pomocy czego szukamy kontrahentów i nadajemy im numery Saldeo
                    SHORT_NAME = k.Kod,
                    FULL_NAME = k.Nazwa
                };

                // The remote id is attached only when the feature is defined for contractors.
                // Otherwise the entry goes out without CONTRACTOR_ID.
                if (k.Features.Definitions.Contains("dravevan_saldeo_kontrahent_id"))
                {
                    k_xml.CONTRACTOR_ID = k.Features["dravevan_saldeo_kontrahent_id"].ToString(); //jeżeli istnieje cecha z kontrahenta saldeo id to dodaj je do xml
                }
                // NIP takes priority. EuVAT is used only when NIP is empty, with its first two
                // characters cut off, so an EuVAT of "XX123" sends "123" and an EuVAT of exactly
                // two characters sends an empty string.
                if (!string.IsNullOrEmpty(k.NIP))
                {
                    k_xml.VAT_NUMBER = k.NIP;
                }
                else
                {
                    if (!string.IsNullOrEmpty(k.EuVAT) && k.EuVAT.Length > 1)
                    {
                        k_xml.VAT_NUMBER = k.EuVAT.Substring(2); // usuwamy informację o kraju, bo NIP jest już osobną cehcą
                    }
                }
                // FINAL is sent as the text "TRUE" or "FALSE", not as a bool.
                if (k.StatusPodmiotu == StatusPodmiotu.Finalny)
                {
                    k_xml.PROGRAM_PARAMETERS.FINAL = "TRUE";
                }
                else
                {
                    k_xml.PROGRAM_PARAMETERS.FINAL = "FALSE";
                }
                // Maps the contractor kind to the AREA code. Any kind not listed here falls back
                // to "COUNTRY", the same value as Krajowy.
                switch (k.RodzajPodmiotu) //niestety nie udało się na więcej bezboleśnie przetłumaczyć
                {
                    case RodzajPodmiotu.KrajowyPodatnikNabywca:
                        k_xml.PROGRAM_PARAMETERS.AREA = "NO_VAT";
                        break;
                    case RodzajPodmiotu.Eksportowy:
                        k_xml.PROGRAM_PARAMETERS.AREA = "NON_EU";
                        break;
                    case RodzajPodmiotu.EksportowyTaxFree:

                        k_xml.PROGRAM_PARAMETERS.AREA = "NON_EU_TRAVEL";
                        break;
                    case RodzajPodmiotu.Krajowy:
                        k_xml.PROGRAM_PARAMETERS.AREA = "COUNTRY";
                        break;
                    case RodzajPodmiotu.Unijny:
                        k_xml.PROGRAM_PARAMETERS.AREA = "EU";
                        break;
                    case RodzajPodmiotu.UnijnyTrójstronny:
                        k_xml.PROGRAM_PARAMETERS.AREA = "EU_3";
                        break;
                    default:
                        k_xml.PROGRAM_PARAMETERS.AREA = "COUNTRY";
                        break;
                }
                // Both flags are always "true", so every exported contractor is marked as supplier
                // and customer at once.
                k_xml.SUPPLIER = "true"; //wszyscy kontrahenci potencjaly będa i dostawcami i odbiorcami
                k_xml.CUSTOMER = "true";
                // The address block has its own catch, so any error while reading the address
                // replaces city, postcode and street with the "brak"/"00-000" placeholders instead
                // of failing the contractor.
                try
                {
                    // With no address, all three fields get placeholders so none of them is empty
                    // in the XML.
                    if (k.Adres == null)
                    {
                        k_xml.CITY = "brak";
                        k_xml.POSTCODE = "00-000";
                        k_xml.STREET = "brak";
                    }
                    else
                    {
                        // CITY is set here and then set again by the branch below. The net effect
                        // is Miejscowosc, or "brak" when it is null or empty.
                        k_xml.CITY = k.Adres.Miejscowosc;
                        if (String.IsNullOrEmpty(k.Adres.Miejscowosc))
                        {
                            k_xml.CITY = "brak";
                        }
                        else
                        {
                            k_xml.CITY = k.Adres.Miejscowosc;
                        }
                        // Only country code "PL" uses the domestic postcode field. Every other
                        // code uses ZagranicznyKodPocztowy, and an empty result in either case
                        // becomes "00-000".
                        if (k.KodKraju.Equals("PL"))
                        {
                            k_xml.POSTCODE = k.Adres.KodPocztowyS;
                        }
                        else
                        {
                            k_xml.POSTCODE = k.Adres.ZagranicznyKodPocztowy;
                        }
                        if (string.IsNullOrEmpty(k_xml.POSTCODE))
                        {
                            k_xml.POSTCODE = "00-000";
                        }
                        // STREET is built as "Ulica NrDomu", or "Ulica NrDomu/NrLokalu" when a
                        // flat number exists. For example, Ulica "Polna", NrDomu "5", NrLokalu "2"
                        // gives "Polna 5/2".
                        k_xml.STREET = string.Format("{0} {1}", k.Adres.Ulica, k.Adres.NrDomu);
                        if (!string.IsNullOrEmpty(k.Adres.NrLokalu))
                        {
                            k_xml.STREET = string.Format("{0} {1}/{2}", k.Adres.Ulica, k.Adres.NrDomu, k.Adres.NrLokalu);
                        }
                        else
                        {
                            k_xml.STREET = string.Format("{0} {1}", k.Adres.Ulica, k.Adres.NrDomu);
                        }
                        // With empty street and house number, the format yields a single space.
                        // The trim turns that into empty, which is then replaced by "brak".
                        if (string.IsNullOrEmpty(k_xml.STREET.Trim()))
                        {

                            k_xml.STREET = "brak";
                        }
                    }
                }
                catch
                {
                    k_xml.CITY = "brak";
                    k_xml.POSTCODE = "00-000";
                    k_xml.STREET = "brak";
                }
                // The country code is copied unchanged, outside the fallback block, so it is sent
                // even when the address placeholders were used.
                k_xml.COUNTRY_ISO3166A2 = k.KodKraju;
                if (!string.IsNullOrEmpty(k.Adres.Telefon))
                {
                    k_xml.TELEPHONE = k.Adres.Telefon;
                }

                // Payment days come from the contractor's Termin.
                k_xml.PAYMENT_DAYS = k.Termin;
                // BANK_ACCOUNTS stays null when the contractor has no accounts, so the element is
                // only created when there is at least one.
                if (k.Rachunki != null && k.Rachunki.Count > 0)
                {
                    k_xml.BANK_ACCOUNTS = new List<BANK_ACCOUNT>();
                    //wypełnianie rachunków
                    //wiele  rachunków można dopisać w edytorze danych kontrahenta
                    foreach (var r in k.Rachunki)
                    {
                        // Only accounts that are not blocked and have a number are considered.
                        // Duplicates are detected by whether an already collected NUMBER contains
                        // this account's full NRB.
                        RachunekBankowyKontrahenta rach = (RachunekBankowyKontrahenta)r;
                        //jeżeli nie jest zablokowany i istnieje w nim numer
                        if (!rach.Blokada && rach.Rachunek != null && rach.Rachunek.Numer != null)
                        {
                            //jeżeli już istnieje
                            if (k_xml.BANK_ACCOUNTS.Where(p => p.NUMBER.Contains(rach.Rachunek.Numer.PełnyNRB)).Count() == 1 &&
                                rach.Rachunek.Numer.ToString().Length > 0
                                && k_xml.BANK_ACCOUNTS.Where(p => p.NUMBER.Contains(rach.Rachunek.Numer.PełnyNRB)).First().NUMBER.Length > 1)
                            {
                                // When exactly one collected entry already holds this NRB, its
                                // first character is compared with the new text form. If the
                                // stored one starts with a digit and the new one does not, the
                                // stored NUMBER is replaced by the new text.
                                char numer_first = rach.Rachunek.Numer.ToString()[0];
                                //ale 1 znak jest inny
                                if (char.IsDigit(k_xml.BANK_ACCOUNTS.Where(p => p.NUMBER.Contains(rach.Rachunek.Numer.PełnyNRB)).First().NUMBER[0]) && (!char.IsDigit(numer_first)))
                                {
                                    // Overwrites the text of the existing entry in place rather
                                    // than adding a second one, so one NRB yields one
                                    // BANK_ACCOUNT.
                                    k_xml.BANK_ACCOUNTS.Where(p => p.NUMBER.Contains(rach.Rachunek.Numer.PełnyNRB)).First().NUMBER = rach.Rachunek.Numer.ToString();
                                }
                            }

                            //jeżeli nie istnieje wcześniej
                            if (k_xml.BANK_ACCOUNTS.Where(p => p.NUMBER.Contains(rach.Rachunek.Numer.PełnyNRB)).Count() == 0)
                            {
                                // Added only when no collected NUMBER contains this NRB yet.
                                var ba = new BANK_ACCOUNT()
                                {
                                    NUMBER = rach.Rachunek.Numer.ToString()
                                };
                                // The entry is appended to the list, so the Contains checks for
                                // later accounts of the same contractor also see it.
                                k_xml.BANK_ACCOUNTS.Add(ba);
                            }
                        }
                    }
                }

                // The contractor is added to the batch only after every field is filled. A failure
                // above leaves the batch unchanged.
                xml_klient.CONTRACTORS.Add(k_xml);
            }
            catch (Exception ex)
            {
                // Appends to log.txt inside the working folder, because the second argument true
                // opens the file for appending.
                using (StreamWriter outputFile = new StreamWriter(path + "\\log.txt", true))
                {
                    outputFile.WriteLine("Błąd przy odczycie kontahenta o kodzie: " + k.Kod);
                    outputFile.WriteLine(System.DateTime.Now.ToString());
                    outputFile.WriteLine(ex.Message);
                    outputFile.WriteLine(ex.Source.ToString());
                    outputFile.WriteLine(ex.StackTrace.ToString());
                }
                // The rethrown exception keeps the original as InnerException. The caller's catch
                // reads InnerException.Message.
                throw new Exception(String.Format("Błąd przy odczycie kontahenta o kodzie: {0}. Szczegóły w pliku  {1}", k.Kod, path + "\\log.txt"), ex);
            }

        }
        /// <summary>
        /// Exports contractors in batches of max_paczki processed rows and returns "Operacja
        /// zakończona" when the loop ends. With a non-null kontrahent, only that contractor is
        /// exported. Counts of sent batches, sent contractors and skipped blocked contractors are
        /// written to the trace.
        /// </summary>
        public string kontrahenci_send_paczkowanie(Session session, Kontrahent kontrahent, int max_paczki)
        {
            // Exporting a single contractor is allowed only when the licence serial number of the
            // class's own session equals the fixed value. Otherwise the call stops before anything
            // is sent.
            if (kontrahent != null && !this.session.Login.GetLicenceData().SerialNumber.Equals("65130007"))
            {
                throw new Exception("Brak licencji na synchronizację pojedyńczego kontrahenta");
            }

            int wyslane = 0;
            int nie_wyslane_zablokowane = 0;
            // One file name is used for every batch, so each batch rewrites the same XML file
            // before it is sent.
            string plik = path + "\\kontrahenci" + this.Company_program_id + ".xml";

            // Stores the CRM module in the shared crmMod field, taken from the session passed in
            // rather than this.session.
            crmMod = CRMModule.GetInstance(session);
            View vw_kontrahent = crmMod.Kontrahenci.CreateView();
            // The Guid condition narrows the view to at most the requested contractor.
            if (kontrahent != null)
                vw_kontrahent.Condition &= new FieldCondition.Equal("Guid", kontrahent.Guid);


            bool tylko_wybrani = false;

            // Selective mode is chosen once, from the first row of the view. If the K_SaldeoSYNC
            // feature is defined there, only contractors with that flag set are exported.
            var pierwszy = vw_kontrahent.FirstOrDefault();
            if (((Kontrahent)pierwszy).Features.Definitions.Contains("K_SaldeoSYNC"))
            {
                tylko_wybrani = true;
            }

            // The count is read once. The loop indexes the view from 0 up to this value.
            int ile = vw_kontrahent.Count;
            int i = 0;
            int x = 0;
            int paczki = 0;
            while (i < ile)
            {
                try
                {
                    var xml_klient = new ROOT();



                    x = 0;
                    // x counts calls that ended without an exception, including contractors that
                    // were skipped. A batch can therefore hold fewer than max_paczki entries. A
                    // failing contractor does not count toward x but still advances i.
                    while (x < max_paczki && i < ile)
                    {
                        try
                        {
                            // i is passed by ref and incremented inside dopisz_kontrahenta, which
                            // is why this loop has no i++ of its own.
                            dopisz_kontrahenta((Kontrahent)vw_kontrahent[i], ref i, ref nie_wyslane_zablokowane, xml_klient, tylko_wybrani);
                            x++;
                        }
                        catch (Exception ex)
                        {
                            // A failing contractor is only traced, so the remaining contractors in
                            // the batch are still processed.
                            Trace.WriteLine(ex.Message, Common.TraceName);

                            Trace.WriteLine(ex.InnerException.Message,Common.TraceName);
                        }

                    }
                    // A batch where every row was skipped is not sent and does not increase the
                    // batch count.
                    if (xml_klient.CONTRACTORS.Count > 0)
                    {
                        paczki++;

                        string odpowiedz = obsługa_wysłania_pliku_kontrahenci(plik, xml_klient);
                        Trace.WriteLine(String.Format("\n{0} paczka kontahentów: {1}", paczki, odpowiedz),Common.TraceName);
                        // Compares with the exact text returned by
                        // obsługa_wysłania_pliku_kontrahenci when sending did not start. Only in
                        // that case are the batch's contractors left out of the sent total.
                        if (odpowiedz != "Operacja przerwana")
                            wyslane += xml_klient.CONTRACTORS.Count;
                    }
                }
                catch (Exception ex)
                {
                    // The wrapping exception carries only the message text of the error, without
                    // the original as InnerException.
                    throw new Exception(String.Format("Błąd podczas aktualizacji kontrahentów \n{0}", ex.Message));
                }
            }
            if (nie_wyslane_zablokowane > 0)
                Trace.WriteLine(string.Format("Ilość kontrahentów zablokowanych (pominiętych przy wysyłaniu): {0}", nie_wyslane_zablokowane), Common.TraceName);
            Trace.WriteLine(string.Format("Wysłani kontrahenci {0} w paczkach: {1}", wyslane, paczki), Common.TraceName);



            return "Operacja zakończona";

        }
        /// <summary>
        /// Writes the batch to plik_k, sends it as a contractor file for this company, and returns
        /// either the result of Read_log or "Operacja przerwana" when Wyslij returns false. The
        /// caller relies on that exact text.
        /// </summary>
        string obsługa_wysłania_pliku_kontrahenci(string plik_k, ROOT xml_kontrahenci)
        {
            try
            {
                // The file must be fully written before Wyslij reads it, which is why creation
                // comes first.
                Create_xml(plik_k, xml_kontrahenci); // stworzenie pliku xml dla wysyłanych kontrahentów
            }
            catch (Exception exe)
            {
                throw exe;
            }
            try
            {
                if (Wyslij(plik_k, Common.RodzajPliku.kontrahenci, this.Company_program_id, "", null))
                {
                    // Waits Sek before reading the log, so the reply log for the sent file is read
                    // only after that pause.
                    Czekaj(Sek);
                    return Read_log(plik_k, Common.RodzajPliku.kontrahenci, xml_kontrahenci);
                }
                else
                {
                    return "Operacja przerwana";
                }
            }
            catch (Exception exe)
            {
                throw exe;
            }


        }
        /// <summary>
        /// Links incoming contractor records to local Kontrahent rows, creating rows that cannot be
        /// found. It writes each record's remote CONTRACTOR_ID into the
        /// "dravevan_saldeo_kontrahent_id" feature and fills CONTRACTOR_PROGRAM_ID with the local
        /// Guid. Any exception stops the remaining records and is shown in an ExceptionForm. The
        /// method returns true whether or not an error was caught.
        /// </summary>
        private bool Synchronizacja_kontrahentow(List<TeldaRia.Classes.CONTRACTOR_BASE> kontrahenci, bool aktualizowac, Session session)
        {
            try
            {

                // Read once and passed to every Dodaj_kontrahenta call, so all contractors created
                // in one run follow the same code setting.
                bool kod_generuje_enova = dokpar.Kod_generuje_enova;
                /*
                 * najpierw upewniamy się, że w bazie jest cecha z identyfikatorem kontrahenta Saldeo
                 * jeżeli jej nie ma to ją dodajemy
                 */
                using (Session sessionAddFeature = session.Login.CreateSession(false, false))
                {
                    CRMModule modulkrm = CRMModule.GetInstance(sessionAddFeature);

                    using (Soneta.Business.ITransaction t = sessionAddFeature.Logout(true))
                    {
                        string[] listafeaturekodow = new string[]
                        {
                            "dravevan_saldeo_kontrahent_id"
                        };

                        // Whether the feature exists is checked on the "!INCYDENTALNY" contractor.
                        // AddFeaturesKontrahenci itself skips names that are already defined.
                        if (!modulkrm.Kontrahenci.WgKodu["!INCYDENTALNY"].Features.Definitions.Contains("dravevan_saldeo_kontrahent_id"))
                        {
                            // AddFeaturesKontrahenci opens and saves its own session from the
                            // outer session's login, separate from the transaction here.
                            AddFeaturesKontrahenci(listafeaturekodow, typeof(string), "Kontrahenci", session, false, false);
                        }


                        // The commit is required for the session's work to take effect. Without
                        // it, the disposed transaction does not apply its changes.
                        t.Commit();
                    }
                }


                foreach (var k in kontrahenci)
                {
                    // Each record gets its own session and transaction and is saved on its own. A
                    // failure on a later record therefore leaves the earlier ones saved.
                    using (Session s = session.Login.CreateSession(false, false))
                    {
                        CoreModule core = CoreModule.GetInstance(s);
                        CRMModule crm = CRMModule.GetInstance(s);
                        Kontrahent kontrahentrow = null;
                        using (Soneta.Business.ITransaction t = s.Logout(true))
                        {
                            View v = crm.Kontrahenci.CreateView();



                            //najpierw numeru globalny
                            if (!string.IsNullOrEmpty(k.CONTRACTOR_PROGRAM_ID))
                            {
                                // A CONTRACTOR_PROGRAM_ID that is not a valid Guid text makes new
                                // Guid throw, which ends the whole run through the outer catch.
                                Guid g = new Guid(k.CONTRACTOR_PROGRAM_ID);
                                v.Condition &= new FieldCondition.Equal("Guid", g);
                                // A record that carries a program id with no matching local row
                                // stops the run with a message asking the user to remove and
                                // re-add it remotely.
                                if (v.Count < 1)
                                {
                                    throw new Exception(String.Format("Kontrahent {0} został uzunięty w Enovie lecz pozostał w Saldeo. /nProszę usunąć kontrahenta z Saldeo i następnie dodać go ponownie do Saldeo. Następnie wykonać import jeszcze raz.", k.FULL_NAME));

                                }

                                if (aktualizowac)
                                {
                                    this.Kontrahent_update();
                                }
                                // The loop keeps the last row of the view. The Guid filter leaves
                                // at most one row.
                                foreach (Kontrahent ko in v)
                                {
                                    kontrahentrow = ko;
                                }

                                //uzupełniamy cechę z kodem Saldeo
                                kontrahentrow.Features["dravevan_saldeo_kontrahent_id"] = k.CONTRACTOR_ID;
                                // In this branch the feature is written before the commit and the
                                // session is saved at once. continue then skips the VAT and code
                                // lookup below.
                                t.Commit();
                                s.Save();

                                //przechodzimy do następnego
                                continue;
                            }
                            string nipc = "";

                            if (!string.IsNullOrEmpty(k.VAT_NUMBER))
                            {
                                //najpierw wyszukajmy po nipie w systemie
                                nipc = k.VAT_NUMBER;

                                // Dashes are removed, so "123-456-78-90" is looked up as
                                // "1234567890".
                                nipc = nipc.Replace("-", "");
                            }
                            if (!string.IsNullOrEmpty(nipc))
                            {
                                // The VAT lookup goes through the WgEuVAT index and then drops
                                // blocked contractors, so only active ones can be matched by VAT.
                                v = crm.Kontrahenci.WgEuVAT[nipc].CreateView();
                                v.Condition &= new FieldCondition.Equal("Blokada", false);
                                // With no VAT match the code index is tried. If that also finds
                                // nothing, a new contractor is created from the record.
                                if (v.Count == 0)
                                {
                                    //nie znaleziono nic po nipie??? wiec szukamy po KOD
                                    kontrahentrow = crm.Kontrahenci.WgKodu[k.SHORT_NAME];
                                    if (kontrahentrow != null)
                                    {
                                        // Ustalony_wg_kod is set when the row found by the code
                                        // index has a Kod that is not equal to SHORT_NAME.
                                        if (!kontrahentrow.Kod.Equals(k.SHORT_NAME))
                                        {
                                            k.Ustalony_wg_kod = true;
                                        }
                                    }

                                    if (aktualizowac)
                                    {
                                        this.Kontrahent_update();
                                    }

                                    //nie mamy kontrahenta nie ma po kodzie i po nipie tworzymy nowego wykorzystując parametry importu
                                    if (kontrahentrow == null)
                                    {
                                        kontrahentrow = this.Dodaj_kontrahenta(k, crm, core, kod_generuje_enova);
                                    }
                                }
                                else if (v.Count == 1)
                                {//mamy kontrahenta szukanego po nipie - nie sprawdzamy czy jest czy nie po kodzie jest nam potrzebny tylko jeden - zostawiamy ustalony
                                    // Exactly one active contractor with this VAT number is used
                                    // directly, without comparing codes.
                                    if (aktualizowac)
                                    {
                                        this.Kontrahent_update();
                                    }
                                    kontrahentrow = (Kontrahent)v.GetFirst();

                                }
                                else if (v.Count > 1)
                                {//znalazło wiele kontrahentów takim samym nipem - szukamy po kodzie najbardziej pasującego
                                    // c keeps the number of VAT matches before narrowing by code,
                                    // so the error message below can report it.
                                    int c = v.Count;
                                    v.Condition &= new FieldCondition.Equal("Kod", k.SHORT_NAME);

                                    // When the code narrows the matches to one, that row is used.
                                    // When more than one still match, kontrahentrow stays null, so
                                    // no Guid or feature is written for this record.
                                    if (v.Count == 1)
                                    {
                                        if (aktualizowac)
                                        {
                                            this.Kontrahent_update();
                                        }
                                        kontrahentrow = (Kontrahent)v.GetFirst();
                                        if (!kontrahentrow.Kod.Equals(k.SHORT_NAME))
                                        {
                                            k.Ustalony_wg_kod = true;
                                        }
                                    }
                                    else if (v.Count == 0) //nie udało się dopasować do kontrahenta żadnego kontrahenra po kodzie - nie można go ustalić
                                    {
                                        // Several contractors share the VAT number and none has
                                        // the incoming code, so the record cannot be placed and
                                        // the whole run stops.
                                        throw new Exception(String.Format("W bazie jest {0} kontrahentów o nip {1}. Żaden z nich nie ma Kodu {2}. Nie można ustalić kontrahenta.", c, k.VAT_NUMBER.Replace("-", ""), k.SHORT_NAME));
                                    }
                                }

                            }
                            else //jeżeli niema numero vat to szukaj po kodzie i aktualizuj lub nie zależnie od parametru importu
                            {
                                //nie mamy nipu szukamy po kodzie
                                //znajdź lub utwórz i wypełnij kontrahenta po jego kodzie
                                v.Condition &= new FieldCondition.Equal("Kod", k.SHORT_NAME);
                                // Without a VAT number, only active contractors with exactly this
                                // code are matched. With none, a new contractor is created. With
                                // more than one, kontrahentrow stays null.
                                v.Condition &= new FieldCondition.Equal("Blokada", false);
                                if (v.Count == 0) //jezeli nie znalazlo po kodzie to tworzy nowego uzupelniajac potrzebne dane
                                {//nie mamy nipu i nie odnaleszono po kodzie dodajemy nowego kontrahenta z takim kodem

                                    kontrahentrow = this.Dodaj_kontrahenta(k, crm, core, kod_generuje_enova);

                                }
                                else if (v.Count == 1)
                                {
                                    //aktualizujemy dane kontrahenta wpisujac z importu
                                    if (aktualizowac)
                                    {
                                        this.Kontrahent_update();
                                    }
                                    kontrahentrow = (Kontrahent)v.GetFirst();

                                }

                            }

                            // In the VAT and code branches the transaction is committed first, and
                            // the Guid and feature are written afterwards. The following s.Save is
                            // what stores the feature value.
                            t.Commit();
                            if (kontrahentrow != null)
                            {
                                // The local Guid is written back into the incoming record so later
                                // import steps can find this contractor by it.
                                k.CONTRACTOR_PROGRAM_ID = kontrahentrow.Guid.ToString();//wypełniamy nr identyfikacyjny systemu potrzebny do dalszej pracy IMPORTU
                                kontrahentrow.Features["dravevan_saldeo_kontrahent_id"] = k.CONTRACTOR_ID;
                            }


                        }
                        if (s != null)
                        {
                            s.Save();
                        }

                    }



                }
            }
            catch (Exception ex)
            {
                ExceptionForm.Show(new Exception("Wystpąpił błąd podczas synchronizacji kontrahentów.", ex));
            }
            return true;
        }

        /// <summary>
        /// Reads a date from fixed positions: a four-digit year at 0, a two-digit month at 5 and a
        /// two-digit day at 8. The characters at 4 and 7 are ignored, so any separator works.
        /// Shorter text or non-digits make Substring or int.Parse throw.
        /// </summary>
        internal Date DataFromString(string data)
        {
            return new Date(int.Parse(data.Substring(0, 4)), int.Parse(data.Substring(5, 2)), int.Parse(data.Substring(8, 2)));
        }

        /// <summary>
        /// Returns the exchange rate per unit, rate divided by factor. "PLN" always gives 1. For
        /// example, s_kurs "4,25" and s_factor "100" give 4.25 / 100 = 0.0425. An empty rate or
        /// factor keeps its default of 1.
        /// </summary>
        internal decimal Ustal_kurs(string waluta, string s_kurs, string s_factor)
        {
            //aktualizujmy kurs waluty z importu
            decimal kurs = 1;
            decimal factor = 1;
            if (!waluta.Equals("PLN"))
            {
                if (!string.IsNullOrEmpty(s_kurs))
                {
                    // Commas are first turned into dots and then every dot into the current
                    // culture's currency decimal separator. This lets "4,25" and "4.25" parse the
                    // same way under any culture. Text that does not parse leaves the rate at 0,
                    // as TryParse does.
                    decimal.TryParse(s_kurs.Replace(",", ".").Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator), out kurs);
                }
                if (!string.IsNullOrEmpty(s_factor))
                {
                    decimal.TryParse(s_factor.Replace(",", ".").Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator), out factor);
                }

                kurs /= factor;
            }
            else
            {
                kurs = 1;
            }
            return kurs;
        }

        /// <summary>
        /// Finds the contractor's bank account matching the document's first BANK_ACCOUNTS entry,
        /// or adds a new one with that number. Only the first entry is looked at: a non-null
        /// account always leads to a return, and a null account stops the loop. The method returns
        /// null when the document has no accounts or the first entry has none.
        /// </summary>
        internal RachunekBankowyKontrahenta Rachunek_bankowy_kontrahenta(Dok_fv_base dok, Kontrahent kontrahent, Session session1)
        {

            //dodajemy rachunek bankowy - jeżeli nie istnieje
            if (dok.BANK_ACCOUNTS != null)
            {
                // Each local account is compared three ways: the full number, the full NRB, and
                // the NRB against the incoming number without its first two characters. Dashes and
                // spaces are removed on both sides each time.
                foreach (var r in dok.BANK_ACCOUNTS)
                {
                    bool result = false;
                    if (r.BANK_ACCOUNT != null)
                    {
                        foreach (RachunekBankowyKontrahenta rach in kontrahent.Rachunki)
                        {
                            //rachunek w saldeo zawiera znaki inne niż numeryczne w tym CR LF TAB
                            string bank_account_saldeo = r.BANK_ACCOUNT.Replace("-", "").Replace(" ", "");
                            if (rach.Rachunek.Numer.Pełny.Replace("-", "").Replace(" ", "") == bank_account_saldeo)
                            {
                                result = true;
                                return rach;
                            }
                            if (rach.Rachunek.Numer.PełnyNRB.Replace("-", "").Replace(" ", "") == bank_account_saldeo)
                            {
                                result = true;
                                return rach;
                            }
                            // The shortened incoming value lets an incoming number with two
                            // leading characters before the NRB match a stored NRB.
                            bank_account_saldeo = bank_account_saldeo.Remove(0, 2);
                            if (rach.Rachunek.Numer.PełnyNRB.Replace("-", "").Replace(" ", "") == bank_account_saldeo)
                            {
                                result = true;
                                return rach;
                            }
                        }
                        if (result == false)
                        {
                            // The new account is attached to the contractor and added to the
                            // RachBankPodmiot table of the given session before its number is set.
                            // The number is stored exactly as received, with no dashes or spaces
                            // removed.
                            RachunekBankowyKontrahenta nowy_rach = new RachunekBankowyKontrahenta(kontrahent);

                            KasaModule kasa = KasaModule.GetInstance(session1);
                            kasa.RachBankPodmiot.AddRow(nowy_rach);
                            nowy_rach.Rachunek.Numer.Pełny = r.BANK_ACCOUNT;
                            return nowy_rach;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        //to tylko odnośnie nabycia wyrobów akcyzowych i nie ma co go dociągać tutaj ale musimy móc wystawić takie dokumenty więc trzeba go pominąć
                        Trace.WriteLine(String.Format("Dokument {0} problem z odczytaniem rachunku bankowego. Informacja o rachunku pominięta", dok.NUMBER),Common.TraceName);
                        // A document entry without an account number is traced and ignored, so the
                        // document can still be processed. The method then returns null.
                        break;

                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Funkcja dodająca cechę do wszystkch dokumentów w systemie
        /// </summary>
        private static void AddFeatures(string[] featuresList, Type type, string tableName, Session session, bool historical, bool dictionary)
        {



            // Opens its own session from the given session's login and saves it at the end, so the
            // new definitions are stored even if the caller's session is not saved.
            using (Session sessionAddFeature = session.Login.CreateSession(false, true))
            {
                CoreModule modul = CoreModule.GetInstance(sessionAddFeature);
                Soneta.Business.FeatureDefinitions definicje = modul.DokEwidencja.FeatureDefinitions;
                using (Soneta.Business.ITransaction t = sessionAddFeature.Logout(true))
                {
                    foreach (string element in featuresList)
                    {
                        // Names that already exist are skipped, so calling this again with the
                        // same list adds nothing. Existence is checked on DokEwidencja's
                        // definitions, while new rows are added to DefDokumentow's definition
                        // table.
                        if (!definicje.Contains(element))
                        {
                            FeatureDefinition fd = new FeatureDefinition(tableName);
                            modul.DefDokumentow.FeatureDefinitions.BaseTable.AddRow(fd);
                            fd.Name = element;
                            if (historical)
                            {
                                fd.History = historical; //historyzowanie
                            }

                            // Every feature created here is read-only. History and dictionary are
                            // turned on only when requested.
                            fd.ReadOnlyMode = Soneta.Business.FeatureReadOnlyMode.ReadOnly;
                            if (dictionary)
                            {
                                fd.IsDictionary = true;
                            }

                            // Maps the CLR type to the feature type. Any type not listed, such as
                            // int, becomes a String feature.
                            if (type == typeof(string))
                            {
                                fd.TypeNumber = Soneta.Business.FeatureTypeNumber.String;
                            }
                            else if (type == typeof(Date))
                            {
                                fd.TypeNumber = Soneta.Business.FeatureTypeNumber.Date;
                            }
                            else if (type == typeof(double))
                            {
                                fd.TypeNumber = Soneta.Business.FeatureTypeNumber.Double;
                            }
                            else if (type == typeof(DoubleCy))
                            {
                                fd.TypeNumber = Soneta.Business.FeatureTypeNumber.DoubleCy;
                            }
                            else if (type == typeof(decimal))
                            {
                                fd.TypeNumber = Soneta.Business.FeatureTypeNumber.Decimal;
                            }
                            else
                            {
                                fd.TypeNumber = Soneta.Business.FeatureTypeNumber.String;
                            }



                        }
                    }
                    // The definitions are committed to the session first, and the session is then
                    // saved, in that order.
                    t.Commit();
                }
                sessionAddFeature.Save();
            }
        }

        /// <summary>
        /// Funkcja dodająca cechę do wszystkich kontrahentów w systemie
        /// </summary>
        private static void AddFeaturesKontrahenci(string[] featuresList, Type type, string tableName, Session session, bool historical, bool dictionary)
        {



            // Does the same as AddFeatures for the contractor table: it opens its own session from
            // the login, commits and saves the new definitions there.
            using (Session sessionAddFeature = session.Login.CreateSession(false, true))
            {
                CRMModule modul = CRMModule.GetInstance(sessionAddFeature);
                Soneta.Business.FeatureDefinitions definicje = modul.Kontrahenci.FeatureDefinitions;

                using (Soneta.Business.ITransaction t = sessionAddFeature.Logout(true))
                {
                    foreach (string element in featuresList)
                    {
                        // Existence is checked on the contractors' own feature definitions, the
                        // same collection the new rows are added to, so names already present are
                        // not duplicated.
                        if (!definicje.Contains(element))
                        {
                            FeatureDefinition fd = new FeatureDefinition(tableName);
                            modul.Kontrahenci.FeatureDefinitions.BaseTable.AddRow(fd);
                            fd.Name = element;
                            if (historical)
                            {
                                fd.History = historical; //historyzowanie
                            }

                            // The feature is read-only, which fits a remote id that only this
                            // import writes.
                            fd.ReadOnlyMode = Soneta.Business.FeatureReadOnlyMode.ReadOnly;
                            if (dictionary)
                            {
                                fd.IsDictionary = true;
                            }

                            // Maps the type the same way as AddFeatures. The import always passes
                            // typeof(string).
                            if (type == typeof(string))
                            {
                                fd.TypeNumber = Soneta.Business.FeatureTypeNumber.String;
                            }
                            else if (type == typeof(Date))
                            {
                                fd.TypeNumber = Soneta.Business.FeatureTypeNumber.Date;
                            }
                            else if (type == typeof(double))
                            {
                                fd.TypeNumber = Soneta.Business.FeatureTypeNumber.Double;
                            }
                            else if (type == typeof(DoubleCy))
                            {
                                fd.TypeNumber = Soneta.Business.FeatureTypeNumber.DoubleCy;
                            }
                            else if (type == typeof(decimal))
                            {
                                fd.TypeNumber = Soneta.Business.FeatureTypeNumber.Decimal;
                            }
                            else
                            {
                                fd.TypeNumber = Soneta.Business.FeatureTypeNumber.String;
                            }



                        }
                    }


                    // The commit is needed before the save so the new definitions are stored.
                    // Without it, sessionAddFeature.Save would have nothing to store.
                    t.Commit();
                }
                sessionAddFeature.Save();
            }



        }



    }
}
