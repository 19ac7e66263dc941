/*
 * Tests the import of bank statements that runs after the licence check. Each test writes
 * bank_statements.xml into the company 1 folder and runs Import.StartImport with
 * TypImportu.wyciagi, and two tests run TypImportu.wszystko instead. Wyciag and Operacja build the
 * statement XML, and Ewidencja adds bank registers that are matched by account number.
 * ImportBezOkna takes DokParam straight from settings, while one test fills it from
 * ImportWyciagowParams as the windowed worker does. Results are read from reports, payments,
 * settlements, matrix executions and analytical descriptions in the session.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Soneta.CRM;
using Soneta.Kasa;
using Soneta.Ksiega;
using Soneta.Types;
using TeldaRia.Classes;
using TeldaRia.Forms.Extender;
using Xunit;

namespace Tests
{
    // "Import wyciągów": od miejsca za sprawdzeniem licencji, tak jak robią to oba workery
    public class TestyWyciagow
    {
        /// <summary>
        /// Compact account number used in statements; the first test gives its register the same
        /// characters with spaces, so matching ignores the spacing.
        /// </summary>
        const string Rachunek = "PL61109010140000071219812874";

        static EwidencjaSP Ewidencja(Enova enova, string symbol, string rachunek, bool blokada = false)
        {
            // Bank-type register; blokada lets a test check that a blocked register is refused.
            var e = new EwidencjaSP { Typ = TypEwidencjiSP.Bankowa, Symbol = symbol, Nazwa = symbol, Blokada = blokada };
            KasaModule.GetInstance(enova.Sesja).EwidencjeSP.AddRow(e);
            // The account number is set on the row after AddRow.
            e.Rachunek.Numer.Pełny = rachunek;
            return e;
        }

        /// <summary>
        /// Every statement has number 3/2024 and covers 1 to 31 March 2024; the first test expects
        /// a new report with exactly this period.
        /// </summary>
        static XElement Wyciag(string rachunek, params XElement[] operacje) => new XElement("BANK_STATEMENT",
            new XElement("BANK_STATEMENT_NUMBER", "3/2024"), new XElement("BANK_STATEMENT_ACCOUNT_NUMBER", rachunek),
            new XElement("BANK_STATEMENT_PERIOD_FROM", "2024-03-01"), new XElement("BANK_STATEMENT_PERIOD_TO", "2024-03-31"),
            new XElement("BANK_OPERATIONS", operacje));

        // data księgowania: dzień po dacie operacji
        static XElement Operacja(string strona, string kwota, int dzien, string opis, string kontrahent = null, params XElement[] parametry) =>
            new XElement("BANK_OPERATION", new XElement("BANK_OPERATION_NUMBER", dzien), new XElement("OPERATION_DATE", $"2024-03-{dzien:00}"),
                new XElement("ACCOUNTING_DATE", $"2024-03-{dzien + 1:00}"), new XElement("OPERATION_DESCRIPTION", opis), new XElement("VALUE", kwota),
                new XElement("CURRENCY_ISO4217", "PLN"), new XElement("DEBIT_CREDIT", strona),
                kontrahent == null ? null : new XElement("SALDEOSMART_MATCHING", new XElement("CONTRACTOR", new XElement("CONTRACTOR_ID", kontrahent))),
                parametry.Length == 0 ? null : new XElement("PROGRAM_PARAMETERS", new XElement("ENOVA_XML_BANK_OPERATION_PROGRAM_PARAMETERS", parametry)));

        /// <summary>
        /// Writes all statements into one bank_statements.xml in the folder; XElement.Save
        /// overwrites any earlier file.
        /// </summary>
        static void Zapisz(string folder, params XElement[] wyciagi) =>
            new XElement("BANK_STATEMENTS", wyciagi).Save(Path.Combine(folder, "bank_statements.xml"));

        // ImportWyciagowBezOknaWorker.Start za CheckAddinLicence: DokParam z ustawień
        static string ImportBezOkna(Enova enova) =>
            new Import(enova.Kontekst).StartImport(enova.Kontekst, enova.Sesja, TypImportu.wyciagi, new DokParam(enova.Kontekst)).Text;

        /// <summary>
        /// Payments in table order; tests index them following the order of operations in the
        /// statement.
        /// </summary>
        static Zaplata[] Zaplaty(Enova enova) => KasaModule.GetInstance(enova.Sesja).Zaplaty.Rows.Cast<Zaplata>().ToArray();

        [Fact]
        public void Import_WplataIWyplataWNowymRaporcie()
        {
            using (var pulpit = new Pulpit())
            {
                var enova = new Enova("OdpowiedzSaldeo=1");
                // Register account written with spaces while the statement uses the compact form.
                var ewidencja = Ewidencja(enova, "BANK", "PL61 1090 1014 0000 0712 1981 2874");
                Zapisz(pulpit.DodajFirme("1", enova.CompanyProgramId),
                    Wyciag(Rachunek, Operacja("CREDIT", "1000.00", 4, "Wpłata od klienta"), Operacja("DEBIT", "250.50", 6, "Opłata za czynsz")));

                // No report exists yet, so one is created for this register and both operations go
                // into it; a second session with no company on the account must then fail with the
                // Saldeo error.
                string wynik = ImportBezOkna(enova);

                Assert.Contains("Założono 1 nowych raportów.  Zaimportowano 2 operacji bankowych do 1 wyciągów bankowych", wynik);
                var raport = KasaModule.GetInstance(enova.Sesja).RaportyESP.Rows.Cast<RaportESP>().Single();
                Assert.Same(ewidencja, raport.Kasa);
                Assert.Equal(new FromTo(new Date(2024, 3, 1), new Date(2024, 3, 31)), raport.Okres);
                // CREDIT becomes an incoming payment and DEBIT an outgoing one; by default the
                // dates are the operation dates 4 and 6 March, not the booking dates a day later.
                var wplata = Assert.IsType<WplataRaport>(Zaplaty(enova)[0]);
                var wyplata = Assert.IsType<WyplataRaport>(Zaplaty(enova)[1]);
                Assert.Equal((raport, new Currency(1000m), new Date(2024, 3, 4), "Wpłata od klienta"), (wplata.Raport, wplata.Kwota, wplata.DataDokumentu, wplata.Opis));
                Assert.Equal((raport, new Currency(250.50m), new Date(2024, 3, 6)), (wyplata.Raport, wyplata.Kwota, wyplata.DataDokumentu));

                // baza, której firmy nie ma na koncie: błąd Saldeo, a nie "brak wyciągów"
                Assert.Contains("Firmy brak w Saldeo", Assert.Throws<Exception>(() => ImportBezOkna(new Enova("OdpowiedzSaldeo=1"))).Message);
            }
        }

        [Fact]
        public void Import_DataKsiegowaniaDoOtwartegoRaportu_MatrycaIOpisAnalityczny()
        {
            using (var pulpit = new Pulpit())
            {
                // DataTyp=1 uses the booking date, so the day 8 operation is dated 9 March, as
                // asserted below.
                var enova = new Enova("OdpowiedzSaldeo=1", "DataTyp=1");
                var kasa = KasaModule.GetInstance(enova.Sesja);
                var raport = new RaportESP(enova.Sesja, Ewidencja(enova, "BANK", Rachunek));
                kasa.RaportyESP.AddRow(raport);
                // An open report for 1 to 10 March already exists, so the 9 March operation goes
                // into it and no report is created.
                raport.Okres = new FromTo(new Date(2024, 3, 1), new Date(2024, 3, 10));
                // raport zamknięty w środku okresu wyciągu: operacja z jego dnia nie trafia do nowego raportu bez okresu
                var zamkniety = new RaportESP(enova.Sesja, raport.Kasa) { Zamknięty = true };
                // The closed report covers 15 to 25 March; the day 19 operation books on 20 March,
                // and the expected count of one imported operation shows it is not imported.
                kasa.RaportyESP.AddRow(zamkniety);
                zamkniety.Okres = new FromTo(new Date(2024, 3, 15), new Date(2024, 3, 25));
                // PROWIZJA is a payment matrix and KSIEGOWANIE a plain matrix, used below to show
                // that an operation with the wrong kind is rejected whole.
                var matryca = new MatrycaZaplaty { Symbol = "PROWIZJA" };
                KsiegaModule.GetInstance(enova.Sesja).Matryce.AddRow(matryca);
                KsiegaModule.GetInstance(enova.Sesja).Matryce.AddRow(new Matryca { Symbol = "KSIEGOWANIE" });
                // The day 8 operation carries matrix PROWIZJA and one analytical line of 12.00 on
                // dimension Koszty, symbol BANK.
                Zapisz(pulpit.DodajFirme("1", enova.CompanyProgramId), Wyciag(Rachunek, Operacja("DEBIT", "12.00", 8, "Prowizja", null,
                    new XElement("PAYMENT_MATRIX", new XElement("MATRIX_SYMBOL", "PROWIZJA")),
                    new XElement("ANALYTICAL_DESCS", new XElement("ANALYTICAL_DESC",
                        new XElement("DIMENSION_NAME", "Koszty"), new XElement("SYMBOL", "BANK"), new XElement("NETTO", "12.00")))),
                    // matryca innego rodzaju niż matryca zapłaty: operacja nie zostaje zaimportowana ani w połowie
                    Operacja("DEBIT", "5.00", 9, "Opłata", null, new XElement("PAYMENT_MATRIX", new XElement("MATRIX_SYMBOL", "KSIEGOWANIE"))),
                    Operacja("DEBIT", "7.00", 19, "Opłata")));

                // ImportWyciagowWorker.Start za CheckAddinLicence: DokParam z ImportWyciagowParams
                var parametry = new ImportWyciagowParams(enova.Kontekst);
                // Maps the worker's parameters onto DokParam: wait, contractor code generation,
                // settling bank operations and statement date type.
                var dpar = new DokParam(enova.Kontekst) { Oczekiwanie = parametry.OdpowiedzSaldeo, Kod_generuje_enova = parametry.KodKontrahentaGenerowanyWGEnova,
                    RozliczOperacjeBankowe = parametry.RozliczenieOperacjiBankowych, TypDatyNaWyciagu = parametry.DataTyp };
                string wynik = new Import(enova.Kontekst).StartImport(enova.Kontekst, enova.Sesja, TypImportu.wyciagi, dpar).Text;

                // Only the day 8 operation is imported: 0 new reports, 1 operation, 1 statement.
                Assert.Contains("Założono 0 nowych raportów.  Zaimportowano 1 operacji bankowych do 1 wyciągów bankowych", wynik);
                var wyplata = Assert.IsType<WyplataRaport>(Zaplaty(enova).Single());
                Assert.Equal((raport, new Date(2024, 3, 9)), (wyplata.Raport, wyplata.DataDokumentu));
                // The matrix's single execution points to the imported payment.
                Assert.Same(wyplata, matryca.Wykonania.Single().Zaplata);
                // Exactly one analytical element, carrying the dimension, symbol and amount from
                // the XML.
                var opis = KsiegaModule.GetInstance(enova.Sesja).OpisAnalityczny.Rows.Cast<ElementOpisuZrodla>().Single();
                Assert.Equal((wyplata, "Koszty", "BANK", new Currency(12m)), (opis.Zaplata, opis.Wymiar, opis.Symbol, opis.Kwota));
            }
        }

        [Fact]
        public void Import_RachunekBezEwidencjiLubZablokowanej_NicNieDodaje()
        {
            using (var pulpit = new Pulpit())
            using (var log = new Log())
            {
                var enova = new Enova("OdpowiedzSaldeo=1");
                // The second account has only a blocked register and the first has none, so
                // neither statement may import.
                Ewidencja(enova, "STARY", "PL27114020040000300201355387", blokada: true);
                Zapisz(pulpit.DodajFirme("1", enova.CompanyProgramId), Wyciag(Rachunek, Operacja("CREDIT", "10.00", 4, "Wpłata")),
                    Wyciag("PL27114020040000300201355387", Operacja("CREDIT", "20.00", 5, "Wpłata")));

                // Nothing is added: no payments and no reports.
                Assert.Contains("Zaimportowano 0 operacji bankowych", ImportBezOkna(enova));

                Assert.Empty(Zaplaty(enova));
                Assert.Empty(KasaModule.GetInstance(enova.Sesja).RaportyESP.Rows);
                // Carriage returns are removed so the two-line message matches whatever the line
                // ending.
                Assert.Contains("Brak ewidencji środków pieniężnych dla podanego numeru bankowego:\n" + Rachunek, log.ToString().Replace("\r", ""));
                Assert.Contains("Ewidencja bankowa rachunku: PL27114020040000300201355387 jest zablokowana", log.ToString());
            }
        }

        [Fact]
        public void Import_RozliczaPlatnoscZOpisu()
        {
            using (var pulpit = new Pulpit())
            {
                // RozliczenieOperacjiBankowych=true enables settling imported operations against
                // open payments.
                var enova = new Enova("OdpowiedzSaldeo=1", "RozliczenieOperacjiBankowych=true");
                var kasa = KasaModule.GetInstance(enova.Sesja);
                Ewidencja(enova, "BANK", Rachunek);
                var dostawca = new Kontrahent { Kod = "DOSTAWCA", Nazwa = "Dostawca Sp. z o.o.", EuVAT = "5213017228" };
                CRMModule.GetInstance(enova.Sesja).Kontrahenci.AddRow(dostawca);
                // zakup z płatnością, jak zostawia go import dokumentów
                var zakup = new Soneta.EwidencjaVat.ZakupEwidencja { NumerDokumentu = "FV 12/2024", Podmiot = dostawca };
                Soneta.Core.CoreModule.GetInstance(enova.Sesja).DokEwidencja.AddRow(zakup);
                // An open payment of 615 on the purchase, whose number the operation descriptions
                // quote.
                var platnosc = new Platnosc { Dokument = zakup, Podmiot = dostawca, NumerDokumentu = zakup.NumerDokumentu, Kwota = new Currency(615m) };
                kasa.Platnosci.AddRow(platnosc);
                string folder = pulpit.DodajFirme("1", enova.CompanyProgramId);
                // contractors.xml links contractor id 7 to the supplier's Guid, so operations
                // naming contractor 7 resolve to this supplier.
                new XElement("CONTRACTORS", new XElement("CONTRACTOR", new XElement("CONTRACTOR_ID", "7"), new XElement("CONTRACTOR_PROGRAM_ID", dostawca.Guid),
                    new XElement("SHORT_NAME", "DOSTAWCA"), new XElement("FULL_NAME", "Dostawca Sp. z o.o."))).Save(Path.Combine(folder, "contractors.xml"));
                // Both debits quote the same invoice, but only the second, 615.00, equals the
                // payment; 99.00 must not settle it.
                Zapisz(folder, Wyciag(Rachunek, Operacja("DEBIT", "99.00", 5, "Zapłata za FV 12/2024", "7"),
                    Operacja("DEBIT", "615.00", 6, "Zapłata za FV 12/2024", "7")));

                ImportBezOkna(enova);

                // The second payment is the 615 one: it gets the supplier, the supplier gets
                // dravevan_saldeo_kontrahent_id 7, and a single settlement leaves the payment
                // fully settled.
                var wyplata = Zaplaty(enova)[1];
                Assert.Same(dostawca, wyplata.Podmiot);
                Assert.Equal("7", dostawca.Features["dravevan_saldeo_kontrahent_id"]);
                var rozliczenie = kasa.RozliczeniaSP.Rows.Cast<RozliczenieSP>().Single();
                Assert.Equal((platnosc, wyplata), (rozliczenie.Platnosc, rozliczenie.Zaplata));
                Assert.Equal(StanRozliczenia.Całkowite, platnosc.StanRozliczenia);
            }
        }
    
        // "Import dokumentów, faktur i wyciągów": ImportBezOknaWorker.Start za CheckAddinLicence
        [Fact]
        public void ImportWszystkiego_PrzerwanyPrzyDokumentach_NicWiecejNieWysyla()
        {
            using (var log = new Log())
            {
                var enova = new Enova("OdpowiedzSaldeo=1");

                // Without a Pulpit the combined import stops at the documents step and returns
                // "Operacja przerwana".
                Assert.Equal("Operacja przerwana", new Import(enova.Kontekst).StartImport(enova.Kontekst, enova.Sesja, TypImportu.wszystko, new DokParam(enova.Kontekst)).Text);

                // The port search is logged once, so no later step retries after the document step
                // fails.
                Assert.Single(Regex.Matches(log.ToString(), "wyszukiwaniu portów"));
            }
        }

        [Fact]
        public void ImportWszystkiego_TakWysylaNowychKontrahentow()
        {
            using (var pulpit = new Pulpit())
            {
                // One cost document is prepared, then invoices.xml and a statement are added to
                // the same company folder, so one wszystko run covers all three.
                var enova = TestyDokumentow.Przygotuj(pulpit, "documents.xml",
                    "<DOCUMENTS>" + TestyDokumentow.Dokument("101", "FZ/1", "INVOICE_COST", "11", TestyDokumentow.Pozycja("100.00", "23.00", "23")) + "</DOCUMENTS>");
                string folder = Path.Combine(pulpit.Konto, "1");
                // The invoice names contractor 12, while the statement operation below names 11.
                File.WriteAllText(Path.Combine(folder, "invoices.xml"), "<INVOICES><INVOICE><INVOICE_ID>501</INVOICE_ID><NUMBER>FV/5</NUMBER>" +
                    "<ISSUE_DATE>2026-11-05</ISSUE_DATE><SUM>123.00</SUM><CONTRACTOR><CONTRACTOR_ID>12</CONTRACTOR_ID></CONTRACTOR><ITEMS>" +
                    TestyDokumentow.Pozycja("100.00", "23.00", "23") + "</ITEMS></INVOICE></INVOICES>");
                Ewidencja(enova, "BANK", Rachunek);
                // The operation's payment must be assigned to the contractor newly created by the
                // import, found by EuVAT.
                Zapisz(folder, Wyciag(Rachunek, Operacja("DEBIT", "1000.00", 6, "Zapłata FZ/1", "11")));

                var wynik = new Import(enova.Kontekst).StartImport(enova.Kontekst, enova.Sesja, TypImportu.wszystko, new DokParam(enova.Kontekst));

                Assert.Contains("Ilość zaimportowanych dokumentów zakupu: 1", wynik.Text);
                Assert.Contains("Ilość zaimportowanych faktur: 1", wynik.Text);
                // Exactly one new contractor is counted across the whole run.
                Assert.Contains("Ilość nowych kontrahentów: 1", wynik.Text);
                var nowy = CRMModule.GetInstance(enova.Sesja).Kontrahenci.WgEuVAT["5213017228"].Cast<Kontrahent>().Single();
                Assert.Same(nowy, Zaplaty(enova).Single().Podmiot);

                // The Yes handler sends new contractors; contractors.xml must then hold id 11
                // linked to the new contractor's Guid.
                wynik.YesHandler();

                var wyslany = pulpit.Pozycje(@"1/contractors.xml", "CONTRACTOR").Single(k => (string)k.Element("CONTRACTOR_ID") == "11");
                Assert.Equal(nowy.Guid.ToString(), (string)wyslany.Element("CONTRACTOR_PROGRAM_ID"));
            }
        }
    }
}
