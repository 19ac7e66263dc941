// Środowisko testów: baza enova365 (stand-in z stubs/Soneta) z sesją i kontekstem oraz Saldeo Pulpit (stand-in
// z stubs/SaldeoPulpit) uruchomiony jako proces z własnym folderem konta.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Soneta.Business;
using Soneta.Business.App;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class Enova
    {
        public const string Nip = "5260250274";
        public readonly Database Baza;
        public readonly Session Sesja;
        public readonly Context Kontekst;

        public Enova(params string[] ustawienia)
        {
            // The thread runs in pl-PL culture, both culture and UI culture. In this stub
            // Date.Parse falls back to the current culture, and Currency.ToString formats with it.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("pl-PL");
            Baza = new Database(Nip, "Testowa");
            // The settings go into the database before the session and context are created.
            Ustaw(ustawienia);
            Sesja = Baza.Login("Administrator").CreateSession(false, false);
            Kontekst = new Context(Sesja);
        }

        /// <summary>Ustawienia dodatku w postaci "Nazwa=wartość".</summary>
        public void Ustaw(params string[] ustawienia)
        {
            foreach (var u in ustawienia)
                Baza.Ustawienia[u.Split('=')[0]] = u.Substring(u.IndexOf('=') + 1);
        }

        /// <summary>
        /// Built from the database Guid, "_N_" and the NIP. The tests compare the
        /// COMPANY_PROGRAM_ID in Pulpit's companies.xml against it.
        /// </summary>
        public string CompanyProgramId => Baza.Guid + "_N_" + Nip;

        /// <summary>
        /// The separator is a backslash on any platform.
        /// </summary>
        public static string KatalogRoboczy => Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\saldeo";
    }

    /// <summary>Zbiera to, co dodatek pisze do logu (Trace).</summary>
    public sealed class Log : TraceListener
    {
        /// <summary>
        /// Registers itself in Trace.Listeners when constructed and removes itself on Dispose. The
        /// lock keeps appends and reads from different threads apart.
        /// </summary>
        readonly System.Text.StringBuilder tekst = new System.Text.StringBuilder();
        public Log() { Trace.Listeners.Add(this); }
        public override void Write(string message) { lock (tekst) tekst.Append(message); }
        public override void WriteLine(string message) { lock (tekst) tekst.AppendLine(message); }
        public override string ToString() { lock (tekst) return tekst.ToString(); }
        protected override void Dispose(bool disposing) { Trace.Listeners.Remove(this); base.Dispose(disposing); }
    }

    public sealed class Pulpit : IDisposable
    {
        /// <summary>
        /// Each Pulpit gets its own temporary account folder, "konto-" followed by a Guid without
        /// dashes, so tests share no files.
        /// </summary>
        public readonly string Konto = Path.Combine(Path.GetTempPath(), "konto-" + Guid.NewGuid().ToString("N"));
        readonly Process proces;

        public Pulpit()
        {
            Directory.CreateDirectory(Konto);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SaldeoPulpit.exe");
            // The executable is started through mono with the account folder as its argument. Both
            // output streams are redirected so that startup can be checked.
            proces = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" \"{Konto}\"")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string linia = proces.StandardOutput.ReadLine();
            // Startup counts as done only once the first line of output begins with "listening". A
            // null line means the output closed before that, and the exception then carries the
            // error stream.
            if (linia == null || !linia.StartsWith("listening"))
                throw new InvalidOperationException("Saldeo Pulpit nie wystartował: " + proces.StandardError.ReadToEnd());
            // The rest of the output is drained on a background thread, so a full pipe cannot
            // block the child process. The thread does not keep the test process alive.
            new Thread(() => proces.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
        }

        /// <summary>Dodaje firmę do konta; zwraca jej folder.</summary>
        public string DodajFirme(string companyId, string companyProgramId, string nip = Enova.Nip)
        {
            var plik = Path.Combine(Konto, "companies.xml");
            // Loads companies.xml or starts an empty COMPANIES root, appends one COMPANY and
            // saves. Calls add entries in order, and a repeated id is not checked.
            var firmy = File.Exists(plik) ? XElement.Load(plik) : new XElement("COMPANIES");
            firmy.Add(new XElement("COMPANY", new XElement("COMPANY_ID", companyId), new XElement("COMPANY_PROGRAM_ID", companyProgramId),
                new XElement("SHORT_NAME", "Firma " + companyId), new XElement("FULL_NAME", "Firma " + companyId), new XElement("VAT_NUMBER", nip)));
            firmy.Save(plik);
            Directory.CreateDirectory(Path.Combine(Konto, companyId));
            return Path.Combine(Konto, companyId);
        }

        public XElement[] Pozycje(string plik, string pozycja) =>
            File.Exists(Path.Combine(Konto, plik)) ? XElement.Load(Path.Combine(Konto, plik)).Elements(pozycja).ToArray() : new XElement[0];

        public void Dispose()
        {
            // The process is killed if still running and awaited before the account folder is
            // deleted recursively.
            if (!proces.HasExited)
                proces.Kill();
            proces.WaitForExit();
            Directory.Delete(Konto, true);
        }
    }
}
