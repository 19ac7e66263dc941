/*
 * Exchanges XML files with a local client on 127.0.0.1. An object is serialized into a folder
 * under the user's Documents, a UDP text command naming that file is sent, and the client's reply
 * is read back from a .log file and a -response.xml file written beside it. The constructor fixes
 * the company id and empties the folder. Wyslij finds and caches the port, confirms login, then
 * sends. Callers follow Create_xml, Wyslij, Czekaj(Sek), Read_log, as Deklaracja, Informacje and
 * SynchronizacjaDokInfo do, and errors reach them as exceptions, some also kept in Wynik.
 */
using EnovaSaldeo.Classes;
using TeldaRia.Classes.Declaration;
using Soneta.Business;
using Soneta.Core;
using Soneta.CRM;
using Soneta.Deklaracje;
using Soneta.Deklaracje.PIT;
using Soneta.Forms;
using Soneta.Handel;
using Soneta.Towary;
using Soneta.Types;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ConstrainedExecution;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace TeldaRia.Classes
{
    // Klasa obsługująca wysyłanie i odczytywanie xml-i z Enova/Saldeo

    /// <summary>
    /// Zawiera właściwości i metody do obsługi Saldea. m.in.: właściwości i komunikacja
    /// </summary>
    public partial class Obsluga
    {
        /// <summary>
        /// Host przyjmuje wartość 127.0.0.1. Stała
        /// </summary>
        private readonly string host = "127.0.0.1";
        /// <summary>
        /// Komunikat, gdy Saldeo Pulpit nie przysłał odpowiedzi
        /// </summary>
        private const string BrakOdpowiedzi = "Brak odpowiedzi z serwera. Proszę sprawdzić \n1. Czy saldeo pulpit działa \n2. Czy jest połączenie z internetem \n3. Zwiększyć czas oczekiwania na odpowiedź";
        /// <summary>
        /// Katalog w którym są przechowywane pliki xml związane z obsługą Saldeo
        /// </summary>
        private readonly string path;
        /// <summary>
        /// Cached UDP command port of the client. 0 means not yet found, and both Wyslij and
        /// UstalPort treat 0 as the signal to run the echo lookup.
        /// </summary>
        private int port;
        /// <summary>
        /// User-facing text of the last failure recognized in a response (error codes 6201 and
        /// 6001, and also 4000 for contractors). It is set just before the matching exception is
        /// thrown.
        /// </summary>
        private string wynik;
        /// <summary>
        /// Replaced with a new builder on every Read_log call. The response readers fill it only
        /// when they collect MESSAGE or ERROR_MESSAGE texts for an exception.
        /// </summary>
        private StringBuilder sb;
        private Session session;
        private CRMModule crmMod;
        private TowaryModule tm;
        private RESPONSE firmy;
        private readonly Context ct;

        private DokParam dokpar;
        /// Zmienna wynik służy do zwrócenia informacji zwrotnej z wyniku działania Saldeo. Zgłaszanie wyjątku nie powoduje przerwania eksportu do kolejnych firm
        internal string Wynik
        {
            get { return wynik; }
            set { wynik = value; }
        }

        /// <summary>
        /// Właściwość zwraca lokalizację katalogu, w którym zapisywane są pliki xml oraz komunikaty.
        /// </summary>
        internal string Path
        {
            get { return path; }
        }

        /// <summary>
        /// Właściwość przechowuje ilość sekund oczekiwania na otrzymanie pliku xml z kompletem danych.
        /// </summary>
        private int Sek { get; set; }

        private RESPONSE Firmy { get; }

        /// <summary>
        /// Identyfikator firmy w Saldeo, będący sumą skrótu login bazy i NIP-u firmy z Enova.
        /// </summary>
        internal string Company_program_id { get; set; }

        /// <summary>
        /// Właściwość przechowuje ilość zaimportowanych nowych kontrahentów
        /// </summary>
        internal int il_nowych_kontrahentow { get; set; }

        /// <summary>
        /// Konstruktor inicjalizuje zmienne sesji, do której nawiązane jest połączenie, czas oczekiwania. A także ustala i dodaje
        /// do bazy programu Enova identyfikator firmy w Saldeo, tworzy katalog w którym zostaną przechowywane xml (jeśli go wcześniej nie było)
        /// usuwa pliki z xml-ami
        /// </summary>
        /// <param name="sekund">Ilość sekund</param>
        /// <param name="session">sesja, do której nawiązane jest połączenie</param>
        public Obsluga(int sekund, Session session, Context ctx)
        {
            // The core module supplies the company's NIP, which Ustal_company_program_id combines
            // with the database GUID.
            CoreModule core = CoreModule.GetInstance(session);
            this.session = session;
            // Sek drives every wait in this class: the echo receive timeout, the extra wait in
            // is_loged, the pause after each send and the response-file polling limit of Sek*3
            // seconds.
            Sek = sekund;
            this.ct = ctx;
            Company_program_id = Ustal_company_program_id(session, core);
            // The comparison text must stay identical to the sentence returned by
            // Ustal_company_program_id for an empty NIP.
            if (Company_program_id == "Firma ma nie uzupełniony numer NIP.")
            {
                throw new Exception(Company_program_id);
            }

            // utworzenie katalogu saldeo jeżeli nie istnieje
            path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Resolves to <Documents>\saldeo for the current user. Every request, response, log
            // and attachment path in the class is built on this folder.
            path += @"\saldeo";
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch(Exception e)
                {
                    // A creation failure is wrapped so the caller sees which folder could not be
                    // made, with the original error kept as InnerException.
                    throw new Exception("Nie można utworzyć katalogu 'Saldeo' w katalogu 'Dokumenty'",e);
                }
            }
            // UWAGA na to że saldeo może korzystać z tego katalogu
            if (Directory.Exists(path))
            {
                // Every file left in the folder is deleted on each construction, including the
                // logowanie handshake files and earlier .log and -response.xml files, so these are
                // not read as answers to new requests.
                DirectoryInfo dirInfo = new DirectoryInfo(path);
                foreach (FileInfo s in dirInfo.GetFiles()) s.Delete();
            }

            Trace.Write("SHOWOUTPUT", Common.TraceName);

        }

        /// <summary>
        /// Przekazując jako argumenty nazwę bazy programu Enova i numer NIP firmy ustal jej identyfikator w Saldeo
        /// </summary>
        private string Ustal_company_program_id(Session session, CoreModule core)
        {
            // NIP
            if (string.IsNullOrEmpty(core.Config.Firma.Pieczątka.NIP))
            {
                // Sentinel returned in place of an id, which the constructor turns into an
                // exception. With NIP 1234567890 the id would instead be the database GUID
                // followed by _N_1234567890.
                return "Firma ma nie uzupełniony numer NIP.";
            }
            // pobranie bazy
            return session.DatabaseGuid.ToString() + "_N_" + core.Config.Firma.Pieczątka.NIP;
        }
        
        /// <summary>
        /// Argumentem jest ilość sekund do odczekania
        /// </summary>
        internal void Czekaj(int sek)
        {
            
            // Blocks the calling thread for whole seconds. It is used between sending a command
            // and reading the client's files, since replies to commands arrive as files rather
            // than over the socket.
            Thread.Sleep(sek*1000);
            
        }
        /// <summary>
        /// Tworzenie pliku xml ze struktury zawartieszczonej w przekazanym obiekcie
        /// </summary>
        /// <param name="plik">Pełna ścieza do pliku lączona z jego nazwą</param>
        /// <param name="xml">klasa zawierajaca strukture oraz dane do wygenerowania pliku xml</param>
        internal void Create_xml(string plik, Object xml)
        {
            //tworzenie pliku xml
            try
            {
                
                // FileMode.Create overwrites an existing file of the same name, so sending again
                // with a fixed name, as the document_sync request does, replaces the earlier
                // content.
                using (FileStream sw = new FileStream(plik, FileMode.Create))
                {
                    
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    // The serializer works from the runtime type of xml, so any serializable ROOT
                    // class can be passed. The second argument is the default namespace for its
                    // elements.
                    XmlSerializer serializer = new XmlSerializer(xml.GetType(), @"http://www.vendor.example/");
                    
                    serializer.Serialize(sw, xml,ns);
                }
            }
            catch (Exception e)
            {
                // Any I/O or serialization error is rewrapped with a generic message, and the
                // cause stays in InnerException.
                throw new Exception("Wystąpił nieznany błąd podczas generowania zapytania.", e);
            }
        }

        /// <summary>
        /// Wysłanie pliku xml do saldeo pulpit
        /// Argumentem jest plik z pełną ścieżką
        /// </summary>
        /// <param name="plik">Ścieżka wraz z nazwa pliku</param>
        /// <param name="rodzaj_pliku"> Rodzaj wysyłanego pliku</param>
        private void Wyslij_z_zalacznikami(string plik, string rodzaj_pliku, string firma_id, string wersja_xml)
        {
        }

        /// <summary>
        /// Wysłanie pliku xml do saldeo pulpit
        /// </summary>
        /// <param name="plik">Ścieżka wraz z nazwa pliku</param>
        /// <param name="rodzaj_pliku"> Rodzaj wysyłanego pliku opisany w enum Rodzaj_pliku</param>
        /// <param name="firma_id">Identyfikator firmy w saldeo będący sumą skrótu bazy i NIP-u</param>
        /// <param name="wersja_xml">Wersja xml-a do saldeo</param>
        internal bool Wyslij(string plik, Common.RodzajPliku rodzaj_pliku, string firma_id, string wersja_xml = "", List<ATTACHMENT> zalaczniki = null)
        {
            // The command is a single ampersand-separated text line naming the file path and,
            // depending on the request kind, the company id and policy/version. The client reads
            // the file itself, so only the path travels over UDP.
            string linia = "";
            switch (rodzaj_pliku)
            {
                case Common.RodzajPliku.document_sync:
                    linia = string.Format("SEND_MERGE_DOCUMENT_SYNC_FILE={0}&COMPANY_PROGRAM_ID={1}", plik, firma_id);
                    break;
                case Common.RodzajPliku.firma:
                    // Company registration carries no COMPANY_PROGRAM_ID in the line, only the
                    // file path, policy and version.
                    linia = string.Format("SEND_COMPANY_FILE={0}&POLICy=SALDEO&version={1}", plik, wersja_xml);
                    break;
                case Common.RodzajPliku.firmy:
                    linia = "READ_COMPANIES_FILE=" + plik;
                    
                    break;
                case Common.RodzajPliku.firma_marge:
                    linia = "SEND_MERGE_COMPANIES_FILE=" + plik;
                    break;
                case Common.RodzajPliku.kontrahenci:
                    linia = string.Format("SEND_CONTRACTOR_FILE={0}&COMPANY_PROGRAM_ID={1}", plik, firma_id);
                    break;
                case Common.RodzajPliku.wyciagi:
                    linia = string.Format("READ_BANK_STATEMENTS_FILE={0}&COMPANY_PROGRAM_ID={1}&POLICy=SALDEO&version={2}", plik, firma_id,  wersja_xml);
                    break;
                case Common.RodzajPliku.dokumenty:
                    linia = string.Format("READ_DOCUMENTS_FILE={0}&COMPANY_PROGRAM_ID={1}&POLICy=SALDEO&version={2}", plik, firma_id, wersja_xml);
                    break;
                case Common.RodzajPliku.faktury:
                    linia = string.Format("READ_INVOICES_FILE={0}&COMPANY_PROGRAM_ID={1}&policy=SALDEO&version={2}", plik, firma_id, wersja_xml);
                    break;
                case Common.RodzajPliku.categories:
                    linia = string.Format("SEND_CATEGORY_FILE={0}&COMPANY_PROGRAM_ID={1}", plik, firma_id );
                    break;
                case Common.RodzajPliku.search_number:
                    linia = string.Format(" SEARCH_NUMBER={0}&COMPANY_PROGRAM_ID={1}", plik, firma_id );
                    break;
                case Common.RodzajPliku.registers:
                    linia = string.Format("SEND_MERGE_REGISTER_FILE={0}&COMPANY_PROGRAM_ID={1}", plik, firma_id);
                    break;
                case Common.RodzajPliku.payment_metod:
                    linia = string.Format("SEND_MERGE_PAYMENT_METHOD_FILE={0}&COMPANY_PROGRAM_ID={1}", plik, firma_id);
                    break;
                case Common.RodzajPliku.deklaracja:
                    linia = string.Format("SEND_MERGE_DECLARATION_FILE={0}&COMPANY_PROGRAM_ID={1}", plik, firma_id, wersja_xml);
                    if(zalaczniki!=null && zalaczniki.Count > 0)
                        foreach (ATTACHMENT att in zalaczniki)
                        {
                            // Each attachment adds ATTMNT_<ATTMNT>=<folder>\<ATTMNT_NAME>, so
                            // attachment files must already sit in the working folder. For
                            // example, ATTMNT 1 named a.pdf appends
                            // &ATTMNT_1=<Documents>\saldeo\a.pdf.
                            linia = string.Format("{0}&ATTMNT_{1}={3}\\{2}", linia, att.ATTMNT, att.ATTMNT_NAME, path);
                        }

                    break;
                case Common.RodzajPliku.assurance:
                    linia = string.Format("SEND_RENEW_ASSURANCE_FILE={0}&COMPANY_PROGRAM_ID={1}", plik, firma_id, wersja_xml);
                    break;
                case Common.RodzajPliku.financial_balance:
                    linia = string.Format("SEND_MERGE_FINANCIAL_BALANCE_FILE={0}&COMPANY_PROGRAM_ID={1}&policy=SALDEO&version={2}", plik, firma_id, wersja_xml);
                    if (zalaczniki != null&& zalaczniki.Count>0)
                        foreach (ATTACHMENT att in zalaczniki)
                        {
                            // Same attachment suffix as for declarations, appended after the
                            // version part.
                            linia = string.Format("{0}&ATTMNT_{1}={3}\\{2}", linia, att.ATTMNT, att.ATTMNT_NAME, path);
                        }
                    break;
                case Common.RodzajPliku.cechy:
                    linia = string.Format("SEND_MERGE_DIMENSION_FILE={0}&COMPANY_PROGRAM_ID={1}&policy=SALDEO&version={2}", plik, firma_id, wersja_xml);
                    break;
                case Common.RodzajPliku.towary:
                    linia = string.Format("SEND_MERGE_ARTICLES_FILE={0}&COMPANY_PROGRAM_ID={1}", plik, firma_id);
                    break;
                default:
                    // Any other RodzajPliku value is rejected before any network activity.
                    throw new Exception("Niezdefiniowany rodzaj wysyłanego komunikatu");
            }

            try
            {
                // The port is looked up once and kept in the field, and later calls reuse it.
                if(port==0)
                    port = UstalPort();
                // A port still at 0 means the echo lookup failed and has already shown its own
                // message, so the send is abandoned with false.
                if (port == 0) return false;
                // The login check runs before every send and costs at least one second of waiting.
                if (is_loged(port,wersja_xml))
                {
                    UdpClient udpSender = new UdpClient(host, port);
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(linia);
                    try { udpSender.Send(data, data.Length); }
                    finally { udpSender.Close(); }
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                // Failures are shown to the user and then rethrown, so callers get both the dialog
                // and the exception.
                ExceptionForm.Show(new Exception("Wystąpił błąd przy wysyłaniu zapytania", e));
                throw e;
            }

            // true only means the datagram was sent. The outcome must be read afterwards through
            // Read_log.
            return true;
        }

        /// <summary>
        /// Asks the client whether a user is logged in by sending IS_LOGGED with the path of a
        /// marker file; the client is expected to write &lt;marker&gt;.log containing a line
        /// exactly LOGGED. The log is checked after 1 second and, if absent, once more after Sek
        /// further seconds. Every branch that shows a message returns false. The port is used as
        /// given, so Wyslij resolves it first.
        /// </summary>
        private bool is_loged(int port, string wersja_xml)
        {
            UdpClient udpSender = new UdpClient(host, port);
            string linia ="";

            // The marker file is created empty when missing, so the path sent to the client
            // exists.
            string plik = path + "\\logowanie";
            if (!System.IO.File.Exists(plik))
            {
                using (System.IO.StreamWriter sw = System.IO.File.CreateText(plik))
                {}
            }
            linia = @"IS_LOGGED=" + plik;
            byte[] data = System.Text.Encoding.UTF8.GetBytes(linia);
            try { udpSender.Send(data, data.Length); }
            finally { udpSender.Close(); }
            
            Czekaj(1);
            if (File.Exists(plik + ".log"))
            {
                using (StreamReader reader = File.OpenText(plik + ".log"))
                {
                    string linia2 = "";
                    while ((linia2 = reader.ReadLine()) != null)
                    {
                        // Equals is exact and case-sensitive, so a line with trailing spaces or
                        // lower case does not count.
                        if (linia2.Equals(@"LOGGED"))
                        {
                            return true;
                        }
                    }

                    // A log without a LOGGED line means the client answered but reported no
                    // logged-in user.
                    ExceptionForm.Show(new Exception("Użytkownik nie zalogowany do Saldeo Pulpit"));
                    return false;
                }
            }
            else
            {
                // Second and last chance: with Sek = 5 the total wait before giving up is 6
                // seconds.
                Czekaj(Sek);
                if (File.Exists(plik + ".log"))
                {
                    using (StreamReader reader = File.OpenText(plik + ".log"))
                    {
                        string linia2 = "";
                        while ((linia2 = reader.ReadLine()) != null)
                        {
                            if (linia2.Equals(@"LOGGED"))
                            {
                                return true;
                            }
                        }

                        ExceptionForm.Show(new Exception("Użytkownik nie zalogowany do Saldeo Pulpit"));
                        return false;
                    }
                }
                // No log after both waits is treated as the client not running or not answering.
                ExceptionForm.Show(new Exception("SaldeoPulpit nie odpowiada. Jeśli problem się powtarza skontaktuj się w dostawcą programu SaldeoPulpit"));
                return false;

            }
        }

        // ustalenie aktualnego portu. brak portu = 0
        private int UstalPort()
        {
            // The local variable carries the result of a fresh lookup. When the field is already
            // set, the lookup is skipped and the cached value is returned at the end.
            int port = 0;
            if (this.port== 0)
            {
                UdpClient udpSender = null;
                try
                {
                    // The echo request always goes to the fixed port 28450, whatever port the
                    // client names in its reply.
                    udpSender = new UdpClient(host, 28450);   // wysyłanie na port 
                    // Receive blocks for at most Sek seconds. A timeout raises a SocketException,
                    // which the catch below handles.
                    udpSender.Client.ReceiveTimeout = Sek * 1000;   // Saldeo Pulpit może nie odpowiedzieć
                    
                    string linia = string.Format(@"SEND_ECHO={0}", Environment.UserName);

                    byte[] data = System.Text.Encoding.UTF8.GetBytes(linia);
                    udpSender.Send(data, data.Length);
                    // Receive overwrites this endpoint with the sender's address, so its initial
                    // values only give the variable a starting value.
                    IPEndPoint sender = new IPEndPoint(IPAddress.Any, 28450);
                     
                    byte[] buf = udpSender.Receive(ref sender);  // Oczekuj odpowiedzi z portu

                    //porównanie z portem
                    string ec = Encoding.UTF8.GetString(buf);  // odpowiedź od Saldeo
                     // An empty reply shows a warning but does not stop the method. An empty
                     // string is not OK and does not parse, so port stays 0 and the caller stops.
                     if (string.IsNullOrEmpty(ec))
                         ExceptionForm.Show(new Exception("Brak odpowiedzi z Saldeo. Nie można ustalić właściwego portu. Błąd połączenia z SaldeoSMART. Sprawdź czy SaldeoPulpit jest uruchomione, a użytkownik zalogowany. W przypadku serwera terminali konieczna jest poprawna praca usługi SaldeoAgent"));

                    // A reply of OK (in any case) means the echo port itself is the command port.
                    // Otherwise the reply should be a port number: "28550" yields 28550, and
                    // non-numeric text leaves 0 because TryParse writes 0 on failure.
                    if (ec.ToUpper().Equals("OK"))
                    {
                        port =28450;
                    }
                    else
                    {
                        int.TryParse(ec, out port);   // jeśli 28550 to zwróci int
                    }

                    udpSender.Close();  // zamknij połączenie

                    // The return comes from the local variable. The field is assigned by Wyslij
                    // and Wyslij_zapytanie, not here.
                    return port;
                }
                catch (Exception e)
                {
                    // The exception text is matched against the localized wording of a connection
                    // forcibly closed by the remote host, to show a more specific message.
                    if (e.Message.Contains(@"Istniejące połączenie zostało gwałtownie zamknięte przez zdalnego hosta"))
                        ExceptionForm.Show(new Exception(@"Połączenie zostało zerwane. Sprawdź czy Saldeo Pulpit jest uruchomione, a użytkownik zalogowany.  W przypadku serwera terminali konieczna jest poprawna praca usługi SaldeoAgent"));
                    else
                    {
                        ExceptionForm.Show(new Exception(@"Wystąpił błąd przy wyszukiwaniu portów.
Sprawdź czy SaldeoPulpit jest uruchomione, a użytkownik zalogowany. W przypadku serwera terminali konieczna jest poprawna praca usługi SaldeoAgent",e));

                    }
                }
                finally
                {
                    // Runs on every path, closing the client again after the explicit Close on
                    // success and covering the failure paths.
                    if (udpSender != null) udpSender.Close();
                }
            }
            // Reached after a caught error or when a port was already cached. After a failed
            // lookup the field is still 0, so 0 comes back.
            return this.port;
        }

        /// <summary>
        /// Sends a SEARCH_NUMBER request with p1 as the number and p2 as NIP, and only the kind
        /// "search" is accepted. Unlike Wyslij it performs no IS_LOGGED check and reads no reply.
        /// It stores the result of UstalPort in the field.
        /// </summary>
        internal bool Wyslij_zapytanie(string rodzaj_pytania, string p1, string p2)
        {
            string linia = "";
            if (rodzaj_pytania == "search")
            {
                linia = string.Format("SEARCH_NUMBER={0}&NIP={1}", p1, p2);
            }
            else 
                throw new Exception("Niezdefiniowany rodzaj wysyłanego komunikatu");

                try
                {
                    port = UstalPort();
                    UdpClient udpSender = new UdpClient(host, port);
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(linia);
                    try { udpSender.Send(data, data.Length); }
                    finally { udpSender.Close(); }
                    
                }
                catch (Exception e)
                {
                    throw e;
                }

            return true;

        }

        /// <summary>
        /// Czyta plik odpowiedzi od Saldeo. Argument - ścieżka do pliku odpowiedzi
        /// </summary>
        /// <param name="plik_full_name">Ścieżka wraz z nazwa pliku</param>
        internal string Read_log(string plik_full_name, Common.RodzajPliku r_pliku, object dane=null)
        {
             

            string tekst;
            
            // The log name is the request path with its last four characters replaced by .log, so
            // plik_full_name must end in a four-character extension. For example,
            // ...\saldeo\declaration123.xml gives ...\saldeo\declaration123.log.
            string filename = string.Format("{0}.log", plik_full_name.Substring(0, plik_full_name.Length - 4));
            // Without the log, BrakOdpowiedzi is thrown at the end, which is why callers wait Sek
            // seconds before calling.
            if (System.IO.File.Exists(filename))
            {
                StreamReader b = new StreamReader(filename);
                // Only the first line is examined, and an empty file counts as no connection
                // error.
                if ((b.ReadLine() ?? "").Contains("ERROR=CONNECTION") )
                {
                    b.Close();
                    throw new Exception("Błąd połączenia z serwerem Saldeo. Spróbuj później");
                    
                }
                //plik odpowiedzi jest XMLem
                try
                {
                    b.Close();

                    // Continuing the example, declaration123.log leads to
                    // declaration123-response.xml, which Czytaj_odpowiedz waits for and parses.
                    string odpowiedz2 = string.Format("{0}{1}", filename.Substring(0,filename.Length - 4), "-response.xml");
                    sb = new StringBuilder();
                    
                    // An exception from parsing propagates before the log is deleted, so the log
                    // of a failed exchange stays until the next construction empties the folder. A
                    // failed delete after success is ignored.
                    tekst = Czytaj_odpowiedz(odpowiedz2,sb, r_pliku, dane);
                    // usunięcie logu po odczycie
                    try { System.IO.File.Delete(filename); }catch { };

                    return tekst;
                }
                catch (Exception e)
                {
                    throw e;

                }
            }
            throw new Exception(BrakOdpowiedzi);

        }

        /// <summary>
        /// Builds a message-box description with the given caption, text and type. Type takes the
        /// enum's default value when omitted.
        /// </summary>
        public static Soneta.Business.UI.MessageBoxInformation Msg(string Caption, string Text, Soneta.Business.UI.MessageBoxInformationType Type = default(Soneta.Business.UI.MessageBoxInformationType))
        {
        return new Soneta.Business.UI.MessageBoxInformation(Caption, Text)
            { Type = Type };
        }
        /// <summary>
        /// Czyta wyjściowego xml-a ze Saldeo
        /// </summary>
        /// <param name="odpowiedz">Plik z odpowiedzią</param>
        /// <param name="sb">Do metody przekazywany jest dowolny StringBuilder</param>
        /// <param name="r_pliku">Oznaczenie z jakiego zródła czytany jest plik xml</param>
        /// <returns></returns>
        private string Czytaj_odpowiedz(string odpowiedz, StringBuilder sb, Common.RodzajPliku r_pliku, object dane)
        {
            // Contractor imports go to a reader that also counts per-contractor results. dane must
            // then be the contractor ROOT that was sent, since it is cast without a check.
            switch (r_pliku)
            {
                case Common.RodzajPliku.kontrahenci:
                    
                    return Czytaj_odpowiedz_kontrahenci(odpowiedz, sb, (ROOT) dane);
                default:
                    
                    break;
            }

            // Polls once per second for the response file. With Sek = 2 it sleeps six times and
            // throws BrakOdpowiedzi on the seventh check, about Sek*3 seconds in total.
            int sekundy = 0;
            while (!System.IO.File.Exists(odpowiedz))
            {            
                if (sekundy++ >= Sek * 3)
                    throw new Exception(BrakOdpowiedzi);
                Thread.Sleep(1000);
            }
            XDocument xml_odp = XDocument.Load(odpowiedz);

            // Only the first STATUS element decides the outcome: OK returns at once and any other
            // value throws, so the loop never reaches a second element. A document with no STATUS
            // falls through to the generic error below.
            foreach (XElement xelem in xml_odp.Descendants("STATUS"))
            {
                if (xelem.Value == Common.Status.OK.ToString())
                {    // gdy status OK przerwij - odczyt zakończony sukcesem
                    return "Operacja wykonana poprawnie";
                }
                else
                {
                    // status inny niż OK
                    XElement xmle = XElement.Load(odpowiedz);

                    // Pobranie-sprawdzenie kodu bledu
                    IEnumerable<XElement> error_codes = from lv1 in xmle.Elements("ERROR_CODE") select lv1; // sprawdź ERROR_CODE jesli 6201 to Enova musi za wyslac plik Firma
                    string kod_bledu = "";
                    string komunikat = "";
                    foreach (XElement logElement in error_codes)
                    {
                        kod_bledu = logElement.Value;
                        break;
                    }
                    // 6201 becomes a fixed text in wynik plus an exception with the same text.
                    if (kod_bledu == "6201")    // brak firmy w saldeo - wysłij plik firma.xml
                    {
                        wynik = "Firmy nie ma w Saldeo lub nie została zsynchronizowana";
                        throw new Exception("Firmy nie ma w Saldeo lub nie została zsynchronizowana");
                    }
                    else if (kod_bledu == "6001") // Tag company_program_Id nie odpowiada masterowi użytkownika, wyślij plik firmy z company_profix_id
                    {
                            // pobranie komunikatu błędu
                        IEnumerable<XElement> error_komunikat = from lv1 in xmle.Elements("ERROR_MESSAGE") select lv1; // pobierz wszystki MAIN elementy
                        foreach (XElement logElement in error_komunikat)
                        {
                            komunikat = logElement.Value;
                            break;
                        }
                        // Only this exact English text selects the no-access message. Any other
                        // message under 6001 gets the text about lacking rights to add or modify
                        // companies.
                        if (komunikat.Equals("Office user does not have access to company"))
                        {
                            wynik = "Użytkownik zalogowany do SaldeoPulpit nie ma uprawnień do tej firmy.\nProszę skontaktować się z administratorem systemu Saldeo";
                        }
                        else
                        {
                            wynik = "Użytkownik zalogowany do SaldeoPulpit nie ma prawnień do dodawania/modyfikacji firm. \nProszę skontaktować się z administratorem systemu Saldeo.";
                        }

                        throw new Exception(string.Format(wynik));

                    }

                    // For other codes, every MESSAGE element anywhere in the document is listed.
                    // ERROR_MESSAGE elements are used only when there is no MESSAGE at all, and
                    // with neither the exception carries just the heading line.
                    IEnumerable<XElement> mesages = xml_odp.Descendants("MESSAGE");
                    sb.AppendLine("Wystąpił błąd podczas wymiany danych z Saldeo Smart:");
                    if (mesages.Count() > 0)
                    {
                        foreach (XElement logElement in mesages)
                        {
                            sb.AppendLine(logElement.Value);
                        }
                    }
                    else
                    {
                        mesages = xml_odp.Descendants("ERROR_MESSAGE");
                        if (mesages.Count() > 0)
                        {
                            foreach (XElement logElement in mesages)
                            {
                                sb.AppendLine(logElement.Value);
                            }
                        }
                    }
                    throw new Exception(sb.ToString());
                }
            }
            throw new Exception("Wystąpił nieznany błąd");
        }

        /// <summary>
        /// Uses the same polling and error handling as Czytaj_odpowiedz, plus code 4000. On OK it
        /// goes on to read the per-contractor results instead of returning at once.
        /// </summary>
        private string Czytaj_odpowiedz_kontrahenci(string odpowiedz, StringBuilder sb, ROOT dane)
        {
            int sekundy = 0;
            while (!System.IO.File.Exists(odpowiedz))
            {
                if (sekundy++ >= Sek * 3)
                    throw new Exception(BrakOdpowiedzi);
                Thread.Sleep(1000);
            }
            XDocument xml_odp = XDocument.Load(odpowiedz);

            string mess = "";
            // The first STATUS in document order decides between success and error handling. If
            // there is none, the method falls through to the generic error at the end.
            XElement xelem = xml_odp.Descendants("STATUS").FirstOrDefault();

            if (xelem != null)
            {
                if (xelem.Value == Common.Status.OK.ToString())
                {
                    mess = "Operacja wykonana";
                }
                else
                {
                    // status inny niż OK
                    XElement xmle = XElement.Load(odpowiedz);

                    // Pobranie-sprawdzenie kodu bledu
                    IEnumerable<XElement> error_codes = from lv1 in xmle.Elements("ERROR_CODE") select lv1; // sprawdź ERROR_CODE jesli 6201 to Enova musi za wyslac plik Firma
                    string kod_bledu = "";
                    string komunikat = "";
                    foreach (XElement error_code in error_codes)
                    {
                        kod_bledu = error_code.Value;
                        break;
                    }
                    if (kod_bledu == "6201")    // brak firmy w saldeo - wysłij plik firma.xml
                    {
                        wynik = "Firmy nie ma w Saldeo lub nie została zsynchronizowana";
                        throw new Exception("Firmy nie ma w Saldeo lub nie została zsynchronizowana");
                    }
                    else if (kod_bledu == "6001") // Tag company_program_Id nie odpowiada masterowi użytkownika, wyślij plik firmy z company_profix_id
                    {
                        // pobranie komunikatu błędu
                        IEnumerable<XElement> error_komunikat = from lv1 in xmle.Elements("ERROR_MESSAGE") select lv1; // pobierz wszystki MAIN elementy
                        foreach (XElement logElement in error_komunikat)
                        {
                            komunikat = logElement.Value;
                            break;
                        }
                        if (komunikat.Equals("Office user does not have access to company"))
                        {
                            wynik = "Użytkownik zalogowany do SaldeoPulpit nie ma uprawnień do tej firmy.\nProszę skontaktować się z administratorem systemu Saldeo";
                        }
                        else
                        {
                            wynik = "Użytkownik zalogowany do SaldeoPulpit nie ma prawnień do dodawania/modyfikacji firm. \nProszę skontaktować się z administratorem systemu Saldeo.";
                        }

                        throw new Exception(string.Format(wynik));

                    }else if (kod_bledu == "4000")
                    {

                        // pobranie komunikatu błędu
                        IEnumerable<XElement> error_komunikat = from lv1 in xmle.Elements("ERROR_MESSAGE") select lv1; // pobierz wszystki MAIN elementy
                        foreach (XElement logElement in error_komunikat)
                        {
                            komunikat = logElement.Value;
                            break;
                        }
                        // This exact text under code 4000 is reported as a batch-size problem,
                        // asking the user to send fewer contractors at once.
                        if (komunikat.Equals("Parameter 'username' is required"))
                        {
                            wynik = "Błąd przetwarzania kontrahentów w SaldeoSMART. Zmniejsz ilość kontrahentów w paczce.";
                        }
                        else
                        {
                            wynik = string.Format("Błąd przetwarzania kontrahentów w SaldeoSMART: {0}",komunikat);
                        }

                        throw new Exception(wynik);
                    }

                    IEnumerable<XElement> mesages = xml_odp.Descendants("MESSAGE");
                    sb.AppendLine("Wystąpił błąd podczas wymiany danych z Saldeo Smart:");
                    if (mesages.Count() > 0)
                    {
                        foreach (XElement logElement in mesages)
                        {
                            sb.AppendLine(logElement.Value);
                        }
                    }
                    else
                    {
                        mesages = xml_odp.Descendants("ERROR_MESSAGE");
                        if (mesages.Count() > 0)
                        {
                            foreach (XElement logElement in mesages)
                            {
                                sb.AppendLine(logElement.Value);
                            }
                        }
                    }
                    throw new Exception(sb.ToString());
                }

                // Each CONTRACTOR element is classified by its first STATUS as MERGED, CREATED,
                // CONFLICT or NOT_VALID, and other values are ignored.
                IEnumerable<XElement> contrahents = xml_odp.Descendants("CONTRACTOR");

                int dodani = 0;
                int zastapieni = 0;
                int konflikt = 0;
                int odrzuceni = 0;

                // odczyt poszczególnych kontrahentów
                foreach (XElement cont in contrahents)
                {
                    // First() throws when a CONTRACTOR has no STATUS descendant.
                    xelem = cont.Descendants("STATUS").First();
                    if (xelem.Value == "MERGED")
                    {
                        zastapieni++;
                    }
                    else if (xelem.Value == "CREATED")
                    {
                        dodani++;
                    }
                    else if (xelem.Value == "CONFLICT")
                    {
                        konflikt++;
                        // The CONTRACTOR_PROGRAM_ID from the response is matched against the sent
                        // data to log the contractor's SHORT_NAME. A missing element or an
                        // unmatched id raises NullReferenceException.
                        string guid = cont.Descendants("CONTRACTOR_PROGRAM_ID").FirstOrDefault().Value;
                        string shortname = dane.CONTRACTORS.Where(p=>p.CONTRACTOR_PROGRAM_ID.Equals(guid)).FirstOrDefault().SHORT_NAME;
                        Trace.WriteLine(string.Format("Wystąpił konflikt przy kontrahencie o kodzie {0}", shortname), Common.TraceName);

                        Trace.WriteLine(string.Format("    {0}", cont.Descendants("STATUS_MESSAGE").FirstOrDefault().Value), Common.TraceName);
                    }
                    else if (xelem.Value == "NOT_VALID")
                    {
                        odrzuceni++;
                        string guid = cont.Descendants("CONTRACTOR_PROGRAM_ID").FirstOrDefault().Value;
                        string shortname = dane.CONTRACTORS.Where(p => p.CONTRACTOR_PROGRAM_ID.Equals(guid)).FirstOrDefault().SHORT_NAME;
                        Trace.WriteLine(string.Format("Przy synchronizacji kontrahenta o kodzie {0} wystąpił problem :", shortname), Common.TraceName);
                        // Every MESSAGE under a rejected contractor is traced, indented under its
                        // heading line.
                        foreach (XElement mes in cont.Descendants("MESSAGE"))
                        {
                            Trace.WriteLine(string.Format("    {0}", mes.Value), Common.TraceName);
                        }
                    }
                }
                // Only the CREATED, NOT_VALID and CONFLICT counts appear in the summary. For
                // example, 3 created and 1 rejected give "Operacja wykonana\nDodanych nowych
                // kontahentów: 3. \nPominiętych kontrahentów 1. Szczegóły w logu."
                if (dodani > 0)
                {
                    mess = string.Format("{0}\nDodanych nowych kontahentów: {1}. ", mess, dodani);
                }
                if (odrzuceni > 0)
                {
                    mess = string.Format("{0}\nPominiętych kontrahentów {1}. Szczegóły w logu.", mess, odrzuceni);
                }
                if (konflikt > 0)
                {
                    mess = string.Format("{0}\nWystąpił konflikt dla kontrahentów:{1}. Szczegóły w logu.", mess, konflikt);
                }

                return mess;
            }
            throw new Exception("Wystąpił nieznany błąd");
        }

        internal bool IsEmail(string email)
        {
            Regex rx = new Regex(@"^[-_0-9a-zA-Z.]+@[-_0-9a-zA-Z]+\.[-_0-9a-zA-Z.]+$");

            return rx.IsMatch(email);
        }

        public static void WriteExceptionInLogs(Exception ex, string title = "")
        {
            // Writes the title, then the message and stack trace of the exception and of each
            // InnerException in turn, ending with an empty line. ex must not be null, because the
            // loop body runs before the check.
            Trace.WriteLine(title, Common.TraceName);
            do
            {
                Trace.WriteLine(ex.Message, Common.TraceName);
                Trace.WriteLine(ex.StackTrace, Common.TraceName);
                ex = ex.InnerException;
            } while (ex != null);

            Trace.WriteLine("", Common.TraceName);
        }

        internal void Deklaracja(Soneta.Business.Session session, PIT dek, List<ATTACHMENT> zalaczniki)
        {
            TeldaRia.Classes.Declaration.ROOT Decl = new TeldaRia.Classes.Declaration.ROOT();
            
            // The millisecond timestamp gives each call its own request file, so the derived .log
            // and -response.xml names differ from those of earlier declarations.
            string plik = path + "\\declaration" + DateTime.Now.ToString("yyyyMMddhhmmssfff") + ".xml";
            // The same attachment list is handed to Przygotuj_deklaracje and, through Wyslij, into
            // the command line.
            Przygotuj_deklaracje(session, Decl, dek, zalaczniki);

            try
            {


                Create_xml(plik, Decl);
                // When Wyslij returns false (no port, or not logged in), the method ends quietly,
                // and the user has already seen a message.
                if (Wyslij(plik, Common.RodzajPliku.deklaracja, Company_program_id, "", zalaczniki))
                {
                    Czekaj(Sek);
                    // The summary text is discarded, and failures reported in the response reach
                    // the caller as exceptions.
                    Read_log(plik, Common.RodzajPliku.deklaracja);

                }
            }
            catch (Exception e)
            {
                throw e;
            }


            
        }

        internal string Informacje(Soneta.Business.Session session, PIT dek, List<ATTACHMENT> zalaczniki)
        {
            string plik = path + "\\declaration" + DateTime.Now.ToString("yyyyMMddhhmmssfff") + ".xml";

            TeldaRia.Classes.Financial_Balance.ROOT xml = new Financial_Balance.ROOT();

            // Financial balance data is built from the same PIT declaration object and sent with
            // version 1.15, while the file still uses the declaration prefix.
            Przygotuj_informacje(session, xml, dek);


            try
            {

                Create_xml(plik, xml);
                if (Wyslij(plik, Common.RodzajPliku.financial_balance, Company_program_id, "1.15", zalaczniki))
                {
                    Czekaj(Sek);
                    Read_log(plik, Common.RodzajPliku.financial_balance);

                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // "ok" is returned whenever no exception escaped, including when Wyslij returned
            // false.
            return "ok";
        }

        internal string SynchronizacjaDokInfo(Session session, Date d_from, Date d_to)
        {
            
            TeldaRia.Classes.Documents_Sync_info.ROOT synchro = new Documents_Sync_info.ROOT();

            // The file name depends only on the company id, so every run for a company overwrites
            // the same request file.
            string plik = path + "\\document_sync" + Company_program_id + ".xml";
            
            Przygotuj_dok_info(session, d_from, d_to, synchro);
            // An empty DOCUMENT_SYNCS collection stops the method before any file or network
            // activity.
            if (synchro.DOCUMENT_SYNCS.Count() > 0)
            {
                try
                {
                    Create_xml(plik, synchro);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            else
            {
                throw new Exception("Brak dokumentów do zsynchronizowania ");
            }

            try
            {
                if (Wyslij(plik, Common.RodzajPliku.document_sync, Company_program_id, "1.5",null))
                {
                    Czekaj(Sek);
                    // The response summary from Read_log is appended to the success line. A false
                    // from Wyslij yields "Operacja przerwana" instead of an exception.
                    return "Synchonizacja zakończona powodzeniem.\n" + Read_log(plik, Common.RodzajPliku.document_sync);
                }
                else
                    return "Operacja przerwana";
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
