/*
 * Runs the add-in's document and invoice import against a Saldeo Pulpit process and an in-memory
 * enova database, then checks what the import wrote. Each test starts a Pulpit and calls
 * Przygotuj. Przygotuj builds the database with its settings and adds the contractor STALY. It
 * then registers company "1" under the database's CompanyProgramId and writes contractors.xml and
 * the document file into that company's folder. Importuj then calls Import.StartImport the way the
 * UI actions do. The assertions read back the VAT records, VAT elements, payments, attachments or
 * trade documents the import created.
 */
using System;
using System.IO;
using System.Linq;
using Soneta.Business;
using Soneta.Business.UI;
using Soneta.Core;
using Soneta.CRM;
using Soneta.EwidencjaVat;
using Soneta.Handel;
using Soneta.Import;
using Soneta.Kasa;
using Soneta.Towary;
using Soneta.Types;
using TeldaRia.Classes;
using TeldaRia.Forms.Extender;
using Xunit;

namespace Tests
{
    // "Import dokumentów" i "Import faktur": od miejsca za sprawdzeniem licencji, Import.StartImport z DokParam jak w akcjach
    public class TestyDokumentow
    {
        /// <summary>
        /// Holds two contractors. Contractor 11 has a NIP that no contractor in the database has,
        /// so Import_ZakupSprzedazIFakturaImportowa expects it to be added as the one new
        /// contractor. Contractor 12 gives its NIP with dashes, "774-000-14-54", whose digits equal
        /// the EuVAT "7740001454" of STALY from Przygotuj, so documents of contractor 12 are
        /// expected to land on STALY.
        /// </summary>
        internal const string Kontrahenci = "<CONTRACTORS>" +
            "<CONTRACTOR><CONTRACTOR_ID>11</CONTRACTOR_ID><SHORT_NAME>NOWY</SHORT_NAME><FULL_NAME>Nowy Sp. z o.o.</FULL_NAME><VAT_NUMBER>5213017228</VAT_NUMBER><COUNTRY_ISO3166A2>PL</COUNTRY_ISO3166A2></CONTRACTOR>" +
            "<CONTRACTOR><CONTRACTOR_ID>12</CONTRACTOR_ID><SHORT_NAME>STALY</SHORT_NAME><FULL_NAME>Stały</FULL_NAME><VAT_NUMBER>774-000-14-54</VAT_NUMBER></CONTRACTOR></CONTRACTORS>";

        /// <summary>
        /// Builds one ITEM element. parametry is raw XML placed inside the ITEM after RATE, for
        /// example the PROGRAM_PARAMETERS of a half-deductible item.
        /// </summary>
        internal static string Pozycja(string netto, string vat, string stawka, string parametry = "") =>
            $"<ITEM><NETTO>{netto}</NETTO><VAT>{vat}</VAT><RATE>{stawka}</RATE>{parametry}</ITEM>";

        /// <summary>
        /// Every document gets the same dates and sum: issue 2026-11-05, sale 2026-11-03, receive
        /// 2026-11-07 and SUM 1000.00. The tests use these to check which date becomes the record
        /// date and how large the payment is. reszta is raw XML appended after ITEMS, and nazwaTypu
        /// becomes DOCUMENT_TYPE/NAME.
        /// </summary>
        internal static string Dokument(string id, string numer, string typ, string kontrahent, string pozycje, string reszta = "", string nazwaTypu = "Faktura") =>
            $"<DOCUMENT><DOCUMENT_ID>{id}</DOCUMENT_ID><NUMBER>{numer}</NUMBER><ISSUE_DATE>2026-11-05</ISSUE_DATE><SALE_DATE>2026-11-03</SALE_DATE>" +
            $"<RECEIVE_DATE>2026-11-07</RECEIVE_DATE><SUM>1000.00</SUM><DOCUMENT_TYPE><TYPE>{typ}</TYPE><NAME>{nazwaTypu}</NAME></DOCUMENT_TYPE>" +
            $"<CONTRACTOR><CONTRACTOR_ID>{kontrahent}</CONTRACTOR_ID></CONTRACTOR><ITEMS>{pozycje}</ITEMS>{reszta}</DOCUMENT>";

        /// <summary>Baza z kontrahentem STALY (NIP jak w Saldeo) i konto z podanymi dokumentami/fakturami.</summary>
        internal static Enova Przygotuj(Pulpit pulpit, string plik, string zawartosc, params string[] ustawienia)
        {
            // "OdpowiedzSaldeo=1" goes first and the test's own settings follow. Enova.Ustaw
            // writes them in order, so a test entry with the same name would replace it.
            var enova = new Enova(new[] { "OdpowiedzSaldeo=1" }.Concat(ustawienia).ToArray());
            CRMModule.GetInstance(enova.Sesja).Kontrahenci.AddRow(new Kontrahent { Kod = "STALY", Nazwa = "Stały", EuVAT = "7740001454", Termin = 7 });
            // The company is registered with this database's CompanyProgramId so that the add-in
            // finds its folder on the Pulpit account. The files below must be in that folder
            // before Importuj runs.
            string folder = pulpit.DodajFirme("1", enova.CompanyProgramId);
            File.WriteAllText(Path.Combine(folder, "contractors.xml"), Kontrahenci);
            File.WriteAllText(Path.Combine(folder, plik), zawartosc);
            return enova;
        }

        /// <summary>
        /// With no DokParam given, a fresh one is built from the context.
        /// ImportFaktur_TerminWgUmowyZParametrow passes its own, filled from the worker's settings.
        /// </summary>
        internal static MessageBoxInformation Importuj(Enova enova, TypImportu typ, DokParam dpar = null) =>
            new Import(enova.Kontekst).StartImport(enova.Kontekst, enova.Sesja, typ, dpar ?? new DokParam(enova.Kontekst));

        /// <summary>
        /// Returns null when no record has that number. SingleOrDefault throws if two records share
        /// the number, so each test uses distinct document numbers.
        /// </summary>
        internal static T Dok<T>(Enova enova, string numer) where T : DokEwidencji =>
            CoreModule.GetInstance(enova.Sesja).DokEwidencja.CreateView().OfType<T>().SingleOrDefault(d => d.NumerDokumentu == numer);

        /// <summary>
        /// Returns { net total, VAT total } over the VAT elements with the given rate code. For
        /// FZ/1 at "23%" the items 100.00/23.00 and 200.00/46.00 give { 300, 69 }.
        /// </summary>
        static decimal[] Vat(HandlowyEwidencja dok, string stawka) =>
            new[] { dok.ElementyVAT.Cast<ElemEwidencjiVAT>().Where(e => e.DefinicjaStawki.Kod == stawka).Sum(e => e.Netto.Value),
                    dok.ElementyVAT.Cast<ElemEwidencjiVAT>().Where(e => e.DefinicjaStawki.Kod == stawka).Sum(e => e.VAT.Value) };

        /// <summary>
        /// Scans every payment in the Kasa module and keeps those whose Dokument is the given
        /// record.
        /// </summary>
        static Platnosc[] Platnosci(Enova enova, Row dok) => KasaModule.GetInstance(enova.Sesja).Platnosci.Cast<Platnosc>().Where(p => p.Dokument == dok).ToArray();

        [Fact]
        public void Import_ZakupSprzedazIFakturaImportowa()
        {
            using (var pulpit = new Pulpit())
            {
                // Marks one item as half deductible. It is used on the 200.00 net item below.
                string polowa = "<PROGRAM_PARAMETERS><VAT_DEDUCTION_TYPE>PARTIAL_50</VAT_DEDUCTION_TYPE></PROGRAM_PARAMETERS>";
                var enova = Przygotuj(pulpit, "documents.xml", "<DOCUMENTS>" +
                    Dokument("101", "FZ/1", "INVOICE_COST", "11", Pozycja("100.00", "23.00", "23") + Pozycja("50.00", "4.00", "8") + Pozycja("200.00", "46.00", "23", polowa) +
                        "<ITEM><GROSS>100.00</GROSS><RATE>-</RATE></ITEM><ITEM><GROSS>50.00</GROSS><RATE>-</RATE></ITEM>",
                        "<PAYMENT_DATE>2026-11-19</PAYMENT_DATE>") +
                    Dokument("102", "FS/1", "INVOICE_SALES", "12", Pozycja("100.00", "23.00", "23"), "<CURRENCY_ISO4217>EUR</CURRENCY_ISO4217><CURRENCY_RATE>4.30</CURRENCY_RATE>") +
                    Dokument("103", "FI/1", "INVOICE_COST", "12", Pozycja("500.00", "0.00", "0"), "", "Faktura importowa - enova") + "</DOCUMENTS>");

                // Runs the import with the default DokParam built from the settings given to
                // Przygotuj.
                var wynik = Importuj(enova, TypImportu.dokumenty);

                Assert.Contains("Ilość zaimportowanych dokumentów zakupu: 1", wynik.Text);
                Assert.Contains("Ilość zaimportowanych dokumentów sprzedaży: 1", wynik.Text);
                // This message has no space after the colon, unlike the others. Assert.Contains
                // needs the exact text.
                Assert.Contains("Ilość zaimportowanych Faktur importowych:1", wynik.Text);
                Assert.Contains("Ilość nowych kontrahentów: 1", wynik.Text);

                var zakup = Dok<ZakupEwidencja>(enova, "FZ/1");
                // The 23% totals still include the whole 200.00/46.00 half-deductible item. The
                // assertion on the element with OdliczeniaVAT.Nieodliczany below expects 100, half
                // of that item's net, in a separate element.
                Assert.Equal(new[] { 300m, 69m }, Vat(zakup, "23%"));
                Assert.Equal(new[] { 50m, 4m }, Vat(zakup, "8%"));
                // The two GROSS-only items with rate "-" (100.00 and 50.00) are expected as a
                // single element with a gross of 150.
                Assert.Equal(150m, zakup.ElementyVAT.Cast<ElemEwidencjiVAT>().Single(e => e.DefinicjaStawki.Kod == "-").Brutto.Value);
                var nieodliczany = zakup.ElementyVAT.Cast<ElemEwidencjiVAT>().Single(e => e.Odliczenia == OdliczeniaVAT.Nieodliczany);
                Assert.Equal(100m, nieodliczany.Netto.Value);
                Assert.Equal("5213017228", ((Kontrahent)zakup.Podmiot).EuVAT);
                // With no DataEwidencjiTyp setting, the record date is expected to be
                // RECEIVE_DATE, 2026-11-07.
                Assert.Equal(new Date(2026, 11, 7), zakup.DataEwidencji);
                Assert.Equal(StanEwidencji.Bufor, zakup.Stan);
                Assert.Equal("101", zakup.NumerDodatkowy);
                // DOCUMENT_ID 101 is expected both as the additional number and in the feature
                // "dravevan_saldeo_id".
                Assert.Equal("101", zakup.Features["dravevan_saldeo_id"]);
                // The payment term comes from PAYMENT_DATE, and the amount comes from SUM
                // (1000.00), not from the item totals.
                Assert.Equal(new Date(2026, 11, 19), Platnosci(enova, zakup).Single().Termin);
                Assert.Equal(1000m, Platnosci(enova, zakup).Single().Kwota.Value);

                var sprzedaz = Dok<SprzedazEwidencja>(enova, "FS/1");
                Assert.Equal("STALY", ((Kontrahent)sprzedaz.Podmiot).Kod);
                // FS/1 is in EUR at rate 4.30. 100.00 × 4.30 = 430 net and 23.00 × 4.30 = 98.9 VAT
                // are expected in the record.
                Assert.Equal(new[] { 430m, 98.9m }, Vat(sprzedaz, "23%"));
                // The document type name "Faktura importowa - enova" is what separates FI/1 from
                // FZ/1. Both have type INVOICE_COST, yet FI/1 is expected as a
                // FakturaImportowaEwidencja.
                Assert.NotNull(Dok<FakturaImportowaEwidencja>(enova, "FI/1"));
            }
        }

        [Fact]
        public void Import_UstawieniaDokumentu()
        {
            using (var pulpit = new Pulpit())
            {
                // Every setting here changes a default asserted in the first test.
                // StatusWprowadzony gives the state Wprowadzony.
                // NumerZSaldeoJakoNumerDodatkowy=false leaves NumerDodatkowy empty. UsunPlatnosc
                // leaves no payment. DataEwidencjiTyp=2 picks SALE_DATE. ImportowacObrazyDok
                // together with Url adds attachments.
                var enova = Przygotuj(pulpit, "documents.xml", "<DOCUMENTS>" + Dokument("201", "FZ/2", "INVOICE_MATERIAL", "12", Pozycja("10.00", "2.30", "23"),
                        "<PREVIEWS><PREVIEW_URL>https://saldeo.example/obraz/201</PREVIEW_URL></PREVIEWS>") + "</DOCUMENTS>",
                    "StatusWprowadzony=true", "NumerZSaldeoJakoNumerDodatkowy=false", "UsunPlatnosc=true", "DataEwidencjiTyp=2",
                    "ImportowacObrazyDok=true", "Url=https://saldeo.example/dok/");

                Importuj(enova, TypImportu.dokumenty);

                var zakup = Dok<ZakupEwidencja>(enova, "FZ/2");
                Assert.Equal(StanEwidencji.Wprowadzony, zakup.Stan);
                Assert.Equal("", zakup.NumerDodatkowy);
                Assert.Equal(new Date(2026, 11, 3), zakup.DataEwidencji);
                Assert.Empty(Platnosci(enova, zakup));
                // Assert.Equal compares the sequences in order. The PREVIEW_URL attachment is
                // expected first, then the setting Url followed by DOCUMENT_ID 201.
                Assert.Equal(new[] { "https://saldeo.example/obraz/201", "https://saldeo.example/dok/201" },
                    BusinessModule.GetInstance(enova.Sesja).Attachments.Cast<Attachment>().Where(a => a.Parent == zakup).Select(a => a.Link));
            }
        }

        [Fact]
        public void Import_TowaryIMaterialyJakoDokumentHandlowy()
        {
            using (var pulpit = new Pulpit())
            {
                // The goods positions go in DOCUMENT_ITEMS, passed as reszta, while ITEMS stays
                // empty.
                string pozycje = "<DOCUMENT_ITEMS><DOCUMENT_ITEM><CODE>T1</CODE><AMOUNT>2</AMOUNT><UNIT_VALUE>10.00</UNIT_VALUE><NETTO>20.00</NETTO><RATE>23</RATE></DOCUMENT_ITEM>" +
                    "<DOCUMENT_ITEM><CODE>T2</CODE><AMOUNT>1</AMOUNT><UNIT_VALUE>5.00</UNIT_VALUE><NETTO>5.00</NETTO><RATE>8</RATE></DOCUMENT_ITEM></DOCUMENT_ITEMS>";
                // Document 302 has only an id and a number. The count and the Single() below
                // expect it not to become a trade document, while FZ/3 still imports.
                var enova = Przygotuj(pulpit, "documents.xml", "<DOCUMENTS>" + Dokument("301", "FZ/3", "INVOICE_MATERIAL", "12", "", pozycje) +
                    "<DOCUMENT><DOCUMENT_ID>302</DOCUMENT_ID><NUMBER>BEZ/TYPU</NUMBER></DOCUMENT></DOCUMENTS>",
                    "TowaryMaterialyDoHandlu=true");
                // The goods are added after Przygotuj but before the import, so the positions can
                // be matched to T1 and T2 by CODE.
                foreach (var kod in new[] { "T1", "T2" })
                    TowaryModule.GetInstance(enova.Sesja).Towary.AddRow(new Towar { Kod = kod, Nazwa = "Towar " + kod });

                Assert.Contains("Ilość zaimportowanych dokumentów zakupu towarów i materiałów: 1", Importuj(enova, TypImportu.dokumenty).Text);

                var dok = HandelModule.GetInstance(enova.Sesja).DokHandlowe.Cast<DokumentHandlowy>().Single();
                // With TowaryMaterialyDoHandlu=true, INVOICE_MATERIAL is expected as a trade
                // document with definition "ZK", carrying the Saldeo number as NumerObcy.
                Assert.Equal(("FZ/3", "ZK"), (dok.NumerObcy, dok.Definicja.Symbol));
                // Each position is formatted as code:quantity:net with no decimals. "T1:2:20"
                // means 2 units at 10.00, giving 20.00 net.
                Assert.Equal(new[] { "T1:2:20", "T2:1:5" }, dok.Pozycje.Cast<PozycjaDokHandlowego>().Select(p => $"{p.Towar.Kod}:{p.Ilosc:0}:{p.WartoscNetto.Value:0}"));
            }
        }

        [Fact]
        public void Import_StawkaKtorejNieMaWEnova()
        {
            using (var pulpit = new Pulpit())
            {
                // Neither rate "7" nor "oo" exists as a VAT rate in the database.
                var enova = Przygotuj(pulpit, "documents.xml", "<DOCUMENTS>" + Dokument("401", "FZ/4", "INVOICE_COST", "12", Pozycja("10.00", "0.70", "7")) +
                    Dokument("402", "FZ/5", "INVOICE_COST", "12", Pozycja("10.00", "0.00", "oo")) + "</DOCUMENTS>");

                // The import is expected to throw an exception of exactly type Exception, because
                // xUnit's Assert.Throws does not accept subclasses.
                var ex = Assert.Throws<Exception>(() => Importuj(enova, TypImportu.dokumenty));

                // The one message names both missing rates, and neither document is saved.
                Assert.Contains("W Enova nie ma stawki: 7", ex.Message);
                Assert.Null(Dok<ZakupEwidencja>(enova, "FZ/4"));
                Assert.Contains("W Enova nie ma stawki: oo", ex.Message);
                Assert.Null(Dok<ZakupEwidencja>(enova, "FZ/5"));
            }
        }

        [Fact]
        public void ImportFaktur_TerminWgUmowyZParametrow()
        {
            using (var pulpit = new Pulpit())
            {
                // Only ISSUE_DATE is given, and ACCORDING_TO_AGREEMENT is true. With
                // TerninPlatWgUmowy=1 and IloscDniTermPlat=14, the term is expected to be
                // 2026-11-05 + 14 days = 2026-11-19.
                var enova = Przygotuj(pulpit, "invoices.xml", "<INVOICES><INVOICE><INVOICE_ID>501</INVOICE_ID><NUMBER>FV/5</NUMBER><ISSUE_DATE>2026-11-05</ISSUE_DATE>" +
                    "<SUM>123.00</SUM><ACCORDING_TO_AGREEMENT>true</ACCORDING_TO_AGREEMENT><IS_NO_VAT>false</IS_NO_VAT><CONTRACTOR><CONTRACTOR_ID>12</CONTRACTOR_ID></CONTRACTOR>" +
                    "<ITEMS>" + Pozycja("100.00", "23.00", "23") + "</ITEMS></INVOICE></INVOICES>", "TerninPlatWgUmowy=1", "IloscDniTermPlat=14");
                // The worker's parameters read the settings given to Przygotuj. The DokParam below
                // copies them field by field.
                var p = new ImportFakturWorkerParams(enova.Kontekst);
                // DokParam tak, jak buduje go ImportFakturWorker.Start
                var dpar = new DokParam(enova.Kontekst)
                {
                    Oczekiwanie = p.OdpowiedzSaldeo, Wprowadzony = p.StatusWprowadzony, Kod_generuje_enova = p.KodKontrahentaGenerowanyWGEnova,
                    Do_nr_dodatkowy = p.NumerZSaldeoJakoNumerDodatkowy, Bez_platnosci = p.UsunPlatnosc, Termin_platnosci = p.TerminPlatnosciDataDokumentu,
                    ImportowacObrazyDok = false, TerminWgUmowy = p.TerninPlatWgUmowy, IloscDniTermPlat = p.IloscDniTermPlat, Url = p.Url, DataEwidencjiTyp = p.DataEwidencjiTyp,
                };

                Assert.Contains("Ilość zaimportowanych faktur: 1", Importuj(enova, TypImportu.faktury, dpar).Text);

                var sprzedaz = Dok<SprzedazEwidencja>(enova, "FV/5");
                Assert.Equal(new[] { 100m, 23m }, Vat(sprzedaz, "23%"));
                Assert.Equal(new Date(2026, 11, 19), Platnosci(enova, sprzedaz).Single().Termin);

                // baza, której firmy nie ma na koncie: błąd Saldeo, a nie "brak faktur"
                var obca = new Enova("OdpowiedzSaldeo=1");
                // obca is made without Przygotuj, so nothing is registered or written for it.
                Assert.Contains("Firmy brak w Saldeo", Assert.Throws<Exception>(() => Importuj(obca, TypImportu.faktury)).Message);
            }
        }
    }
}
