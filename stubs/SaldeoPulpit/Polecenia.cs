// Stand-in for Saldeo Pulpit (the desktop program the add-in talks to) and the SaldeoSMART account behind it,
// which cannot be had here. Own code: every answer is computed from the account folder and the request.
//
// Obsługa poleceń wskazujących plik zapytania. Każde zwraca korzeń odpowiedzi <RESPONSE> (bez przestrzeni nazw),
// w którym STATUS jest zawsze pierwszym elementem.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SaldeoPulpit
{
    sealed class Polecenia
    {
        readonly Konto konto;
        public Polecenia(Konto konto) { this.konto = konto; }

        public bool Zalogowany() => Directory.Exists(konto.Folder);

        /// <summary>Dane przechowywane przez konto dla firmy: plik, korzeń/lista, element, klucz scalania.</summary>
        sealed class Zbior
        {
            public string Plik, Lista, Pozycja, Klucz;
            public Zbior(string plik, string lista, string pozycja, string klucz = null)
            { Plik = plik; Lista = lista; Pozycja = pozycja; Klucz = klucz; }
        }

        static readonly Zbior Dokumenty = new Zbior("documents.xml", "DOCUMENTS", "DOCUMENT");
        static readonly Zbior Faktury = new Zbior("invoices.xml", "INVOICES", "INVOICE");
        static readonly Zbior Wyciagi = new Zbior("bank_statements.xml", "BANK_STATEMENTS", "BANK_STATEMENT");
        static readonly Zbior Kontrahenci = new Zbior("contractors.xml", "CONTRACTORS", "CONTRACTOR");
        static readonly Zbior SynchDok = new Zbior("document_syncs.xml", "DOCUMENT_SYNCS", "DOCUMENT_SYNC", "SALDEO_ID");
        static readonly Zbior Rejestry = new Zbior("registers.xml", "REGISTERS", "REGISTER", "REGISTER_PROGRAM_ID");
        static readonly Zbior FormyPlatnosci = new Zbior("payment_methods.xml", "PAYMENT_METHODS", "PAYMENT_METHOD", "PAYMENT_METHOD_PROGRAM_ID");

        public XElement Wykonaj(Polecenie p)
        {
            try
            {
                switch (p.Nazwa)
                {
                    case "READ_COMPANIES_FILE": return ListaFirm(p, konto.Firmy());
                    case "SEND_COMPANY_FILE": return DodajFirmy(p);
                    case "SEND_MERGE_COMPANIES_FILE": return ScalFirmy(p);
                    case "SEND_CONTRACTOR_FILE": return ScalKontrahentow(p, Firma(p));
                    case "READ_DOCUMENTS_FILE": return Wydaj(p, Firma(p), Dokumenty);
                    case "READ_INVOICES_FILE": return Wydaj(p, Firma(p), Faktury);
                    case "READ_BANK_STATEMENTS_FILE": return Wydaj(p, Firma(p), Wyciagi);
                    case "SEND_MERGE_DOCUMENT_SYNC_FILE": return Przechowaj(p, Firma(p), SynchDok);
                    case "SEND_MERGE_REGISTER_FILE": return Przechowaj(p, Firma(p), Rejestry);
                    case "SEND_MERGE_PAYMENT_METHOD_FILE": return Przechowaj(p, Firma(p), FormyPlatnosci);
                    default: throw new BladSaldeo("unsupported command " + p.Nazwa);
                }
            }
            catch (BladSaldeo e) { return Blad(e.Message, e.Kod); }
            catch (Exception e) { return Blad($"{p.Nazwa} failed: {e.Message}"); }
        }

        static XElement Blad(string komunikat, string kod = null) => new XElement("RESPONSE",
            new XElement("STATUS", "ERROR"),
            kod == null ? null : new XElement("ERROR_CODE", kod),
            new XElement("ERROR_MESSAGE", komunikat));

        static XElement Ok(params object[] tresc) => new XElement("RESPONSE", new XElement("STATUS", "OK"), tresc);

        static XElement Metainf(Polecenie p) => new XElement("METAINF",
            new XElement("TIMESTAMP", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)),
            new XElement("OPERATION", p.Nazwa),
            p.Parametr("version") is string v && v.Length > 0 ? new XElement("VERSION", v) : null);

        XElement Firma(Polecenie p) => konto.Firma(p.Parametr("COMPANY_PROGRAM_ID"));

        /// <summary>Korzeń pliku zapytania (bez przestrzeni nazw); nieczytelny plik = błąd w odpowiedzi.</summary>
        static XElement Zapytanie(Polecenie p)
        {
            try { return Xml.Wczytaj(p.Wartosc) ?? throw new BladSaldeo("Request file " + p.Wartosc + " does not exist"); }
            catch (BladSaldeo) { throw; }
            catch (Exception e) { throw new BladSaldeo("Cannot read request file " + p.Wartosc + ": " + e.Message); }
        }

        static List<XElement> PozycjeZapytania(Polecenie p, string lista, string pozycja)
        {
            var pozycje = Xml.Pozycje(Zapytanie(p), lista, pozycja);
            if (pozycje.Count == 0) throw new BladSaldeo($"Request file contains no {lista}/{pozycja}");
            return pozycje;
        }

        // ---------------------------------------------------------------- firmy

        static XElement ListaFirm(Polecenie p, IEnumerable<XElement> firmy)
            => Ok(Metainf(p), new XElement("COMPANIES", firmy.Select(f => new XElement(f))));

        XElement DodajFirmy(Polecenie p)
        {
            var nowe = PozycjeZapytania(p, "COMPANIES", "COMPANY");
            var firmy = konto.Firmy();
            var zajete = new HashSet<string>(firmy.Select(f => Xml.Pole(f, "COMPANY_PROGRAM_ID")).Where(s => s.Length > 0));
            foreach (var f in nowe)
            {
                string pid = Xml.Pole(f, "COMPANY_PROGRAM_ID");
                if (pid.Length > 0 && !zajete.Add(pid))
                    throw new BladSaldeo($"Company with companyProgramId {pid} already exists");
            }
            foreach (var f in nowe)
            {
                Xml.Ustaw(f, "COMPANY_ID", Xml.NastepnyId(firmy, "COMPANY_ID"));
                firmy.Add(f);
                Directory.CreateDirectory(konto.FolderFirmy(f));
            }
            konto.ZapiszFirmy(firmy);
            return ListaFirm(p, nowe);
        }

        XElement ScalFirmy(Polecenie p)
        {
            var zmiany = PozycjeZapytania(p, "COMPANIES", "COMPANY");
            var firmy = konto.Firmy();
            var wynik = new List<XElement>();
            foreach (var z in zmiany)
            {
                string id = Xml.Pole(z, "COMPANY_ID"), pid = Xml.Pole(z, "COMPANY_PROGRAM_ID");
                var firma = firmy.FirstOrDefault(f => id.Length > 0 && Xml.Pole(f, "COMPANY_ID") == id)
                    ?? throw new BladSaldeo($"Company with companyId {id} does not exist");
                if (pid.Length == 0)
                    throw new BladSaldeo($"COMPANY_PROGRAM_ID for company {id} is empty");
                var inna = firmy.FirstOrDefault(f => f != firma && Xml.Pole(f, "COMPANY_PROGRAM_ID") == pid);
                if (inna != null)
                    throw new BladSaldeo($"Company with companyProgramId {pid} already exists (companyId {Xml.Pole(inna, "COMPANY_ID")})");
                Xml.Ustaw(firma, "COMPANY_PROGRAM_ID", pid);
                if (!wynik.Contains(firma)) wynik.Add(firma);
            }
            konto.ZapiszFirmy(firmy);
            return ListaFirm(p, wynik);
        }

        // ---------------------------------------------------------------- kontrahenci

        static string Nip(XElement k) => new string(Xml.Pole(k, "VAT_NUMBER").Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();

        XElement ScalKontrahentow(Polecenie p, XElement firma)
        {
            var nadeslani = PozycjeZapytania(p, Kontrahenci.Lista, Kontrahenci.Pozycja);
            string plik = konto.PlikFirmy(firma, Kontrahenci.Plik);
            var zapisani = Xml.Pozycje(Xml.Wczytaj(plik), Kontrahenci.Lista, Kontrahenci.Pozycja);
            var wyniki = new XElement("CONTRACTORS");

            foreach (var k in nadeslani)
            {
                string pid = Xml.Pole(k, "CONTRACTOR_PROGRAM_ID");
                string sid = Xml.Pole(k, "CONTRACTOR_ID");
                // znany po identyfikatorze programu, a gdy go nie ma na koncie - po identyfikatorze Saldeo z pliku
                var znany = (pid.Length == 0 ? null : zapisani.FirstOrDefault(z => Xml.Pole(z, "CONTRACTOR_PROGRAM_ID") == pid))
                    ?? (sid.Length == 0 ? null : zapisani.FirstOrDefault(z => Xml.Pole(z, "CONTRACTOR_ID") == sid));
                var wynik = new XElement("CONTRACTOR",
                    new XElement("CONTRACTOR_PROGRAM_ID", pid),
                    new XElement("CONTRACTOR_ID", Xml.Pole(znany, "CONTRACTOR_ID")));
                wyniki.Add(wynik);

                var braki = new[] { "CONTRACTOR_PROGRAM_ID", "SHORT_NAME", "FULL_NAME" }.Where(n => Xml.Pole(k, n).Length == 0).ToList();
                string nip = Nip(k);
                var konflikt = nip.Length == 0 ? null
                    : zapisani.FirstOrDefault(z => z != znany && Xml.Pole(z, "CONTRACTOR_PROGRAM_ID") != pid && Nip(z) == nip);

                if (braki.Count > 0)
                {
                    wynik.Add(new XElement("STATUS", "NOT_VALID"), braki.Select(n => new XElement("MESSAGE", n + " is required")));
                }
                else if (konflikt != null)
                {
                    wynik.Add(new XElement("STATUS", "CONFLICT"), new XElement("STATUS_MESSAGE",
                        $"Contractor {Xml.Pole(konflikt, "SHORT_NAME")} (CONTRACTOR_ID {Xml.Pole(konflikt, "CONTRACTOR_ID")}) has the same VAT_NUMBER {Xml.Pole(k, "VAT_NUMBER")}"));
                }
                else
                {
                    string id = znany != null ? Xml.Pole(znany, "CONTRACTOR_ID") : Xml.NastepnyId(zapisani, "CONTRACTOR_ID");
                    var nowy = new XElement(k);
                    Xml.Ustaw(nowy, "CONTRACTOR_ID", id);
                    if (znany != null) zapisani[zapisani.IndexOf(znany)] = nowy;
                    else zapisani.Add(nowy);
                    wynik.Element("CONTRACTOR_ID").Value = id;
                    wynik.Add(new XElement("STATUS", znany != null ? "MERGED" : "CREATED"));
                }
            }
            Xml.ZapiszListe(plik, Kontrahenci.Lista, zapisani);
            return Ok(wyniki);
        }

        // ---------------------------------------------------------------- dokumenty, faktury, wyciągi

        /// <summary>Przechowywane pozycje firmy wraz z kontrahentami, których dotyczą (po CONTRACTOR_ID lub CONTRACTOR_PROGRAM_ID).</summary>
        XElement Wydaj(Polecenie p, XElement firma, Zbior zbior)
        {
            var pozycje = Xml.Pozycje(Xml.Wczytaj(konto.PlikFirmy(firma, zbior.Plik)), zbior.Lista, zbior.Pozycja);
            var zapisani = Xml.Pozycje(Xml.Wczytaj(konto.PlikFirmy(firma, Kontrahenci.Plik)), Kontrahenci.Lista, Kontrahenci.Pozycja);
            var wskazani = new List<XElement>();
            foreach (var odwolanie in pozycje.SelectMany(d => d.Descendants("CONTRACTOR")))
            {
                string id = Xml.Pole(odwolanie, "CONTRACTOR_ID"), pid = Xml.Pole(odwolanie, "CONTRACTOR_PROGRAM_ID");
                var k = zapisani.FirstOrDefault(z => (id.Length > 0 && Xml.Pole(z, "CONTRACTOR_ID") == id)
                                                  || (pid.Length > 0 && Xml.Pole(z, "CONTRACTOR_PROGRAM_ID") == pid));
                if (k != null && !wskazani.Contains(k)) wskazani.Add(k);
            }
            return Ok(Metainf(p),
                new XElement(zbior.Lista, pozycje),
                new XElement(Kontrahenci.Lista, wskazani));
        }

        // ---------------------------------------------------------------- synchronizacja dokumentów, rejestry, formy płatności

        XElement Przechowaj(Polecenie p, XElement firma, Zbior zbior)
        {
            var nadeslane = PozycjeZapytania(p, zbior.Lista, zbior.Pozycja);
            string plik = konto.PlikFirmy(firma, zbior.Plik);
            var zapisane = Xml.Pozycje(Xml.Wczytaj(plik), zbior.Lista, zbior.Pozycja);
            foreach (var n in nadeslane)
            {
                string klucz = Xml.Pole(n, zbior.Klucz);
                int i = klucz.Length == 0 ? -1 : zapisane.FindIndex(z => Xml.Pole(z, zbior.Klucz) == klucz);
                if (i >= 0) zapisane[i] = n; else zapisane.Add(n);
            }
            Xml.ZapiszListe(plik, zbior.Lista, zapisane);
            return Ok();
        }
    }
}
