/*
 * Tests two exports that run after the licence check. The first synchronises document numbers for
 * a date range through Obsluga.SynchronizacjaDokInfo. The second sends document definitions and
 * payment methods through RejestryPlatnosciWorkerParams.Wyslij. Documents come either from the
 * import helpers in TestyDokumentow or from Dokument, and results are read from XML files in the
 * company 1 folder. Blocked definitions and payment methods are added so that the tests can check
 * that only active rows are sent. Each export is also run without DodajFirme, to check the error
 * raised when the company is absent.
 */
using System;
using System.Linq;
using Soneta.Business;
using Soneta.Business.UI;
using Soneta.Core;
using Soneta.CRM;
using Soneta.Kasa;
using Soneta.Types;
using TeldaRia.Classes;
using TeldaRia.Forms.Extender;
using Xunit;

namespace Tests
{
    // "Synchronizuj numery dokumentów" i "Eksport rejestrów i sposobów płatności": od miejsca za sprawdzeniem licencji
    public class TestyRejestrow
    {
        // dokument zakupu wprowadzony w enova (z cechą dravevan_saldeo_id, gdy pochodzi z Saldeo)
        static void Dokument(Enova enova, Date data, string saldeoId)
        {
            var core = CoreModule.GetInstance(enova.Sesja);
            // The feature definition is added only if the session lacks it, so repeated calls add
            // it at most once.
            if (!core.DokEwidencja.FeatureDefinitions.Contains("dravevan_saldeo_id"))
                BusinessModule.GetInstance(enova.Sesja).FeatureDefs.AddRow(new FeatureDefinition("DokEwidencja") { Name = "dravevan_saldeo_id" });
            // Uses the ZAK definition and the first contractor in the session, so at least one
            // contractor must already exist or First throws; with a null saldeoId the number is
            // just "FV ".
            var dok = new DokEwidencji { Typ = TypDokumentu.Zakup, Definicja = Definicja(enova, "ZAK"), DataDokumentu = data, NumerDokumentu = "FV " + saldeoId, Podmiot = CRMModule.GetInstance(enova.Sesja).Kontrahenci.Cast<Kontrahent>().First() };
            core.DokEwidencja.AddRow(dok);
            // The feature is set after AddRow and only for a given id; null leaves it unset, like
            // a document entered by hand.
            if (saldeoId != null)
                dok.Features["dravevan_saldeo_id"] = saldeoId;
        }

        // definicja dokumentu, którą ma każda nowa baza enova
        static DefinicjaDokumentu Definicja(Enova enova, string symbol) =>
            CoreModule.GetInstance(enova.Sesja).DefDokumentow.Cast<DefinicjaDokumentu>().Single(d => d.Symbol == symbol);

        // SynchronizujDokInfoWorker.Start za CheckAddinLicence
        static string Synchronizuj(Enova enova, Date od, Date @do)
        {
            // Dates are set on SynchronizujDokInfoParams and read back from it, as the worker
            // passes them.
            var parametry = new SynchronizujDokInfoParams(enova.Kontekst) { DataStart = od, DataStop = @do };
            // Same settings read as the contractor export: response wait from context, default 3.
            var eksport = new Obsluga(DravevanSaldeoContext.Get<int>(enova.Kontekst, "OdpowiedzSaldeo", 3), enova.Sesja, enova.Kontekst);
            DravevanSaldeoContext.Empty(eksport.Path);
            return eksport.SynchronizacjaDokInfo(enova.Sesja, parametry.DataStart, parametry.DataStop);
        }

        [Fact]
        public void Synchronizacja_WysylaNumeryZaimportowanychDokumentowZSymbolemRejestru()
        {
            using (var pulpit = new Pulpit())
            {
                // Imports one cost and one sales document; their ids give the expected SALDEO_ID
                // values D101 and D102.
                var enova = TestyDokumentow.Przygotuj(pulpit, "documents.xml", "<DOCUMENTS>" +
                    TestyDokumentow.Dokument("101", "FZ/1", "INVOICE_COST", "11", TestyDokumentow.Pozycja("100.00", "23.00", "23")) +
                    TestyDokumentow.Dokument("102", "FS/1", "INVOICE_SALES", "12", TestyDokumentow.Pozycja("100.00", "23.00", "23")) + "</DOCUMENTS>");
                TestyDokumentow.Importuj(enova, TypImportu.dokumenty);
                // Hand-entered document in the same month without the feature; it must not appear
                // in document_syncs.xml.
                Dokument(enova, new Date(2026, 11, 10), null);

                Assert.Contains("Synchonizacja zakończona powodzeniem", Synchronizuj(enova, new Date(2026, 11, 1), new Date(2026, 11, 30)));

                // Flattens each DOCUMENT_SYNC into the Saldeo id, document number, numbering type,
                // enova number and contractor program id.
                var konto = pulpit.Pozycje(@"1/document_syncs.xml", "DOCUMENT_SYNC").Select(d => $"{d.Element("SALDEO_ID").Value} {d.Element("DOCUMENT_NUMBER").Value} " +
                    $"{d.Element("NUMBERING_TYPE").Value} {d.Element("ACCOUNT_DOCUMENT_NUMBER").Value} {d.Element("CONTRACTOR_PROGRAM_ID").Value}");
                string Podmiot(string numer) => ((Kontrahent)TestyDokumentow.Dok<DokEwidencji>(enova, numer).Podmiot).Guid.ToString();
                // The cost document is numbered in ZAK and the sales one in SPR, each as the first
                // number of 2026 in its own register; sorting removes order dependence.
                Assert.Equal(new[] { "D101 FZ/1 ZAK ZAK/000001/2026 " + Podmiot("FZ/1"), "D102 FS/1 SPR SPR/000001/2026 " + Podmiot("FS/1") }, konto.OrderBy(d => d));
            }
        }

        [Fact]
        public void Synchronizacja_PustyOkres()
        {
            var enova = new Enova("OdpowiedzSaldeo=1");
            Dokument(enova, new Date(2026, 3, 5), "101");

            // The only document is dated 5 March and the range is January, so the call throws the
            // no-documents error, even though no Pulpit exists.
            var ex = Assert.Throws<Exception>(() => Synchronizuj(enova, new Date(2026, 1, 1), new Date(2026, 1, 31)));

            Assert.Contains("Brak dokumentów do zsynchronizowania", ex.Message);
        }

        static void RejestryIPlatnosci(Enova enova)
        {
            // A blocked purchase definition and a blocked payment method sit next to two active
            // methods, so the export can be shown to leave blocked rows out.
            CoreModule.GetInstance(enova.Sesja).DefDokumentow.AddRow(new DefinicjaDokumentu { Symbol = "STARY", Typ = TypDokumentu.Zakup, Blokada = true });
            var sposoby = KasaModule.GetInstance(enova.Sesja).SposobyZaplaty;
            sposoby.AddRow(new SposobZaplaty { Nazwa = "Gotówka" });
            sposoby.AddRow(new SposobZaplaty { Nazwa = "Przelew" });
            sposoby.AddRow(new SposobZaplaty { Nazwa = "Weksel", Blokada = true });
        }

        [Fact]
        public void Eksport_RejestryISposobyPlatnosciTrafiajaDoKonta()
        {
            using (var pulpit = new Pulpit())
            {
                var enova = new Enova("OdpowiedzSaldeo=1");
                pulpit.DodajFirme("1", enova.CompanyProgramId);
                RejestryIPlatnosci(enova);

                // RejestryPlatnosciWorker.Start za CheckAddinLicence
                var msg = (MessageBoxInformation)new RejestryPlatnosciWorkerParams(enova.Kontekst).Wyslij();

                // Wyslij returns a message box whose text reports both sends.
                Assert.Contains("Rejestry wysłane poprawnie", msg.Text);
                Assert.Contains("Sposoby płatności wysłane poprawnie", msg.Text);
                var rejestry = pulpit.Pozycje(@"1/registers.xml", "REGISTER");
                // The registers are exactly SPR and ZAK; the blocked STARY definition is absent.
                Assert.Equal(new[] { "SPR", "ZAK" }, rejestry.Select(r => (string)r.Element("NAME")).OrderBy(r => r));
                // REGISTER_PROGRAM_ID carries the definition's Guid.
                Assert.Equal(Definicja(enova, "ZAK").Guid.ToString(), (string)rejestry.Single(r => (string)r.Element("NAME") == "ZAK").Element("REGISTER_PROGRAM_ID"));
                // Weksel is blocked, so only the two active methods are sent.
                Assert.Equal(new[] { "Gotówka", "Przelew" }, pulpit.Pozycje(@"1/payment_methods.xml", "PAYMENT_METHOD").Select(p => (string)p.Element("NAME")).OrderBy(p => p));
            }
        }

        [Fact]
        public void Eksport_FirmyBrakWSaldeo()
        {
            using (var pulpit = new Pulpit())
            {
                var enova = new Enova("OdpowiedzSaldeo=1");
                RejestryIPlatnosci(enova);

                // Without DodajFirme the send throws the missing-company error.
                var ex = Assert.ThrowsAny<Exception>(() => new RejestryPlatnosciWorkerParams(enova.Kontekst).Wyslij());

                Assert.Contains("Firmy nie ma w Saldeo lub nie została zsynchronizowana", ex.Message);
            }
        }
    }
}
