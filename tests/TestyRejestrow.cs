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
    // J9 "Synchronizuj numery dokumentów" i J10 "Eksport rejestrów i sposobów płatności": od miejsca za sprawdzeniem licencji
    public class TestyRejestrow
    {
        // dokument ewidencji tak, jak zostawia go import z Saldeo (cecha dravevan_saldeo_id)
        static DokEwidencji Dokument(Enova enova, TypDokumentu typ, Date data, string saldeoId)
        {
            var core = CoreModule.GetInstance(enova.Sesja);
            if (!core.DokEwidencja.FeatureDefinitions.Contains("dravevan_saldeo_id"))
                BusinessModule.GetInstance(enova.Sesja).FeatureDefs.AddRow(new FeatureDefinition("DokEwidencja") { Name = "dravevan_saldeo_id" });
            var kontrahent = new Kontrahent { Kod = "K" + saldeoId, Nazwa = "Kontrahent " + saldeoId };
            CRMModule.GetInstance(enova.Sesja).Kontrahenci.AddRow(kontrahent);
            var dok = new DokEwidencji { Typ = typ, Definicja = Definicja(enova, typ.ToString().ToUpper(), typ), DataDokumentu = data, NumerDokumentu = "FV " + saldeoId, Podmiot = kontrahent };
            core.DokEwidencja.AddRow(dok);
            if (saldeoId != null)
                dok.Features["dravevan_saldeo_id"] = saldeoId;
            return dok;
        }

        static DefinicjaDokumentu Definicja(Enova enova, string symbol, TypDokumentu typ, bool blokada = false)
        {
            var def = new DefinicjaDokumentu { Symbol = symbol, Typ = typ, Blokada = blokada };
            CoreModule.GetInstance(enova.Sesja).DefDokumentow.AddRow(def);
            return def;
        }

        // SynchronizujDokInfoWorker.Start za CheckAddinLicence
        static string Synchronizuj(Enova enova, Date od, Date @do)
        {
            var parametry = new SynchronizujDokInfoParams(enova.Kontekst) { DataStart = od, DataStop = @do };
            var eksport = new Obsluga(DravevanSaldeoContext.Get<int>(enova.Kontekst, "OdpowiedzSaldeo", 3), enova.Sesja, enova.Kontekst);
            DravevanSaldeoContext.Empty(eksport.Path);
            return eksport.SynchronizacjaDokInfo(enova.Sesja, parametry.DataStart, parametry.DataStop);
        }

        [Fact]
        public void Synchronizacja_WysylaNumeryDokumentowZSaldeoZOkresu()
        {
            using (var pulpit = new Pulpit())
            {
                var enova = new Enova("OdpowiedzSaldeo=1");
                pulpit.DodajFirme("1", enova.CompanyProgramId);
                var zakup = Dokument(enova, TypDokumentu.Zakup, new Date(2026, 3, 5), "101");
                var sprzedaz = Dokument(enova, TypDokumentu.Sprzedaz, new Date(2026, 3, 20), "102");
                Dokument(enova, TypDokumentu.Zakup, new Date(2026, 4, 1), "103");
                Dokument(enova, TypDokumentu.Zakup, new Date(2026, 3, 10), null);

                Assert.Contains("Synchonizacja zakończona powodzeniem", Synchronizuj(enova, new Date(2026, 3, 1), new Date(2026, 3, 31)));

                var konto = pulpit.Pozycje(@"1/document_syncs.xml", "DOCUMENT_SYNC").Select(d =>
                    $"{d.Element("SALDEO_ID").Value} {d.Element("ACCOUNT_DOCUMENT_NUMBER").Value} {d.Element("CONTRACTOR_PROGRAM_ID").Value}");
                Assert.Equal(new[] { zakup, sprzedaz }.Select(d => $"D{d.Features["dravevan_saldeo_id"]} {d.Numer} {((Kontrahent)d.Podmiot).Guid}"), konto.OrderBy(d => d));
            }
        }

        [Fact]
        public void Synchronizacja_PustyOkres()
        {
            var enova = new Enova("OdpowiedzSaldeo=1");
            Dokument(enova, TypDokumentu.Zakup, new Date(2026, 3, 5), "101");

            var ex = Assert.Throws<Exception>(() => Synchronizuj(enova, new Date(2026, 1, 1), new Date(2026, 1, 31)));

            Assert.Contains("Brak dokumentów do zsynchronizowania", ex.Message);
        }

        static DefinicjaDokumentu RejestryIPlatnosci(Enova enova)
        {
            var zakup = Definicja(enova, "ZAK", TypDokumentu.Zakup);
            Definicja(enova, "SPR", TypDokumentu.Sprzedaz);
            Definicja(enova, "STARY", TypDokumentu.Zakup, blokada: true);
            var sposoby = KasaModule.GetInstance(enova.Sesja).SposobyZaplaty;
            sposoby.AddRow(new SposobZaplaty { Nazwa = "Gotówka" });
            sposoby.AddRow(new SposobZaplaty { Nazwa = "Przelew" });
            sposoby.AddRow(new SposobZaplaty { Nazwa = "Weksel", Blokada = true });
            return zakup;
        }

        [Fact]
        public void Eksport_RejestryISposobyPlatnosciTrafiajaDoKonta()
        {
            using (var pulpit = new Pulpit())
            {
                var enova = new Enova("OdpowiedzSaldeo=1");
                pulpit.DodajFirme("1", enova.CompanyProgramId);
                var zakup = RejestryIPlatnosci(enova);

                // RejestryPlatnosciWorker.Start za CheckAddinLicence
                var msg = (MessageBoxInformation)new RejestryPlatnosciWorkerParams(enova.Kontekst).Wyslij();

                Assert.Contains("Rejestry wysłane poprawnie", msg.Text);
                Assert.Contains("Sposoby płatności wysłane poprawnie", msg.Text);
                var rejestry = pulpit.Pozycje(@"1/registers.xml", "REGISTER");
                Assert.Equal(new[] { "SPR", "ZAK" }, rejestry.Select(r => (string)r.Element("NAME")).OrderBy(r => r));
                Assert.Equal(zakup.Guid.ToString(), (string)rejestry.Single(r => (string)r.Element("NAME") == "ZAK").Element("REGISTER_PROGRAM_ID"));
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

                var ex = Assert.ThrowsAny<Exception>(() => new RejestryPlatnosciWorkerParams(enova.Kontekst).Wyslij());

                Assert.Contains("Firmy nie ma w Saldeo lub nie została zsynchronizowana", ex.Message);
            }
        }
    }
}
