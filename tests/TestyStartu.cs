/*
 * Checks the Yes and No handlers of the working-folder prompt, and that a licensed action started
 * in a plain session refuses to run and imports no documents.
 */
using System.IO;
using System.Linq;
using Soneta.Business.Licence;
using Soneta.Business.UI;
using Soneta.Core;
using TeldaRia.Forms.Extender;
using Xunit;

namespace Tests
{
    public class TestyStartu
    {
        [Fact]
        public void FolderRoboczy_TakPodajeKatalog_NiePrzerywa()
        {
            // Creates the working folder first, so both handlers run against an existing
            // directory.
            Directory.CreateDirectory(Enova.KatalogRoboczy);
            MessageBoxInformation pytanie = new FolderRoboczyInfoWorker().ToDo();

            Assert.Equal("Katalog roboczy: " + Enova.KatalogRoboczy, pytanie.YesHandler());
            Assert.Equal("Operacja przerwana", pytanie.NoHandler());

            // plik test.txt użytkownika zostaje w katalogu roboczym
            string plik = Enova.KatalogRoboczy + @"\test.txt";
            // A user file inside the folder must survive another Yes with its contents unchanged,
            // and the same folder must be reported.
            File.WriteAllText(plik, "plik użytkownika");
            Assert.Equal("Katalog roboczy: " + Enova.KatalogRoboczy, pytanie.YesHandler());
            Assert.Equal("plik użytkownika", File.ReadAllText(plik));
            File.Delete(plik);
        }

        [Fact]
        public void AkcjaZLicencja_OdmawiaINicNieImportuje()
        {
            var enova = new Enova();
            var worker = new ImportWorker(enova.Kontekst) { Params = new ImportParams(enova.Kontekst) };

            var ex = Assert.Throws<AddinLicenceException>(() => worker.Start());

            Assert.Contains("Brak licencji", ex.Message);
            // No document rows exist, so the licence check stops the worker before any import.
            Assert.Empty(CoreModule.GetInstance(enova.Sesja).DokEwidencja.CreateView().Cast<object>());
        }
    }
}
