// Start dodatku SaldeoSMART: robi to, co robi enova365 - tworzy bazę (stand-in z stubs/Soneta), sesję i kontekst,
// ustawia ustawienia dodatku, wyświetla akcje dodatku albo wykonuje wskazaną i wypisuje jej odpowiedź.
// Użycie: Example.exe <NIP firmy> [Ustawienie=wartość ...] [ścieżka akcji] [--yes]
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Soneta.Business;
using Soneta.Business.App;
using Soneta.Business.UI;
using TeldaRia.Classes;

static class Program
{
    static int Main(string[] args)
    {
        // The culture is set first because Liczba in Obsluga parses amounts with the current
        // culture after turning '.' into ','. That only works when the decimal separator is a
        // comma, as in pl-PL.
        Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("pl-PL");
        Trace.Listeners.Add(new ConsoleTraceListener());
        if (args.Length == 0)
        {
            Console.WriteLine("Użycie: Example.exe <NIP firmy> [Ustawienie=wartość ...] [ścieżka akcji] [--yes]");
            return 1;
        }
        var baza = new Database(args[0]);
        // Every argument after the NIP that contains '=' and does not start with '/' becomes a
        // setting. The key is the text before the first '=' and the value is the rest, so "A=b=c"
        // stores key "A" with value "b=c". Action paths start with '/', so one containing '=' is
        // never taken as a setting.
        foreach (var a in args.Skip(1).Where(a => a.Contains("=") && !a.StartsWith("/")))
            baza.Ustawienia[a.Substring(0, a.IndexOf('='))] = a.Substring(a.IndexOf('=') + 1);
        // Only the first argument starting with '/' is the action path; any later ones are
        // ignored.
        string sciezka = args.Skip(1).FirstOrDefault(a => a.StartsWith("/"));
        bool tak = args.Contains("--yes");

        Session session = baza.Login("Administrator").CreateSession(false, false);
        Context context = new Context(session);

        // The query is lazy. The IsVisible checks run only when it is enumerated below, once when
        // listing or once when searching.
        var akcje = from w in typeof(DravevanSaldeoContext).Assembly.GetCustomAttributes<WorkerAttribute>()
                    from m in w.WorkerType.GetMethods()
                    let akcja = m.GetCustomAttribute<ActionAttribute>()
                    where akcja != null && Sprawdz(w.WorkerType, "IsVisible" + m.Name, context)
                    select new { w.WorkerType, Metoda = m, Akcja = akcja };
        if (sciezka == null)
        {
            foreach (var a in akcje.OrderBy(a => a.Akcja.Path))
                Console.WriteLine("{0}{1}", a.Akcja.Path, Sprawdz(a.WorkerType, "IsEnabled" + a.Metoda.Name, context) ? "" : "   (nieaktywna)");
            return 0;
        }
        // Both sides are normalized, so "/Saldeo / Import " matches "/Saldeo/Import". The first
        // visible action with that path is used.
        var wybrana = akcje.FirstOrDefault(a => Normalizuj(a.Akcja.Path) == Normalizuj(sciezka));
        if (wybrana == null)
        {
            Console.WriteLine("Brak akcji " + sciezka);
            return 1;
        }
        try
        {
            // Exceptions thrown by constructors, property setters or the action itself arrive
            // wrapped in TargetInvocationException, so all of them give exit code 2.
            object worker = Utworz(wybrana.WorkerType, context);
            foreach (var p in wybrana.WorkerType.GetProperties().Where(p => p.GetCustomAttribute<ContextAttribute>() != null))
                p.SetValue(worker, Utworz(p.PropertyType, context));
            // Invoke passes no arguments, so only parameterless action methods can be run here.
            Wypisz(wybrana.Metoda.Invoke(worker, null), tak);
        }
        catch (TargetInvocationException ex)
        {
            Console.WriteLine("Błąd: " + ex.InnerException.Message);
            return 2;
        }
        return 0;
    }

    /// <summary>
    /// Each segment is trimmed and the segments are joined again. For example, " /A / B" becomes
    /// "/A/B" because the leading " " segment trims to "".
    /// </summary>
    static string Normalizuj(string sciezka) => string.Join("/", sciezka.Split('/').Select(s => s.Trim()));

    /// <summary>
    /// The constructor taking a Context is preferred; otherwise the type needs a public
    /// parameterless constructor.
    /// </summary>
    static object Utworz(Type typ, Context context) =>
        typ.GetConstructor(new[] { typeof(Context) }) != null ? Activator.CreateInstance(typ, context) : Activator.CreateInstance(typ);

    // IsVisible*/IsEnabled* dostają Context albo Session; brak metody = akcja widoczna i aktywna
    static bool Sprawdz(Type typ, string nazwa, Context context)
    {
        MethodInfo m = typ.GetMethod(nazwa, BindingFlags.Public | BindingFlags.Static);
        if (m == null)
            return true;
        // The check method needs at least one parameter. Its first parameter's type decides
        // whether it receives the Session or the Context itself.
        object arg = m.GetParameters()[0].ParameterType == typeof(Session) ? (object)context.Session : context;
        return (bool)m.Invoke(null, new[] { arg });
    }

    static void Wypisz(object wynik, bool tak)
    {
        var msg = wynik as MessageBoxInformation;
        if (msg == null)
        {
            Console.WriteLine(wynik);
            return;
        }
        Console.WriteLine("[{0}] {1}", msg.Caption, msg.Text);
        // With --yes the Yes handler answers; otherwise the No handler does.
        Func<object> odpowiedz = tak ? msg.YesHandler : msg.NoHandler;
        // The answer line is printed when the chosen handler exists or when a Yes handler exists.
        // So a question with only a Yes handler, run without --yes, prints "> Nie" and runs
        // nothing.
        if (odpowiedz != null || msg.YesHandler != null)
        {
            Console.WriteLine(tak ? "> Tak" : "> Nie");
            if (odpowiedz != null)
                Wypisz(odpowiedz(), tak);
        }
    }
}
