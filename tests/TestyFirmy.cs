/*
 * Tests the add-in's company registration in Saldeo, company synchronization, and reading of
 * Pulpit's reply logs. Adding a company calls FirmaWorker's private validation step through
 * reflection. It then drives the Obsluga object in worker.Params step by step: Create_xml, Wyslij,
 * Czekaj and Read_log. Synchronization builds SynchronizujFirmeParams, which lists the account's
 * companies that have no program id and carry the database's NIP. The tests then check what Pulpit
 * saved in companies.xml.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using Soneta.Business.UI;
using TeldaRia.Classes;
using TeldaRia.Forms.Extender;
using Xunit;

namespace Tests
{
    // "Dodaj firmę" i "Synchronizacja firmy z Saldeo": od miejsca za sprawdzeniem licencji
    public class TestyFirmy
    {
        // krok FirmaWorker.BExecute_Click sprawdzający dane firmy
        static void Uzupelnij(FirmaWorker worker)
        {
            // MethodInfo.Invoke wraps anything the method throws in TargetInvocationException.
            // Rethrowing the inner exception lets Assert.Throws<Exception> see the original
            // exception and its message.
            try { typeof(FirmaWorker).GetMethod("Uzupelnij_dane_firmy", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(worker, null); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        static FirmaWorker Worker(Enova enova, string krotkaNazwa, string mail)
        {
            // Only the short name and e-mail vary between tests. Login "jan" is what the first
            // test expects as USERNAME.
            var parametry = new FirmaParams(enova.Kontekst) { KrotkaNazwa = krotkaNazwa, Login = "jan", Imie = "Jan", Nazwisko = "Nowak", Mail = mail };
            return new FirmaWorker(enova.Kontekst) { Params = parametry };
        }

        [Fact]
        public void DodajFirme_TrafiaDoKontaZIdentyfikatoremBazy()
        {
            using (var pulpit = new Pulpit())
            {
                // A Pulpit is already running and its account has no companies yet, so the
                // Single() below expects exactly the company just sent.
                var enova = new Enova("OdpowiedzSaldeo=1");
                var worker = Worker(enova, "TESTOWA", "jan@firma.pl");

                // FirmaWorker.BExecute_Click za CheckAddinLicence
                Uzupelnij(worker);
                var p = worker.Params;
                // The request file sits in eksport.Path and is named "firma" plus the program id.
                // Read_log later takes the same name to find the reply.
                string plik = p.eksport.Path + "\\firma" + p.eksport.Company_program_id + ".xml";
                p.eksport.Create_xml(plik, p.xml);
                Assert.True(p.eksport.Wyslij(plik, Common.RodzajPliku.firma, "", "1.18"));
                p.eksport.Czekaj(p.sek);
                Assert.Equal("Operacja wykonana poprawnie", p.eksport.Read_log(plik, Common.RodzajPliku.firma));

                var firma = pulpit.Pozycje("companies.xml", "COMPANY").Single();
                Assert.Equal(enova.CompanyProgramId, (string)firma.Element("COMPANY_PROGRAM_ID"));
                Assert.Equal(Enova.Nip, (string)firma.Element("VAT_NUMBER"));
                Assert.Equal("jan", (string)firma.Element("USERNAME"));
                Assert.Equal("jan@firma.pl", (string)firma.Element("EMAIL"));
                Assert.Equal("TESTOWA", (string)firma.Element("SHORT_NAME"));
                // The test only requires COMPANY_ID to be non-empty, since Pulpit assigns it.
                Assert.False(string.IsNullOrEmpty((string)firma.Element("COMPANY_ID")));
            }
        }

        [Fact]
        public void DodajFirme_WymaganaNazwaIPoprawnyEmail()
        {
            // No Pulpit is started here. These cases fail in the validation step, before anything
            // is sent.
            var enova = new Enova("OdpowiedzSaldeo=1");
            // Each case changes one field and expects the exact message text, spelling included.
            // "jan(at)firma" has no "@", and "jan@firmapl" has no dot after it.
            Assert.Equal("Nazwa skrócona jest wymagana.", Assert.Throws<Exception>(() => Uzupelnij(Worker(enova, "", "jan@firma.pl"))).Message);
            Assert.Equal("Niepoprawy format adresu Email.", Assert.Throws<Exception>(() => Uzupelnij(Worker(enova, "X", "jan(at)firma"))).Message);
            Assert.Equal("Niepoprawy format adresu Email.", Assert.Throws<Exception>(() => Uzupelnij(Worker(enova, "X", "jan@firmapl"))).Message);
            Assert.Equal("Email jest wymagany.", Assert.Throws<Exception>(() => Uzupelnij(Worker(enova, "X", ""))).Message);
        }

        // Saldeo Pulpit zapisał log, ale log jest pusty albo odpowiedź nie przyszła
        [Fact]
        public void OdczytLogu_PustyLogIBrakOdpowiedzi()
        {
            var enova = new Enova();
            var eksport = new Obsluga(1, enova.Sesja, enova.Kontekst);
            string plik = eksport.Path + "\\firma" + eksport.Company_program_id + ".xml";
            // Strips ".xml" (4 characters) to get the base name for the ".log" and "-response.xml"
            // files.
            string nazwa = plik.Substring(0, plik.Length - 4);
            File.WriteAllText(nazwa + ".log", "");
            // jak stand-in: odpowiedź także pod nazwą z '/', którą czytają czytniki XML pod Mono
            foreach (string odpowiedz in new[] { nazwa, nazwa.Replace('\\', '/') })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(odpowiedz + "-response.xml"));
                File.WriteAllText(odpowiedz + "-response.xml", "<RESPONSE><STATUS>OK</STATUS></RESPONSE>");
            }
            // An empty log plus a status-OK reply file is expected to read as success.
            Assert.Equal("Operacja wykonana poprawnie", eksport.Read_log(plik, Common.RodzajPliku.firma));

            // Only the backslash-named reply is deleted. The log now reads "OK", and Read_log is
            // expected to fail instead of waiting forever.
            File.Delete(nazwa + "-response.xml");
            File.WriteAllText(nazwa + ".log", "OK");
            var odczyt = Task.Run(() => eksport.Read_log(plik, Common.RodzajPliku.firma));
            // The empty continuation finishes whether or not the read faulted, so Wait returns
            // true on any finish within 30 s without rethrowing. The fault is then read from
            // odczyt.Exception.
            Assert.True(odczyt.ContinueWith(t => { }).Wait(TimeSpan.FromSeconds(30)), "Read_log czeka bez końca");
            Assert.Contains("Brak odpowiedzi z serwera", odczyt.Exception.InnerException.Message);
            // Removes the log and the slash-named reply, which is left from the loop above.
            File.Delete(nazwa + ".log");
            File.Delete(nazwa.Replace('\\', '/') + "-response.xml");
        }

        [Fact]
        public void Synchronizacja_PulpitNieOdpowiada_Blad()
        {
            // Keeps UDP port 28450 on loopback occupied for the whole test, and no Pulpit is
            // started.
            using (new UdpClient(new IPEndPoint(IPAddress.Loopback, 28450)))
            {
                var enova = new Enova();
                // The constructor runs on a separate task so that a hang shows up as a failed 30 s
                // wait rather than a stuck test run.
                var parametry = Task.Run(() => new SynchronizujFirmeParams(enova.Kontekst));
                Assert.True(parametry.Wait(TimeSpan.FromSeconds(30)), "ustalanie portu czeka bez końca");
                Assert.Equal((MessageBoxInformationType.Error, "Operacja przerwana"), (parametry.Result.MsgBox.Type, parametry.Result.MsgBox.Text));
            }
        }

        [Fact]
        public void Synchronizacja_WybranaFirmaDostajeIdentyfikatorBazy()
        {
            using (var pulpit = new Pulpit())
            {
                var enova = new Enova();
                // Company 1 has another NIP. Company 2 has this database's NIP with dashes and no
                // program id. Company 3 has the NIP but already belongs to "inna_baza". Only
                // company 2 is expected in the list.
                pulpit.DodajFirme("1", "", "1111111111");
                pulpit.DodajFirme("2", "", "526-025-02-74");
                pulpit.DodajFirme("3", "inna_baza", Enova.Nip);

                var parametry = new SynchronizujFirmeParams(enova.Kontekst);
                Assert.Null(parametry.MsgBox);
                Assert.Equal("2", parametry.Firmy.Single().COMPANY_ID);

                // SynchronizujFirmeWorker.Start za CheckAddinLicence, wybrana jedna firma
                string wynik = "";
                var eksport = new Obsluga(3, enova.Sesja, enova.Kontekst);
                // Links company 2 to this database. DodajFirme appends companies in call order, so
                // company 2 is entry [1] in companies.xml.
                Assert.Equal("Operacja wykonana poprawnie", eksport.SynchronizujFirme(parametry.Firmy[0].COMPANY_ID, ref wynik));
                Assert.Equal(enova.CompanyProgramId, (string)pulpit.Pozycje("companies.xml", "COMPANY")[1].Element("COMPANY_PROGRAM_ID"));

                // Once linked, building the parameters again is expected to report that the
                // company is synchronized, with the message spelled exactly as asserted.
                Assert.Equal("Firma jest zsychnchonizowana z Saldeo", new SynchronizujFirmeParams(enova.Kontekst).MsgBox.Text);
            }
        }

        [Fact]
        public void Synchronizacja_BrakFirmyONipie()
        {
            using (var pulpit = new Pulpit())
            {
                var enova = new Enova();
                // The only company has another NIP, so the message is expected to name the
                // database's NIP.
                pulpit.DodajFirme("1", "", "1111111111");

                Assert.Contains("W Saldeo brak niezsynchronizowanych firm o NIP " + Enova.Nip, new SynchronizujFirmeParams(enova.Kontekst).MsgBox.Text);
            }
        }
    }
}
