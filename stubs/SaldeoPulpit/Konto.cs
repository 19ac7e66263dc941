// Stand-in for Saldeo Pulpit (the desktop program the add-in talks to) and the SaldeoSMART account behind it,
// which cannot be had here. Own code: every answer is computed from the account folder and the request.
//
// Konto SaldeoSMART w folderze: companies.xml (<COMPANIES> z <COMPANY>) i folder na każdą firmę (nazwa = COMPANY_ID)
// z plikami contractors.xml, documents.xml, invoices.xml, bank_statements.xml, document_syncs.xml, registers.xml,
// payment_methods.xml. Pliki czytane są od nowa przy każdym poleceniu i zapisywane od razu.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace SaldeoPulpit
{
    /// <summary>Błąd zgłaszany w odpowiedzi: STATUS ERROR, ERROR_CODE (jeśli jest), ERROR_MESSAGE.</summary>
    sealed class BladSaldeo : Exception
    {
        public readonly string Kod;
        public BladSaldeo(string komunikat, string kod = null) : base(komunikat) { Kod = kod; }
    }

    sealed class Konto
    {
        public readonly string Folder;
        public Konto(string folder) { Folder = folder; }

        string PlikFirm => Path.Combine(Folder, "companies.xml");

        public List<XElement> Firmy() => Xml.Pozycje(Xml.Wczytaj(PlikFirm), "COMPANIES", "COMPANY");

        public void ZapiszFirmy(IEnumerable<XElement> firmy) => Xml.ZapiszListe(PlikFirm, "COMPANIES", firmy);

        /// <summary>Firma o danym COMPANY_PROGRAM_ID; brak = błąd 6201, jak w SaldeoSMART.</summary>
        public XElement Firma(string companyProgramId)
        {
            string id = companyProgramId ?? "";
            var firma = id.Length == 0 ? null : Firmy().FirstOrDefault(f => Xml.Pole(f, "COMPANY_PROGRAM_ID") == id);
            if (firma == null)
                throw new BladSaldeo($"Company with companyProgramId {id} does not exist", "6201");
            return firma;
        }

        /// <summary>Folder firmy: nazwa = COMPANY_ID.</summary>
        public string FolderFirmy(XElement firma)
        {
            string id = Xml.Pole(firma, "COMPANY_ID");
            if (id.Length == 0 || id.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || id == "." || id == "..")
                throw new BladSaldeo($"Company {Xml.Pole(firma, "SHORT_NAME")} has no valid COMPANY_ID");
            return Path.Combine(Folder, id);
        }

        public string PlikFirmy(XElement firma, string nazwa) => Path.Combine(FolderFirmy(firma), nazwa);
    }

    /// <summary>Pomocnicze operacje na XML. Elementy porównywane są tylko po nazwie lokalnej (bez przestrzeni nazw).</summary>
    static class Xml
    {
        /// <summary>Kopia elementu bez przestrzeni nazw (nazwy lokalne, tylko atrybuty bez przestrzeni nazw).</summary>
        public static XElement BezNs(XElement e) => new XElement(e.Name.LocalName,
            e.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace == XNamespace.None)
                          .Select(a => new XAttribute(a.Name.LocalName, a.Value)),
            e.Nodes().Select<XNode, XNode>(n => n is XElement d ? BezNs(d) : n is XText t ? new XText(t.Value) : null));

        /// <summary>Korzeń pliku (bez przestrzeni nazw) albo null, gdy pliku nie ma. Plik otwierany wprost:
        /// XDocument.Load(string) traktuje ścieżkę jak URI i pod Mono zamienia ukośniki odwrotne na '/'.</summary>
        public static XElement Wczytaj(string plik)
        {
            if (!File.Exists(plik)) return null;
            using (var s = File.OpenRead(plik))
                return BezNs(XDocument.Load(s).Root);
        }

        /// <summary>Elementy <paramref name="pozycja"/> z listy <paramref name="lista"/> (korzeń albo jego potomek).</summary>
        public static List<XElement> Pozycje(XElement korzen, string lista, string pozycja)
        {
            if (korzen == null) return new List<XElement>();
            var listy = korzen.Name.LocalName == lista ? new[] { korzen } : korzen.Descendants(lista);
            return listy.Elements(pozycja).ToList();
        }

        public static string Pole(XElement e, string nazwa) => (e?.Element(nazwa)?.Value ?? "").Trim();

        /// <summary>Ustawia wartość elementu-dziecka; brakujący dodaje na początku.</summary>
        public static void Ustaw(XElement e, string nazwa, string wartosc)
        {
            var d = e.Element(nazwa);
            if (d != null) d.Value = wartosc;
            else e.AddFirst(new XElement(nazwa, wartosc));
        }

        /// <summary>Kolejny numer: największy liczbowy identyfikator + 1 (od 1).</summary>
        public static string NastepnyId(IEnumerable<XElement> elementy, string pole)
        {
            long max = 0;
            foreach (var e in elementy)
                if (long.TryParse(Pole(e, pole), out long n) && n > max) max = n;
            return (max + 1).ToString();
        }

        /// <summary>Zapis pliku konta (folder firmy tworzony w razie potrzeby).</summary>
        public static void ZapiszListe(string plik, string korzen, IEnumerable<XElement> pozycje)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(plik));
            Zapisz(plik, new XElement(korzen, pozycje.Select(p => new XElement(p))));
        }

        /// <summary>Zapis UTF-8 bez BOM przez plik tymczasowy, aby czytający nie trafił na połowę pliku.</summary>
        public static void Zapisz(string plik, XElement korzen)
        {
            string tmp = plik + ".tmp";
            var ustawienia = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true };
            using (var s = File.Create(tmp))
            using (var w = XmlWriter.Create(s, ustawienia))
                new XDocument(new XDeclaration("1.0", "utf-8", null), korzen).Save(w);
            if (File.Exists(plik)) File.Delete(plik);
            File.Move(tmp, plik);
        }
    }
}
