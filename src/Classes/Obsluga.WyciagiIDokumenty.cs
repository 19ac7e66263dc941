/*
 * Imports bank statements and purchase/sales documents from SaldeoSMART into enova.
 * Przetwarzanie_wyciagow walks each statement and finds the bank register whose account number
 * matches. For each operation it gets a cash report from Ustal_raport, adds an inflow or outflow
 * payment, then sets the contractor, currency values, analytical descriptions and a payment
 * matrix, and can settle the payment against open payments. ImportDokumentow writes a request file
 * through Wyslij, waits for the response file, deserializes it and synchronises contractors. It
 * then hands the result to Przetwarzanie_dokumentow or Przetwarzanie_faktur. Several methods share
 * the dokpar parameters, path and Company_program_id.
 */
using dalreFen;
using zenmeRex;
using Soneta.Business;
using Soneta.Core;
using Soneta.CRM;
using Soneta.Deklaracje;
using Soneta.Kadry;
using Soneta.KadryPlace;
using Soneta.Kasa;
using Soneta.Ksiega;
using Soneta.Types;
using Soneta.Waluty;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace TeldaRia.Classes
{
    public partial class Obsluga
    {
        /// <summary>
        /// Returns "Sukces" whenever the loop finishes, because errors for a single statement or
        /// operation are only written to the trace. Results reach the caller through the ref
        /// counters. il_nowych_rap goes up inside Ustal_raport, il_zaimp_tran counts committed
        /// operations, and il_uzytych_rap is set once at the end. kontrahenci is the contractor
        /// list from the same response, used to resolve matched contractor IDs.
        /// </summary>
        private string Przetwarzanie_wyciagow(zenmeRex.apiBankStatementListResponse wyciagi, ref int il_nowych_rap, ref int il_uzytych_rap, ref int il_zaimp_tran, List<dalreFen.CONTRACTOR> kontrahenci)
        {
            // Holds the distinct report numbers that received at least one operation; its final
            // count becomes il_uzytych_rap.
            List<string> uzyte_wyc = new List<string>();

            foreach (var bs in wyciagi.BANK_STATEMENTS)
            {
                //dodawanie do enova                    
                try
                {
                    // Each statement gets its own session, saved once at the end of its operation
                    // loop. An exception anywhere in one statement is caught at the outer catch,
                    // so the remaining statements are still processed.
                    using (var session1 = session.Login.CreateSession(false, false))
                    {
                        var KM = KasaModule.GetInstance(session1);
                        CoreModule.GetInstance(session1);
                        EwidencjaSP ewidencjaSP = null;
                        var crmm = CRMModule.GetInstance(session1);
                        bool bylaZablokowana = false;
                        // Matches a register only if it is a bank register and its account number,
                        // with spaces removed, equals the statement account number. The first
                        // unblocked match wins and clears the blocked flag. A blocked match only
                        // sets the flag and the search continues, so an unblocked register with
                        // the same number found later is still used.
                        foreach (EwidencjaSP ewiden in KM.EwidencjeSP)
                        {
                            if (ewiden.Typ == TypEwidencjiSP.Bankowa && ewiden.Rachunek.Numer != null && ewiden.Rachunek.Numer.ToString().Replace(" ", "") == bs.BANK_STATEMENT_ACCOUNT_NUMBER)
                            {
                                if (!ewiden.Blokada)
                                {
                                    ewidencjaSP = ewiden;
                                    bylaZablokowana = false;
                                    break;
                                }
                                else
                                    bylaZablokowana = true;
                            }
                        }

                        // The statement is skipped only when every matching register was blocked,
                        // since an unblocked match would have broken out with the flag cleared.
                        if (bylaZablokowana)
                        {
                            Trace.WriteLine(string.Format("Ewidencja bankowa rachunku: {0} jest zablokowana. Nie można dodawać do niej raportów", bs.BANK_STATEMENT_ACCOUNT_NUMBER), Common.TraceName);
                            continue;
                        }
                        if (ewidencjaSP == null)
                        {
                            Trace.WriteLine($"Brak ewidencji środków pieniężnych dla podanego numeru bankowego:\n{bs.BANK_STATEMENT_ACCOUNT_NUMBER}", Common.TraceName);
                            continue;
                        }

                        foreach (var operacja in bs.BANK_OPERATIONS)
                        {
                            RaportESP raport = null;
                            Date data_operacji;

                            // The parameters choose whether the booking date or the operation date
                            // decides both the payment's document date and which report it goes
                            // to.
                            if (dokpar.TypDatyNaWyciagu == Configuration.wycTypDat.dataKsiegowania)
                                data_operacji = Date.Parse(operacja.ACCOUNTING_DATE);
                            else
                                data_operacji = Date.Parse(operacja.OPERATION_DATE);

                            // The statement period goes to Ustal_raport, which uses it as the
                            // length of a new report when the period is closed.
                            var okres_wyciagu = new FromTo(DataFromString(bs.BANK_STATEMENT_PERIOD_FROM), DataFromString(bs.BANK_STATEMENT_PERIOD_TO));

                            try
                            {
                                // Ustal_raport wraps its errors in "Nie udało się założyć
                                // raportu". A closed conflicting report adds a second wrapper
                                // around the DuplicatedRowException, which is why the check below
                                // looks two levels deep for it and then logs the middle message.
                                raport = Ustal_raport(KM, ewidencjaSP, data_operacji, okres_wyciagu, session1, ref il_nowych_rap);
                            }
                            catch (Exception ex)
                            {
                                if (ex.InnerException != null && ex.InnerException.InnerException != null && ex.InnerException.InnerException is DuplicatedRowException)
                                    Trace.WriteLine($"{ex.InnerException.Message}. Operacja nr {operacja.BANK_OPERATION_NUMBER} z dnia {data_operacji} na kwotę {operacja.VALUE} {operacja.CURRENCY_ISO4217} nie została zaimportowana", Common.TraceName);
                                else
                                    Trace.WriteLine($"{ex.Message}. Operacja nr {operacja.BANK_OPERATION_NUMBER} z dnia {data_operacji} na kwotę {operacja.VALUE} {operacja.CURRENCY_ISO4217} nie została zaimportowana", Common.TraceName);
                                continue;
                            }

                            if (raport == null)
                            {
                                Trace.WriteLine("Nie udało sie ustalić raportu. " + $"Operacja nr {operacja.BANK_OPERATION_NUMBER} z dnia {data_operacji} na kwotę {operacja.VALUE} {operacja.CURRENCY_ISO4217} nie została zaimportowana", Common.TraceName);
                                continue;
                            }
                            // Each operation is saved in its own transaction. If anything throws
                            // before CommitUI, the transaction is disposed uncommitted and only
                            // that operation is lost.
                            using (ITransaction tx = session1.Logout(true))
                            {
                                try
                                {
                                    Zaplata zaplata;

                                    // A CREDIT side becomes an inflow (WplataRaport); every other
                                    // side value becomes an outflow (WyplataRaport).
                                    if (operacja.DEBIT_CREDIT == apiBankOperationSide.CREDIT)
                                        zaplata = new WplataRaport(raport);
                                    else
                                        zaplata = new WyplataRaport(raport);

                                    // The row is added to the table before its fields are filled
                                    // in.
                                    KM.Zaplaty.AddRow(zaplata);

                                    // IS_REFUND is text, and only the exact lowercase string
                                    // "true" marks a refund. A missing value leaves the default
                                    // untouched.
                                    if (operacja.IS_REFUND != null)
                                        zaplata.Zwrot = operacja.IS_REFUND.Equals("true");


                                    // A missing currency code is treated as PLN.
                                    zaplata.Kwota = new Currency(operacja.VALUE, operacja.CURRENCY_ISO4217 ?? "PLN");
                                    zaplata.DataDokumentu = data_operacji;
                                    

                                    if (operacja.OPERATION_DESCRIPTION != null)
                                        zaplata.Opis = operacja.OPERATION_DESCRIPTION;
                                    else
                                        zaplata.Opis = "OperacjaBankowa";

                                    // Set when the contractor was resolved by its code rather than
                                    // a matching tax number; it triggers the warning below.
                                    var ustalony_wg_kodu = false;
                                    //dodawanie kontrahentów z bankowych jeżeli są rozpoznane w saldeo smart
                                    try
                                    {
                                        // The payment keeps its settleable state only when
                                        // SaldeoSMART matched a contractor with an ID and that ID
                                        // is in kontrahenci. Every other case, including any
                                        // exception while resolving the contractor, marks the
                                        // payment as not settleable. That also keeps it out of the
                                        // settlement step further down.
                                        if (operacja.SALDEOSMART_MATCHING != null)
                                        {
                                            if (operacja.SALDEOSMART_MATCHING.CONTRACTOR != null)
                                            {
                                                if (operacja.SALDEOSMART_MATCHING.CONTRACTOR.CONTRACTOR_ID != null)
                                                {
                                                    CONTRACTOR_BASE p = kontrahenci.Where(c => c.CONTRACTOR_ID.Equals(operacja.SALDEOSMART_MATCHING.CONTRACTOR.CONTRACTOR_ID)).FirstOrDefault();

                                                    var kod = "";
                                                    if (p != null)
                                                    {//nadpisanie kontrahenta zaplaty                                                                                                                          

                                                        // UstalKontrahenta returns the enova contractor for
                                                        // the payment and may update p and kod through ref.
                                                        // The Ustalony_wg_kod flag read from p next comes
                                                        // from this call.
                                                        zaplata.Podmiot = UstalKontrahenta(operacja.SALDEOSMART_MATCHING.CONTRACTOR, crmm, ref p, ref kod);
                                                    }
                                                    else
                                                    {
                                                        zaplata.Rozliczana = false;
                                                    }

                                                    if (p.Ustalony_wg_kod)
                                                        ustalony_wg_kodu = true;
                                                }
                                                else
                                                    zaplata.Rozliczana = false;
                                            }
                                            else
                                                zaplata.Rozliczana = false;
                                        }
                                        else
                                            zaplata.Rozliczana = false;
                                    }
                                    catch
                                    {
                                        zaplata.Rozliczana = false;
                                    }
                                    // There are two currency cases. Foreign operation and foreign
                                    // register: the rate is stored, and a zero rate becomes 1 with
                                    // no PLN value set. Otherwise 100 EUR at rate 4.30 gives
                                    // WartoscWgKursu 430 PLN. Foreign operation and PLN register:
                                    // KwotaRaportu becomes the PLN value instead, e.g. 100 EUR at
                                    // 4.30 gives 430 PLN.
                                    if (zaplata.Kwota.Symbol != "PLN" && ewidencjaSP.Waluta.Guid != Waluta.PLN)
                                    {
                                        zaplata.Kurs = operacja.CURRENCY_RATE;
                                        if (zaplata.Kurs == 0)
                                            zaplata.Kurs = 1;
                                        else
                                            zaplata.WartoscWgKursu = new Currency((zaplata.Kwota * zaplata.Kurs).Value, "PLN");
                                    }
                                    else if (zaplata.Kwota.Symbol != "PLN" && ewidencjaSP.Waluta.Guid == Waluta.PLN)
                                        zaplata.KwotaRaportu = new Currency((zaplata.Kwota * operacja.CURRENCY_RATE).Value, "PLN");

                                    // Warns when the payment currency differs from the register
                                    // currency and no report amount has been filled in, so the
                                    // user can enter the rate by hand.
                                    if (zaplata.Kwota.Symbol != ewidencjaSP.Waluta.Symbol && zaplata.KwotaRaportu == 0m)
                                        Trace.WriteLine($"Waluta operacji różna od waluty ewidencji. Uzupłełnij kurs. Operacja {operacja.BANK_OPERATION_ACCOUNT_NUMBER} na kwotę {operacja.VALUE}", Common.TraceName);

                                    if (ustalony_wg_kodu)
                                    {
                                        Trace.WriteLine($"Dla operacji z dnia {zaplata.DataDokumentu} na kwotę {zaplata.Kwota}, kontrahent ustalony wg pola Kod {zaplata.Podmiot.Kod}. NIP niezgodny. Sprawdź kontrahenta. Wykonaj eksport kontrahentów!", Common.TraceName);
                                        // Resets the Wprowadzony flag in the shared parameters
                                        // whenever a contractor was matched by code, alongside the
                                        // warning to check the contractor.
                                        dokpar.Wprowadzony = false;
                                    }

                                    //opisy analityczne
                                    if (operacja.PROGRAM_PARAMETERS != null && operacja.PROGRAM_PARAMETERS.ENOVA_XML_BANK_OPERATION_PROGRAM_PARAMETERS != null && operacja.PROGRAM_PARAMETERS.ENOVA_XML_BANK_OPERATION_PROGRAM_PARAMETERS.ANALYTICAL_DESCS != null && operacja.PROGRAM_PARAMETERS.ENOVA_XML_BANK_OPERATION_PROGRAM_PARAMETERS.ANALYTICAL_DESCS.Count > 0)
                                    {
                                        // Each analytical description goes to
                                        // Dodaj_opis_analityczny together with the operation's
                                        // rate and currency, so it can work out its own amounts.
                                        KsiegaModule km = KsiegaModule.GetInstance(session1);
                                        foreach (var opisanalit in operacja.PROGRAM_PARAMETERS.ENOVA_XML_BANK_OPERATION_PROGRAM_PARAMETERS.ANALYTICAL_DESCS)
                                        {
                                            Dodaj_opis_analityczny(zaplata, km, opisanalit, (decimal)operacja.CURRENCY_RATE, operacja.CURRENCY_ISO4217);
                                        }

                                    }
                                    //Matryce
                                    if (operacja.PROGRAM_PARAMETERS != null && operacja.PROGRAM_PARAMETERS.ENOVA_XML_BANK_OPERATION_PROGRAM_PARAMETERS != null && operacja.PROGRAM_PARAMETERS.ENOVA_XML_BANK_OPERATION_PROGRAM_PARAMETERS.PAYMENT_MATRIX != null)
                                    {
                                        // Matrix handling needs a symbol. Without one the step is
                                        // only traced and the payment is still saved.
                                        if (string.IsNullOrEmpty(operacja.PROGRAM_PARAMETERS.ENOVA_XML_BANK_OPERATION_PROGRAM_PARAMETERS.PAYMENT_MATRIX.MATRIX_SYMBOL))
                                            Trace.WriteLine($"Nie zastosowano matrycy na dokum.:{operacja.BANK_OPERATION_NUMBER} na kwotę {operacja.VALUE}. Brak symbolu matrycy", Common.TraceName);
                                        else
                                        {
                                            string symbol = operacja.PROGRAM_PARAMETERS.ENOVA_XML_BANK_OPERATION_PROGRAM_PARAMETERS.PAYMENT_MATRIX.MATRIX_SYMBOL;
                                            if (!string.IsNullOrEmpty(symbol))
                                            {
                                                // The matrix is looked up by symbol and cast to a
                                                // payment matrix.
                                                MatrycaZaplaty matrycaZaplaty = (MatrycaZaplaty)KsiegaModule.GetInstance(session1).Matryce.WgSymbol[symbol];

                                                if (matrycaZaplaty != null)
                                                {
                                                    try
                                                    {
                                                        Params parametry = null;
                                                        bool pomin = false;
                                                        // A non-empty MATRIX_VALUE is treated as an employee
                                                        // code. If the employee is found the matrix runs
                                                        // with that employee as its parameter. If not, the
                                                        // matrix is skipped. With no value the matrix runs
                                                        // with null parameters.
                                                        if (operacja.PROGRAM_PARAMETERS.ENOVA_XML_BANK_OPERATION_PROGRAM_PARAMETERS.PAYMENT_MATRIX.MATRIX_VALUE != null && !string.IsNullOrEmpty(operacja.PROGRAM_PARAMETERS.ENOVA_XML_BANK_OPERATION_PROGRAM_PARAMETERS.PAYMENT_MATRIX.MATRIX_VALUE))
                                                        {
                                                            var pracownik = KadryModule.GetInstance(session1).Pracownicy.WgKodu[operacja.PROGRAM_PARAMETERS.ENOVA_XML_BANK_OPERATION_PROGRAM_PARAMETERS.PAYMENT_MATRIX.MATRIX_VALUE];
                                                            if (pracownik == null)
                                                            {
                                                                Trace.WriteLine($"Dokument:{operacja.BANK_OPERATION_NUMBER} na kwotę {operacja.VALUE}. Nie zastosowano matrycy. Brak pracownika o kodzie:{operacja.PROGRAM_PARAMETERS.ENOVA_XML_BANK_OPERATION_PROGRAM_PARAMETERS.PAYMENT_MATRIX.MATRIX_VALUE}", Common.TraceName);
                                                                pomin = true;
                                                            }
                                                            else
                                                                parametry = new Params(pracownik);
                                                        }
                                                        // A failing matrix is only traced. The payment is
                                                        // still committed without what the matrix would have
                                                        // added.
                                                        if (!pomin)
                                                            matrycaZaplaty.Execute(zaplata.Dokument, zaplata, parametry);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Trace.WriteLine($"Błąd wywołania matrycy {matrycaZaplaty} dla dokumentu {operacja.BANK_OPERATION_NUMBER} na kwote {operacja.VALUE}. Błąd:{ex.Message}", Common.TraceName);
                                                    }
                                                }
                                                else
                                                    Trace.WriteLine($"Brak matrycy o nazwie:{matrycaZaplaty}. Nie zastosowano matrycy na dokum.:{operacja.BANK_OPERATION_NUMBER} na kwotę {operacja.VALUE}", Common.TraceName);
                                            }
                                        }
                                    }
                                    //Rozliczenie płatności
                                    if (zaplata.Rozliczana && dokpar.RozliczOperacjeBankowe)
                                    {

                                        // For the payment's contractor, a payment is settled only
                                        // if it is unsettled, its document number appears in the
                                        // payment description, and its amount equals the payment
                                        // amount. For example, an open payment "FV/7" of 250.00
                                        // PLN matches the description "zapłata FV/7" only at
                                        // exactly 250.00 PLN. The loop does not stop at the first
                                        // match, so every payment that qualifies gets its own
                                        // settlement row.
                                        foreach (Platnosc plat in KM.Platnosci.WgPodmiot[zaplata.Podmiot])
                                        {
                                            if (plat.StanRozliczenia == StanRozliczenia.Brak)
                                            {
                                                if (zaplata.Opis.Contains(plat.NumerDokumentu))
                                                {
                                                    if (zaplata.Kwota.Equals(plat.Kwota))
                                                    {
                                                        zaplata.Podmiot = plat.Podmiot;
                                                        KM.RozliczeniaSP.AddRow(new RozliczenieSP(plat, zaplata));
                                                    }
                                                }
                                            }
                                        }

                                    }
                                    // Counting and report tracking happen before the commit.
                                    il_zaimp_tran += 1;
                                    if (!uzyte_wyc.Contains(raport.Numer))
                                        uzyte_wyc.Add(raport.Numer);
                                    tx.CommitUI();
                                }
                                catch (Exception ex)
                                {
                                    Trace.WriteLine($"Nieznany błąd importu operacji {operacja.BANK_OPERATION_NUMBER} na kwotę {operacja.VALUE}. Błąd: {ex.Message}", Common.TraceName);
                                    // Walks the whole InnerException chain so that nested enova
                                    // messages also reach the trace.
                                    while (ex.InnerException != null)
                                    {
                                        ex = ex.InnerException;
                                        Trace.WriteLine(ex.Message, Common.TraceName);
                                    }
                                }

                            }
                        }
                        // Saves the statement's session after all its operations have been
                        // committed one by one.
                        session1.Save();
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message, Common.TraceName);
                }

            }
            // Counts distinct reports across all statements, not one per operation.
            il_uzytych_rap = uzyte_wyc.Count;
            return "Sukces";
        }


        /// <summary>
        /// Returns an open report of the register whose period covers the given date. If there is
        /// none, it creates one and raises il_nowych_rap. Any failure while creating the report
        /// comes back as "Nie udało się założyć raportu" with the cause inside.
        /// </summary>
        private RaportESP Ustal_raport(KasaModule KM, EwidencjaSP ewidencjaSP, Date data_elementuSM, FromTo okres_wyciaguSM, Session session1, ref int il_nowych_rap)
        {
            //szukamy otwartego raportu w bazie
            View widok_raport_esp = KM.RaportyESP.CreateView();
            // The view holds only reports of this register that are not closed.
            widok_raport_esp.Condition &= new FieldCondition.Equal("Kasa", ewidencjaSP);
            widok_raport_esp.Condition &= !new FieldCondition.FieldBool("Zamknięty");

            //sprawdzenie czy otwarty raport esp (Zamknięty = false) obejmuje datę elementu
            RaportESP raport = null;
            // The date becomes a one-day range, so Okres.Contains checks that the whole day lies
            // inside the report period.
            FromTo data_elementu = new FromTo(data_elementuSM, data_elementuSM);
            // The first open report that covers the date is returned and nothing is created.
            foreach (RaportESP r in widok_raport_esp)
            {
                var okrdat_rap_esp = r.Okres;
                if (okrdat_rap_esp.Contains(data_elementu))
                {
                    return r;
                }
            }
            //brak raportu - tworzenie wstępne wartości dla nowego raportu
            using (ITransaction tx = session1.Logout(true))
            {
                try
                {
                    // The new report is added to the table first; its period is set afterwards,
                    // which is where a clash with an existing report shows up as a
                    // DuplicatedRowException.
                    raport = new RaportESP(session1, ewidencjaSP);
                    KM.RaportyESP.AddRow(raport);


                    //jeżeli okres wyciągu jest zamknięty - tworzenie raportu na cały okres wyciągu
                    if (okres_wyciaguSM.IsClosedPeriod())
                    {
                        try
                        {
                            //utworzenie raportu esp o okresie wyciagu
                            raport.Okres = okres_wyciaguSM;
                        }
                        catch (DuplicatedRowException ex)
                        {
                            try
                            {
                                raport.Okres = new FromTo(data_elementuSM, data_elementuSM);
                            }
                            catch (DuplicatedRowException e2)
                            {
                                RaportESP rep = (RaportESP)e2.Row1;
                                if (rep.Zamknięty)
                                {
                                    throw new Exception("Nie można urtworzyć raportu w dniu " + raport.Okres.ToString() + " Isnieje już raport w tym dniu " + rep.Numer?.ToString() + ". Raport jest zamknięty.", e2);
                                }
                            }
                        }
                    }
                    
                    else
                        raport.OkresDzien = data_elementuSM;//jeżeli okres wyciagu nie jest zamknięty to utworzenie raportu esp w dniu elementu
                    il_nowych_rap += 1;
                    // The new report is committed here in its own transaction, before the caller
                    // adds a payment to it in a separate transaction.
                    tx.CommitUI();
                }
                catch (Exception ex)
                {
                    throw new Exception("Nie udało się założyć raportu", ex);
                }

            }
            return raport;
        }


        /// <summary>
        /// Runs one exchange with SaldeoSMART through files in path. It writes a request named from
        /// Company_program_id, waits for the matching "-response.xml", deserializes it as documents
        /// or invoices depending on typImp, synchronises contractors, and imports. The ref counters
        /// return the numbers; the string returned is the message for the user.
        /// </summary>
        internal string ImportDokumentow(Session session, ref int il_dok_saldeo, ref int il_fv_saldeo, ref int il_imp_dok_sprz, ref int il_imp_dok_zak, DokParam dpar, string wer,
            ref int il_dok_han, Forms.Extender.TypImportu typImp, ref int il_sprz_fv, ref int il_imp_dok_FI)
        {
            // The rest of this class reads these parameters through dokpar, so they must be stored
            // before any processing.
            dokpar = dpar;
            // Makes sure a string feature "dravevan_saldeo_id" is registered on DokEwidencja
            // before documents are imported.
            AddFeatures(new[] { "dravevan_saldeo_id" }, typeof(string), "DokEwidencja", session, false, false);
            RESPONSE dokumenty = null;
            quaveVik.RESPONSE fv = null;

            string rezultat = "";

            // Any typImp other than documents or invoices leaves exported false, so the method
            // returns "Operacja przerwana" without sending anything.
            bool exported = false;
            try
            {
                if (typImp == Forms.Extender.TypImportu.dokumenty)
                    exported = Wyslij(path + "\\dokumenty" + Company_program_id + ".xml", Common.RodzajPliku.dokumenty, Company_program_id, wer, null);
                else if (typImp == Forms.Extender.TypImportu.faktury)
                    exported = Wyslij(path + "\\dokumenty" + Company_program_id + ".xml", Common.RodzajPliku.faktury, Company_program_id, wer, null);
            }
            catch (Exception ex)
            {

                throw ex;
            }


            if (!exported)
                return "Operacja przerwana";

            // The response appears asynchronously. The method waits Sek, then three times Sek
            // more, before concluding that no response arrived.
            Czekaj(Sek);

            if (!File.Exists(path + "\\dokumenty" + Company_program_id + "-response.xml"))
            {
                Czekaj(Sek * 3);
                if (!File.Exists(path + "\\dokumenty" + Company_program_id + "-response.xml"))
                {
                    // If there is still no response but a .log file exists, the log is read with
                    // Read_only_log and execution goes on to the deserialize step. Without a log
                    // the user is told to check that Saldeo Pulpit is running and to lengthen the
                    // wait.
                    if (File.Exists(path + "\\dokumenty" + Company_program_id + ".log"))
                    {
                        string blad = "";
                        Read_only_log(path, "\\dokumenty" + Company_program_id, ref blad);
                    }
                    else
                    {
                        throw new Exception("Nie otrzymano pliku z dokumentami z Saldeo. Proszę sprzwdzić czy Saldeo Pulpit jest włączone i użytkownik zalogowany. Prosze wydłużyć czas oczekiwania .");
                    }
                }
            }

            if (typImp == Forms.Extender.TypImportu.dokumenty)
            {
                XmlSerializer ser = new XmlSerializer(typeof(RESPONSE));
                // If the response does not deserialize, Odczyt_blednego_xml reads the raw error
                // fields. It always ends by throwing, so this path surfaces as an exception
                // wrapped with the SaldeoSMART service message.
                try
                {
                    using (XmlReader reader = XmlReader.Create(path + "\\dokumenty" + Company_program_id + "-response.xml"))
                        dokumenty = (RESPONSE)ser.Deserialize(reader);

                }
                catch
                {
                    try
                    {
                        Odczyt_blednego_xml(wer);
                    }
                    catch (Exception ex)
                    {

                        throw new Exception("Błąd usługi SaldeoSMART. Skontaktuj się z dostawcą usługi SaldeoSMART.\n " + ex.Message);
                    }

                }

                // An ERROR status is returned as a result string rather than thrown, and it is
                // also stored in the wynik field.
                if (dokumenty.STATUS != null && dokumenty.STATUS.Equals("ERROR"))
                {
                    wynik = dokumenty.ERROR_MESSAGE ?? "Wystąpił błąd podczas wymiany danych z Saldeo Smart";
                    return rezultat = wynik;
                }
                // A response without documents ends the import with an informational message and
                // nothing is processed.
                il_dok_saldeo = dokumenty.DOCUMENTS.Count();
                if (il_dok_saldeo < 1)
                    return "Brak dokumentów do zaimportowania.";
                rezultat += "Ilość dokumentów wysłanych z SaldeoSMART:" + il_dok_saldeo.ToString() + "\n";
            }
            else if (typImp == Forms.Extender.TypImportu.faktury)
            {
                XmlSerializer ser = new XmlSerializer(typeof(quaveVik.RESPONSE));
                try
                {
                    using (XmlReader reader = XmlReader.Create(path + "\\dokumenty" + Company_program_id + "-response.xml"))
                        fv = (quaveVik.RESPONSE)ser.Deserialize(reader);

                }
                catch
                {
                    try
                    {
                        Odczyt_blednego_xml(wer);
                    }
                    catch (Exception ex)
                    {

                        throw new Exception("Błąd usługi SaldeoSMART. Skontaktuj się z dostawcą usługi SaldeoSMART.\n " + ex.Message);
                    }

                }
                // Same error handling for the invoice response: an ERROR status returns the
                // service message, or a default one, and also stores it in wynik and rezultat.
                if (fv.STATUS != null && fv.STATUS.Equals("ERROR"))
                    return wynik = rezultat = fv.ERROR_MESSAGE ?? "Wystąpił błąd podczas wymiany danych z Saldeo Smart";
                il_fv_saldeo = fv.INVOICES.Count();
                if (il_fv_saldeo < 1)
                    return "Brak faktur (wystawionych w SaldeoSMART) do zaimportowania.";
                rezultat += "Ilość faktur wysłanych z SaldeoSMART:" + il_fv_saldeo.ToString() + "\n";
            }

            try
            {
                // Contractors from the response are synchronised before any document is imported,
                // so that document import can find them. The response contractor types are cast to
                // CONTRACTOR_BASE for that call.
                if (dokumenty != null)
                {
                    Synchronizacja_kontrahentow(dokumenty.CONTRACTORS.ConvertAll(x => (CONTRACTOR_BASE)x), false, session);

                    rezultat += Przetwarzanie_dokumentow(dokumenty, session, ref il_imp_dok_sprz, ref il_imp_dok_zak, ref il_dok_han, ref il_imp_dok_FI) + "\n";
                }

                if (fv != null)
                {
                    Synchronizacja_kontrahentow(fv.CONTRACTORS.ConvertAll(x => (CONTRACTOR_BASE)x), false, session);

                    rezultat += Przetwarzanie_faktur(fv, session, ref il_sprz_fv) + "\n";
                }
                return rezultat;
            }
            catch
            {
                throw;
            }


        }

        /// <summary>
        /// Reads the response file twice as plain XML. The first pass looks only for an ERROR_CODE
        /// of "4000" and throws the unsupported API version message naming wersja_API. The second
        /// pass joins every ERROR_CODE and ERROR_MESSAGE text into one string and throws it. The
        /// method therefore always ends by throwing, even when no error element was found.
        /// </summary>
        private void Odczyt_blednego_xml(string wersja_API)
        {
            using (XmlReader reader = XmlReader.Create(path + "\\dokumenty" + Company_program_id + "-response.xml"))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "ERROR_CODE")
                    {
                        // Moves from the element to its text node. An empty element has no value
                        // there, so it adds nothing.
                        reader.Read();
                        if (reader.HasValue && reader.Value.Equals("4000"))
                        {
                            throw new Exception($"Nieobsługiwana wersja SaldeoSMART. Integrator wymaga SaldeoSMART w wersji API co najmniej {wersja_API}. Skontaktuj się z dostawcą SaldeoSMART w celu aktualizacji lub użyj starszej wersji integratora.");
                        }
                    }
                }
            }

            using (XmlReader reader = XmlReader.Create(path + "\\dokumenty" + Company_program_id + "-response.xml"))
            {
                string blad = string.Empty;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "ERROR_CODE")
                    {
                        // Both labels are added as soon as the element is seen, even if the
                        // element has no text.
                        blad += "ERROR_CODE ";
                        reader.Read();
                        if (reader.HasValue)
                            blad += reader.Value;
                    }
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "ERROR_MESSAGE")
                    {
                        blad += "ERROR_MESSAGE ";
                        reader.Read();
                        if (reader.HasValue)
                            blad += reader.Value;
                    }
                }
                throw new Exception(blad);
            }
        }

        /// <summary>
        /// Adds the result of each Dodaj_sprzedaz call to il_sprz_fv. Because the counter is passed
        /// by ref, the total also includes whatever the caller passed in.
        /// </summary>
        private string Przetwarzanie_faktur(quaveVik.RESPONSE dokumenty, Session session, ref int il_sprz_fv)
        {
            foreach (var inv in dokumenty.INVOICES)
                il_sprz_fv += Dodaj_sprzedaz(inv, session, dokumenty.CONTRACTORS);


            return "Ilość zaimportowanych faktur: " + il_sprz_fv.ToString();
        }

        /// <summary>
        /// Passes the document to AddDocuments.AddFI together with ct and the shared dokpar, which
        /// AddFI may replace through ref. A true result counts as one imported document.
        /// </summary>
        private bool Dodaj_FI(DOCUMENT dok, ref RESPONSE dokumenty)
        {
            return AddDocuments.AddFI(dok, ref dokumenty, ct, ref dokpar);
        }

        /// <summary>
        /// Sends each document to the matching import method by DOCUMENT_TYPE.TYPE. Documents
        /// without a type, or with any other type, are skipped. All counters add to the values
        /// passed in by ref.
        /// </summary>
        private string Przetwarzanie_dokumentow(RESPONSE dokumenty, Session session, ref int il_sprz, ref int il_zak, ref int il_han, ref int il_imp_dok_FI)
        {

            string rezultat = "";
            // In the goods-and-materials-for-trade mode only INVOICE_MATERIAL documents are
            // imported, line by line through Dodaj_zakup_pozycje. The method returns early, so
            // sales and cost documents are not imported in this mode.
            if (dokpar.TowaryMaterialyDoHandlu)
            {
                foreach (DOCUMENT dok in dokumenty.DOCUMENTS.Where(p => p.DOCUMENT_TYPE != null && p.DOCUMENT_TYPE.TYPE == "INVOICE_MATERIAL"))
                    il_han += Dodaj_zakup_pozycje(dok, session, ref dokumenty);
                rezultat = "Ilość zaimportowanych dokumentów zakupu towarów i materiałów: " + il_han.ToString();
                return rezultat;
            }


            foreach (DOCUMENT dok in dokumenty.DOCUMENTS)
            {
                if (dok.DOCUMENT_TYPE != null)
                {
                    if (dok.DOCUMENT_TYPE.TYPE == "INVOICE_SALES")
                    {
                        il_sprz += Dodaj_sprzedaz(dok, session, dokumenty.CONTRACTORS);
                    }
                    else if (dok.DOCUMENT_TYPE.TYPE == "INVOICE_MATERIAL")
                    {
                        il_zak += Dodaj_zakup(dok, session, dokumenty.CONTRACTORS);
                    }
                    else if (dok.DOCUMENT_TYPE.TYPE == "INVOICE_COST")
                    {
                        // Among cost invoices, only those whose type name is exactly "Faktura
                        // importowa - enova" go through Dodaj_FI. The rest are imported as
                        // ordinary purchases.
                        if (dok.DOCUMENT_TYPE.NAME.Equals("Faktura importowa - enova"))
                        {
                            if (Dodaj_FI(dok, ref dokumenty))
                                il_imp_dok_FI += 1;
                        }
                        else
                        {
                            il_zak += Dodaj_zakup(dok, session, dokumenty.CONTRACTORS);
                        }
                    }

                }
            }

            rezultat = "Ilość zaimportowanych dokumentów zakupu: " + il_zak.ToString();

            rezultat += "\nIlość zaimportowanych dokumentów sprzedaży: " + il_sprz.ToString();
            // The import invoice line is added to the summary only when at least one was imported.
            if (il_imp_dok_FI > 0)
                rezultat += "\nIlość zaimportowanych Faktur importowych:" + il_imp_dok_FI.ToString();
            return rezultat;
        }
    }
}
