/*
 * Turns Saldeo documents into enova records. Dodaj_ewidencje builds a VAT register entry of
 * whatever kind the caller supplies (purchase, sale, or an import invoice from AddDocuments), and
 * Dodaj_zakup_pozycje builds a ZK trade document with goods lines. Both first resolve the
 * contractor through Kontrahent_dokumentu and gather VAT lines or goods before opening a
 * transaction. They then add rows inside session.Logout(true), commit and call session.Save. They
 * return 1 on success; an exception is caught and turned into 0 by Nie_dodano, which appends the
 * reason to the shared field wynik.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Soneta.Business;
using Soneta.Core;
using Soneta.CRM;
using Soneta.EwidencjaVat;
using Soneta.Handel;
using Soneta.Kasa;
using Soneta.Ksiega;
using Soneta.Towary;
using Soneta.Types;
using TeldaRia.Configuration;
using dalreFen;

namespace TeldaRia.Classes
{
    public partial class Obsluga
    {
        /// <summary>
        /// The purchase and sale wrappers pass the instance's dokpar field, while AddDocuments
        /// passes its own parameters.
        /// </summary>
        private int Dodaj_zakup(DOCUMENT dok, Session session, List<CONTRACTOR> kontrahenci)
        {
            return Dodaj_ewidencje(new ZakupEwidencja(), dok, session, kontrahenci, dokpar);
        }

        private int Dodaj_sprzedaz(Dok_fv_base dok, Session session, List<CONTRACTOR> kontrahenci)
        {
            return Dodaj_ewidencje(new SprzedazEwidencja(), dok, session, kontrahenci, dokpar);
        }

        /// <summary>
        /// Dodaje dokument Saldeo do ewidencji VAT enova wg parametrów importu. Zwraca 1 gdy dodany, 0 gdy nie (przyczyna w wynik).
        /// </summary>
        internal int Dodaj_ewidencje(HandlowyEwidencja ewidencja, Dok_fv_base dok, Session session, List<CONTRACTOR> kontrahenci, DokParam dpar)
        {
            // dok must be a DOCUMENT or a quaveVik.INVOICE. Any other type fails this cast before
            // the try, so the caller gets the exception instead of 0.
            string saldeo_id = dok is DOCUMENT ? ((DOCUMENT)dok).DOCUMENT_ID : ((quaveVik.INVOICE)dok).INVOICE_ID;
            try
            {
                CoreModule core = CoreModule.GetInstance(session);
                EwidencjaVatModule vatm = EwidencjaVatModule.GetInstance(session);
                Kontrahent kontrahent = Kontrahent_dokumentu(dok, session, kontrahenci);
                string waluta = string.IsNullOrEmpty(dok.CURRENCY_ISO4217) ? "PLN" : dok.CURRENCY_ISO4217;
                decimal kurs = Ustal_kurs(waluta, dok.CURRENCY_RATE, dok.CURRENCY_FACTOR);
                // Margin VAT applies only to invoices whose IS_PROFIT_MARGIN is exactly "true";
                // the comparison is case-sensitive, so "True" gives false.
                bool vat_marza = dok is quaveVik.INVOICE && "true".Equals(((quaveVik.INVOICE)dok).IS_PROFIT_MARGIN);

                // pozycje VAT z pozycji dokumentu, a gdy ich brak - z rejestrów VAT
                ewidencja.NumerDokumentu = dok.NUMBER;
                // Items converted from registries carry only rate, net and VAT. With neither items
                // nor registries the list is empty, and the entry gets no VAT elements.
                List<ITEM> pozycje = dok.ITEMS != null && dok.ITEMS.Count > 0 ? dok.ITEMS
                    : (dok.VAT_REGISTRIES ?? new List<VAT_REGISTRY>()).ConvertAll(r => new ITEM() { RATE = r.RATE, NETTO = r.NETTO, VAT = r.VAT });
                List<Pozycja_VAT> elementy_vat = new List<Pozycja_VAT>();
                foreach (ITEM it in pozycje)
                {
                    // A refusal from Kolejny_el_vat returns 0 before any row is added; this method
                    // writes nothing to wynik in that case.
                    if (!Kolejny_el_vat(elementy_vat, it, ewidencja, dok.PROGRAM_PARAMETERS, core, waluta, vatm, kurs, vat_marza))
                        return 0;
                }

                // Commit is reached only when every step below succeeds. An exception leaves the
                // using block without it and goes to the catch.
                using (ITransaction t = session.Logout(true))
                {
                    ewidencja.Podmiot = kontrahent;
                    // Blocked definitions are skipped. Descending order on the bool puts the
                    // definition whose symbol equals dok.REGISTRY first, and the stable sort keeps
                    // view order among the rest. So with no match the first unblocked one is used,
                    // and if all are blocked the result is null.
                    ewidencja.Definicja = core.DefDokumentow.WgTypu[ewidencja.Typ].CreateView().Cast<DefinicjaDokumentu>()
                        .Where(d => !d.Blokada).OrderByDescending(d => d.Symbol == dok.REGISTRY).FirstOrDefault();
                    ewidencja.DataDokumentu = Data(dok.ISSUE_DATE);
                    // A missing sale date falls back to the issue date. The receive date exists
                    // only on DOCUMENT and falls back the same way.
                    ewidencja.DataOperacji = string.IsNullOrEmpty(dok.SALE_DATE) ? ewidencja.DataDokumentu : Data(dok.SALE_DATE);
                    string data_wplywu = dok is DOCUMENT ? ((DOCUMENT)dok).RECEIVE_DATE : null;
                    ewidencja.DataWplywu = string.IsNullOrEmpty(data_wplywu) ? ewidencja.DataDokumentu : Data(data_wplywu);
                    // Any setting other than receive date or issue date selects the operation
                    // date.
                    if (dpar.DataEwidencjiTyp == dataEwidencji.dataWpływu)
                        ewidencja.DataEwidencji = ewidencja.DataWplywu;
                    else if (dpar.DataEwidencjiTyp == dataEwidencji.dataWystawienia)
                        ewidencja.DataEwidencji = ewidencja.DataDokumentu;
                    else
                        ewidencja.DataEwidencji = ewidencja.DataOperacji;
                    ewidencja.Opis = Przypisz_wartosc(dok.DESCRIPTION, 80);
                    if (dpar.Do_nr_dodatkowy)
                        ewidencja.NumerDodatkowy = saldeo_id;
                    core.DokEwidencja.AddRow(ewidencja);
                    // The Saldeo identifier is stored as a feature on the entry, set after the row
                    // is added.
                    ewidencja.Features["dravevan_saldeo_id"] = saldeo_id;

                    foreach (Pozycja_VAT p in elementy_vat)
                    {
                        ElemEwidencjiVAT element = new ElemEwidencjiVAT(ewidencja);
                        vatm.ElemEwidencjiVAT.AddRow(element);
                        element.DefinicjaStawki = p.DefinicjaStawki;
                        element.Netto = p.Netto;
                        element.VAT = p.VAT;
                        // Brutto is assigned only when non-zero. Each optional kind is assigned
                        // only when its _isSet flag is true, so the others keep the element's own
                        // values.
                        if (p.Brutto != 0) element.Brutto = p.Brutto;
                        if (p.rodzaj_isSet) element.Rodzaj = p.Rodzaj;
                        if (p.rodzajSprzedazy_isSet) element.RodzajSprzedazy = p.RodzajSprzedazy;
                        if (p.odliczenia_isSet) element.Odliczenia = p.Odliczenia;
                        if (p.dzialalnosc_isSet) element.Dzialalnosc = p.Dzialalnosc;
                        element.NKUP = p.NKUP_procent;
                        element.KolumnaKPiR = p.kolumna;
                    }

                    if (dok.PROGRAM_PARAMETERS != null && dok.PROGRAM_PARAMETERS.ANALYTICAL_DESCS != null)
                        foreach (ANALYTICAL_DESC opis in dok.PROGRAM_PARAMETERS.ANALYTICAL_DESCS)
                            Dodaj_opis_analityczny(ewidencja, KsiegaModule.GetInstance(session), opis, kurs, waluta);
                    if (dok.PROGRAM_PARAMETERS != null && dok.PROGRAM_PARAMETERS.DOCUMENT_FEATURES != null)
                        Dodaj_cechy(dok.PROGRAM_PARAMETERS.DOCUMENT_FEATURES, ewidencja);

                    // Only purchase entries update the contractor's bank account from the
                    // document.
                    if (ewidencja is ZakupEwidencja)
                        Rachunek_bankowy_kontrahenta(dok, kontrahent, session);
                    if (!dpar.Bez_platnosci)
                        Dodaj_platnosc(ewidencja, dok, kontrahent, waluta, session, dpar);

                    if (dpar.ImportowacObrazyDok && dok is DOCUMENT && ((DOCUMENT)dok).PREVIEWS != null)
                        foreach (DOCUMENT.PREV_URL obraz in ((DOCUMENT)dok).PREVIEWS)
                            Dodaj_link(ewidencja, "Obraz dokumentu", obraz.PREVIEW_URL, session);
                    // The link is the configured prefix followed by the Saldeo id; for example,
                    // Url "X/" with id "123" gives "X/123".
                    if (!string.IsNullOrEmpty(dpar.Url))
                        Dodaj_link(ewidencja, "SaldeoSMART", dpar.Url + saldeo_id, session);

                    // The state is set last, just before commit: Wprowadzony when the parameter
                    // asks for it, otherwise Bufor.
                    ewidencja.Stan = dpar.Wprowadzony ? StanEwidencji.Wprowadzony : StanEwidencji.Bufor;
                    t.Commit();
                }
                // Save runs after the commit. If Save throws, the catch still reports 0 even
                // though the transaction was committed.
                session.Save();
                return 1;
            }
            catch (Exception ex)
            {
                return Nie_dodano(dok, ex);
            }
        }

        private int Nie_dodano(Dok_fv_base dok, Exception ex)
        {
            // wynik accumulates one line per failed document. For example, an empty wynik, number
            // "FV/1" and message "m" give "Dokument FV/1 nie został dodany: m\n".
            wynik = string.Format("{0}Dokument {1} nie został dodany: {2}\n", wynik, dok.NUMBER, ex.Message);
            return 0;
        }

        /// <summary>
        /// Kontrahent enova dokumentu Saldeo, ustalony po synchronizacji kontrahentów.
        /// </summary>
        private Kontrahent Kontrahent_dokumentu(Dok_fv_base dok, Session session, List<CONTRACTOR> kontrahenci)
        {
            // The Saldeo contractor is found in the synchronized list by CONTRACTOR_ID. A document
            // without a contractor, with no match, or where UstalKontrahenta returns null makes
            // the whole import of the document fail.
            CONTRACTOR_BASE saldeo_kontrahent = dok.CONTRACTOR == null ? null : kontrahenci.FirstOrDefault(k => k.CONTRACTOR_ID == dok.CONTRACTOR.CONTRACTOR_ID);
            string info = "";
            Kontrahent kontrahent = saldeo_kontrahent == null ? null : UstalKontrahenta(dok.CONTRACTOR, CRMModule.GetInstance(session), ref saldeo_kontrahent, ref info);
            if (kontrahent == null)
                throw new Exception("nie ustalono kontrahenta dokumentu");
            return kontrahent;
        }

        /// <summary>
        /// Płatność dokumentu: termin z dokumentu, wg umowy (z kontrahenta albo z parametrów) lub data dokumentu.
        /// </summary>
        private void Dodaj_platnosc(DokEwidencji ewidencja, Dok_fv_base dok, Kontrahent kontrahent, string waluta, Session session, DokParam dpar)
        {
            // The amount comes from SUM through Liczba, so an unparsable sum gives a payment of 0.
            // The payment row is added before its due date is set.
            Platnosc platnosc = new Platnosc() { Dokument = ewidencja, Podmiot = kontrahent, NumerDokumentu = dok.NUMBER, Kwota = new Currency(Liczba(dok.SUM), waluta) };
            KasaModule.GetInstance(session).Platnosci.AddRow(platnosc);
            quaveVik.INVOICE faktura = dok as quaveVik.INVOICE;
            // An invoice "according to agreement" is due on the issue date plus the parameter days
            // or the contractor's term. Otherwise PAYMENT_DATE is used, and without it either the
            // issue date itself or the issue date plus the contractor's term. For example, an
            // issue date of the 10th with a term of 14 gives the 24th.
            if (faktura != null && "true".Equals(faktura.ACCORDING_TO_AGREEMENT))
                platnosc.Termin = ewidencja.DataDokumentu.AddDays(dpar.TerminWgUmowy == terminWgUmowy.wgParametrow ? dpar.IloscDniTermPlat : kontrahent.Termin);
            else if (!string.IsNullOrEmpty(dok.PAYMENT_DATE))
                platnosc.Termin = Data(dok.PAYMENT_DATE);
            else
                platnosc.Termin = dpar.Termin_platnosci ? ewidencja.DataDokumentu : ewidencja.DataDokumentu.AddDays(kontrahent.Termin);
        }

        private void Dodaj_link(Row dokument, string nazwa, string link, Session session)
        {
            Attachment zalacznik = new Attachment(dokument) { Name = nazwa, Link = link };
            BusinessModule.GetInstance(session).Attachments.AddRow(zalacznik);
        }

        /// <summary>
        /// An empty or unparsable value gives 0. Replacing '.' with ',' lets "12.50" parse as 12.50
        /// under the pl-PL culture set for the session.
        /// </summary>
        private decimal Liczba(string wartosc)
        {
            decimal liczba = 0;
            if (!string.IsNullOrEmpty(wartosc))
                decimal.TryParse(wartosc.Replace(".", ","), out liczba);
            return liczba;
        }

        /// <summary>
        /// Dokument zakupu towarów i materiałów jako dokument handlowy enova z pozycjami; towary wg kodu.
        /// </summary>
        private int Dodaj_zakup_pozycje(DOCUMENT dok, Session session, ref RESPONSE dokumenty)
        {
            try
            {
                Kontrahent kontrahent = Kontrahent_dokumentu(dok, session, dokumenty.CONTRACTORS);
                HandelModule handel = HandelModule.GetInstance(session);
                CoreModule core = CoreModule.GetInstance(session);
                string waluta = string.IsNullOrEmpty(dok.CURRENCY_ISO4217) ? "PLN" : dok.CURRENCY_ISO4217;
                List<Towar> towary = new List<Towar>();
                // Goods are looked up before the transaction, so a missing code throws before any
                // row is added. A null DOCUMENT_ITEMS gives no lines.
                foreach (DOCUMENT_ITEM pozycja in dok.DOCUMENT_ITEMS ?? new List<DOCUMENT_ITEM>())
                {
                    View v = TowaryModule.GetInstance(session).Towary.CreateView();
                    // Goods are matched on Kod equality, and the first match is used.
                    v.Condition &= new FieldCondition.Equal("Kod", pozycja.CODE);
                    Towar towar = (Towar)v.GetFirst();
                    if (towar == null)
                        throw new Exception("brak towaru o kodzie " + pozycja.CODE);
                    towary.Add(towar);
                }

                using (ITransaction t = session.Logout(true))
                {
                    DokumentHandlowy dokument = new DokumentHandlowy() { Definicja = handel.DefDokHandlowych.WgSymbolu["ZK"], Kontrahent = kontrahent, NumerObcy = dok.NUMBER, Data = Data(dok.ISSUE_DATE) };
                    handel.DokHandlowe.AddRow(dokument);
                    // The index pairs towary[i] with DOCUMENT_ITEMS[i]; this relies on towary
                    // having been filled from the same list in the same order.
                    for (int i = 0; i < towary.Count; i++)
                    {
                        DOCUMENT_ITEM pozycja = dok.DOCUMENT_ITEMS[i];
                        PozycjaDokHandlowego poz = new PozycjaDokHandlowego(dokument);
                        handel.PozycjeDokHan.AddRow(poz);
                        poz.Towar = towary[i];
                        poz.Ilosc = Liczba(pozycja.AMOUNT);
                        poz.Cena = new Currency(Liczba(pozycja.UNIT_VALUE), waluta);
                        poz.WartoscNetto = new Currency(Liczba(pozycja.NETTO), waluta);
                        // The VAT rate is assigned only when the item gives one; otherwise the
                        // line keeps what it got from the goods and definition.
                        if (!string.IsNullOrEmpty(pozycja.RATE))
                            poz.DefinicjaStawki = UstalStawkeVAT(pozycja.RATE, core);
                    }
                    // This uses the instance's dokpar, because this method takes no import
                    // parameters.
                    dokument.Stan = dokpar.Wprowadzony ? StanEwidencji.Wprowadzony : StanEwidencji.Bufor;
                    t.Commit();
                }
                session.Save();
                return 1;
            }
            catch (Exception ex)
            {
                return Nie_dodano(dok, ex);
            }
        }

        /// <summary>
        /// Odczyt samego logu Saldeo Pulpit, gdy nie przyszedł plik odpowiedzi: zgłasza wyjątek z tym, co mówi log.
        /// </summary>
        private void Read_only_log(string path, string plik, ref string komunikat)
        {
            // The whole log file named after the request file is read into komunikat through ref
            // before throwing. The method always throws: a connection message when the log
            // contains ERROR=CONNECTION, otherwise one that quotes the log.
            using (StreamReader reader = new StreamReader(path + plik + ".log"))
                komunikat = reader.ReadToEnd().Trim();
            if (komunikat.Contains("ERROR=CONNECTION"))
                throw new Exception("Błąd połączenia z serwerem Saldeo. Spróbuj później");
            throw new Exception("Nie otrzymano pliku odpowiedzi z Saldeo. Saldeo Pulpit: " + komunikat);
        }

        /// <summary>
        /// Aktualizacja danych kontrahenta z Saldeo - wywoływana tylko przy aktualizowac = true, czego import nie ustawia.
        /// </summary>
        private void Kontrahent_update()
        {
        }
    }
}
