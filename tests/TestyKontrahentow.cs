/*
 * Tests the contractor export that both export workers run once the licence check passes. Each
 * test builds contractors in an enova session and calls Obsluga.kontrahenci_send_paczkowanie. It
 * then reads the CONTRACTOR entries from the company folder that Pulpit registers, and the text
 * collected by Log. Company 1 must be added with DodajFirme before exporting. The last two tests
 * show what happens when it is not added, and when no Pulpit exists at all.
 */
using System.Linq;
using Soneta.CRM;
using Soneta.Kasa;
using TeldaRia.Classes;
using TeldaRia.Forms.Extender;
using Xunit;

namespace Tests
{
    // "Eksportuj kontrahentów": od miejsca za sprawdzeniem licencji, tak jak robią to oba workery
    public class TestyKontrahentow
    {
        /// <summary>
        /// Creates a contractor from code, name and EuVAT and adds it to the session's CRM
        /// contractors table; blokada marks a contractor that the export is expected to skip and
        /// count in the log.
        /// </summary>
        static Kontrahent Dodaj(Enova enova, string kod, string nazwa, string nip, bool blokada = false)
        {
            var k = new Kontrahent { Kod = kod, Nazwa = nazwa, EuVAT = nip, Blokada = blokada };
            CRMModule.GetInstance(enova.Sesja).Kontrahenci.AddRow(k);
            return k;
        }

        // EksportKontrahentowBezOknaWorker.Start za CheckAddinLicence: wartości z ustawień
        static string EksportBezOkna(Enova enova)
        {
            // The response wait and package size come from context settings, with defaults of 3
            // and 5000, so OdpowiedzSaldeo=1 passed to Enova overrides only the wait.
            var eksport = new Obsluga(DravevanSaldeoContext.Get<int>(enova.Kontekst, "OdpowiedzSaldeo", 3), enova.Sesja, enova.Kontekst);
            // The exporter's Path is emptied before each send, in the worker's order; the first
            // test runs this helper twice in a row.
            DravevanSaldeoContext.Empty(eksport.Path);
            // Returns the final status text; the last argument caps how many contractors go into
            // one package.
            return eksport.kontrahenci_send_paczkowanie(enova.Sesja, null, DravevanSaldeoContext.Get<int>(enova.Kontekst, "MaxIlKontrWPaczce", 5000));
        }

        [Fact]
        public void Eksport_DodajeKontrahentowPotemScala()
        {
            using (var pulpit = new Pulpit())
            using (var log = new Log())
            {
                var enova = new Enova("OdpowiedzSaldeo=1");
                // Registers company 1 under this session's CompanyProgramId; contractors.xml is
                // later read from the 1 subfolder.
                pulpit.DodajFirme("1", enova.CompanyProgramId);
                Dodaj(enova, "ABC", "ABC Sp. z o.o.", "PL5213017228");
                // Blocked contractor: it must not reach the account and must appear in the skipped
                // count.
                Dodaj(enova, "STARY", "Zablokowany", "1111111111", blokada: true);
                var bank = Dodaj(enova, "BANKOWY", "Z rachunkiem", "7740001454");
                // A bank account attached to the third contractor; its full number must appear in
                // that contractor's BANK_ACCOUNTS element.
                var rachunek = new RachunekBankowyKontrahenta(bank);
                KasaModule.GetInstance(enova.Sesja).RachBankPodmiot.AddRow(rachunek);
                rachunek.Rachunek.Numer.Pełny = "61 1090 1014 0000 0712 1981 2874";

                Assert.Equal("Operacja zakończona", EksportBezOkna(enova));

                var konto = pulpit.Pozycje(@"1/contractors.xml", "CONTRACTOR");
                // Only the two unblocked contractors are exported; sorting makes the check
                // independent of export order.
                Assert.Equal(new[] { "ABC", "BANKOWY" }, konto.Select(k => (string)k.Element("SHORT_NAME")).OrderBy(k => k));
                Assert.Contains("61 1090 1014 0000 0712 1981 2874", (string)konto.Single(k => (string)k.Element("SHORT_NAME") == "BANKOWY").Element("BANK_ACCOUNTS"));
                Assert.Contains("Dodanych nowych kontahentów: 2", log.ToString());
                Assert.Contains("zablokowanych (pominiętych przy wysyłaniu): 1", log.ToString());

                // A second export of the same data adds nothing: still two entries, and only one
                // log line with "Dodanych nowych", so the second run reports no new contractors.
                EksportBezOkna(enova);
                Assert.Equal(2, pulpit.Pozycje(@"1/contractors.xml", "CONTRACTOR").Length);
                Assert.Single(log.ToString().Split('\n'), l => l.Contains("Dodanych nowych"));
            }
        }

        [Fact]
        public void Eksport_OdrzuconyIKonflikt_WLogu()
        {
            using (var pulpit = new Pulpit())
            using (var log = new Log())
            {
                var enova = new Enova("OdpowiedzSaldeo=1");
                // Seeds contractors.xml with a contractor whose VAT number has the same digits as
                // DUBEL's dashed NIP but a different program id, which produces the conflict
                // checked below.
                System.IO.File.WriteAllText(System.IO.Path.Combine(pulpit.DodajFirme("1", enova.CompanyProgramId), "contractors.xml"),
                    "<CONTRACTORS><CONTRACTOR><CONTRACTOR_ID>7</CONTRACTOR_ID><CONTRACTOR_PROGRAM_ID>inny</CONTRACTOR_PROGRAM_ID>" +
                    "<SHORT_NAME>X</SHORT_NAME><FULL_NAME>X</FULL_NAME><VAT_NUMBER>5213017228</VAT_NUMBER></CONTRACTOR></CONTRACTORS>");
                // Empty name and NIP: the log must report a synchronisation problem for this code.
                Dodaj(enova, "BEZNAZWY", "", "");
                Dodaj(enova, "DUBEL", "Ten sam NIP", "521-301-72-28");

                EksportBezOkna(enova);

                Assert.Contains("Przy synchronizacji kontrahenta o kodzie BEZNAZWY wystąpił problem", log.ToString());
                Assert.Contains("Wystąpił konflikt przy kontrahencie o kodzie DUBEL", log.ToString());
                Assert.Contains("Pominiętych kontrahentów 1", log.ToString());
            }
        }

        [Fact]
        public void Eksport_PaczkiWgParametrow()
        {
            using (var pulpit = new Pulpit())
            using (var log = new Log())
            {
                // MaxIlKontrWPaczce=2 with two contractors; the log must report two contractors
                // sent in two packages.
                var enova = new Enova("OdpowiedzSaldeo=1", "MaxIlKontrWPaczce=2");
                pulpit.DodajFirme("1", enova.CompanyProgramId);
                Dodaj(enova, "A1", "A1", "");
                Dodaj(enova, "A2", "A2", "");
                // The windowed worker reads its values through EksportKontrahentowParams, so this
                // checks that context settings reach those properties.
                var parametry = new EksportKontrahentowParams(enova.Kontekst);

                // EksportKontrahentowWorker.Start za CheckAddinLicence
                var eksport = new Obsluga(parametry.OdpowiedzSaldeo, enova.Sesja, enova.Kontekst);
                eksport.kontrahenci_send_paczkowanie(enova.Sesja, null, parametry.MaxIlKontrWPaczce);

                Assert.Contains("Wysłani kontrahenci 2 w paczkach: 2", log.ToString());
                Assert.Equal(2, pulpit.Pozycje(@"1/contractors.xml", "CONTRACTOR").Length);
            }
        }

        [Fact]
        public void Eksport_FirmyBrakWSaldeo()
        {
            using (var pulpit = new Pulpit())
            {
                var enova = new Enova("OdpowiedzSaldeo=1");
                Dodaj(enova, "ABC", "ABC", "");

                // Pulpit exists but DodajFirme is not called, so the export throws the
                // missing-company message instead of returning a status.
                var ex = Assert.ThrowsAny<System.Exception>(() => EksportBezOkna(enova));

                Assert.Contains("Firmy nie ma w Saldeo lub nie została zsynchronizowana", ex.Message);
            }
        }

        [Fact]
        public void Eksport_BezSaldeoPulpit_OperacjaPrzerwana()
        {
            using (var log = new Log())
            {
                var enova = new Enova("OdpowiedzSaldeo=1");
                Dodaj(enova, "ABC", "ABC", "");

                // With no Pulpit the status is still the success text, while the log shows the
                // first package interrupted and zero contractors sent in one package.
                Assert.Equal("Operacja zakończona", EksportBezOkna(enova));

                Assert.Contains("1 paczka kontahentów: Operacja przerwana", log.ToString());
                Assert.Contains("Wysłani kontrahenci 0 w paczkach: 1", log.ToString());
            }
        }
    }
}
