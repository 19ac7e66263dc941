// Stand-in for Saldeo Pulpit (the desktop program the add-in talks to) and the SaldeoSMART account behind it,
// which cannot be had here. Own code: every answer is computed from the account folder and the request.
//
// Atrapa programu Saldeo Pulpit: nasłuchuje na UDP 127.0.0.1:28450, odpowiada na SEND_ECHO, zapisuje <plik>.log dla
// IS_LOGGED, a dla poleceń wskazujących plik zapytania X.xml zapisuje najpierw X-response.xml, potem X.log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SaldeoPulpit
{
    /// <summary>Jedno polecenie z datagramu: NAZWA=wartość&amp;KLUCZ=wartość...</summary>
    sealed class Polecenie
    {
        public string Nazwa = "";
        public string Wartosc = "";
        public readonly Dictionary<string, string> Parametry = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string Parametr(string klucz) => Parametry.TryGetValue(klucz, out var v) ? v : null;

        public static Polecenie Parsuj(string linia)
        {
            var p = new Polecenie();
            string[] czesci = linia.Split('&');
            for (int i = 0; i < czesci.Length; i++)
            {
                int r = czesci[i].IndexOf('=');
                string klucz = (r < 0 ? czesci[i] : czesci[i].Substring(0, r)).Trim();
                string wartosc = r < 0 ? "" : czesci[i].Substring(r + 1);
                if (i == 0) { p.Nazwa = klucz.ToUpperInvariant(); p.Wartosc = wartosc; }
                else if (klucz.Length > 0) p.Parametry[klucz] = wartosc;
            }
            return p;
        }
    }

    static class Program
    {
        const int Port = 28450;

        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: SaldeoPulpit.exe <account-folder>");
                return 2;
            }
            var konto = new Konto(Path.GetFullPath(args[0]));
            // katalog roboczy wymiany z dodatkiem, nazwany tak jak buduje go dodatek
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\saldeo");
            var polecenia = new Polecenia(konto);

            var udp = new UdpClient(AddressFamily.InterNetwork);
            udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
            try { udp.Client.Bind(new IPEndPoint(IPAddress.Loopback, Port)); }
            catch (SocketException e)
            {
                Console.Error.WriteLine($"cannot listen on 127.0.0.1:{Port}: {e.Message}");
                return 1;
            }
            Wypisz($"listening on 127.0.0.1:{Port}, account folder {konto.Folder}");

            while (true)
            {
                var nadawca = new IPEndPoint(IPAddress.Any, 0);
                byte[] dane;
                try { dane = udp.Receive(ref nadawca); }
                catch (SocketException e) { Wypisz("receive error: " + e.Message); continue; }

                string linia = Encoding.UTF8.GetString(dane).Trim('\0', ' ', '\t', '\r', '\n');
                string wynik;
                try { wynik = Obsluz(linia, nadawca, udp, polecenia); }
                catch (Exception e) { wynik = "failed: " + e.GetType().Name + ": " + e.Message; }
                Wypisz(linia + " -> " + wynik);
            }
        }

        static string Obsluz(string linia, IPEndPoint nadawca, UdpClient udp, Polecenia polecenia)
        {
            var p = Polecenie.Parsuj(linia);
            switch (p.Nazwa)
            {
                case "SEND_ECHO":
                    byte[] ok = Encoding.UTF8.GetBytes("OK");
                    udp.Send(ok, ok.Length, nadawca);
                    return "OK sent to " + nadawca;
                case "IS_LOGGED":
                    if (p.Wartosc.Length == 0) return "ignored (no file)";
                    string stan = polecenia.Zalogowany() ? "LOGGED" : "NOT_LOGGED";
                    File.WriteAllText(p.Wartosc + ".log", stan + Environment.NewLine);
                    return stan;
            }
            if (!p.Wartosc.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                return "ignored (no request file)";

            var odpowiedz = polecenia.Wykonaj(p);
            string x = p.Wartosc.Substring(0, p.Wartosc.Length - 4);
            Xml.Zapisz(x + "-response.xml", odpowiedz);       // najpierw odpowiedź,
            // Mono: czytniki XML dodatku (XDocument.Load, XmlReader.Create) zamieniają '\' ścieżki na '/',
            // a File.Exists nie - odpowiedź leży też pod tą drugą nazwą
            string poUkosnikach = x.Replace('\\', '/') + "-response.xml";
            if (poUkosnikach != x + "-response.xml")
            {
                Directory.CreateDirectory(Path.GetDirectoryName(poUkosnikach));
                Xml.Zapisz(poUkosnikach, odpowiedz);
            }
            File.WriteAllText(x + ".log", "OK" + Environment.NewLine);   // potem log
            string status = Xml.Pole(odpowiedz, "STATUS");
            string komunikat = Xml.Pole(odpowiedz, "ERROR_MESSAGE");
            return komunikat.Length > 0 ? status + ": " + komunikat : status;
        }

        static void Wypisz(string tekst)
        {
            Console.WriteLine(tekst);
            Console.Out.Flush();
        }
    }
}
