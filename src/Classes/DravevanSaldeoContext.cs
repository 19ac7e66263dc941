using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Soneta.Business;

namespace TeldaRia.Classes
{
    /// <summary>
    /// Klasa bazowa workerów i parametrów dodatku: kontekst, sesja i ustawienia dodatku zapisane w konfiguracji bazy enova.
    /// </summary>
    public class DravevanSaldeoContext
    {
        public DravevanSaldeoContext(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Session Session => Context.Session;

        /// <summary>
        /// Odczyt ustawienia dodatku; brak ustawienia lub niepoprawna wartość daje wartość domyślną.
        /// </summary>
        public static T Get<T>(Context context, string nazwa, T domyslna)
        {
            string wartosc = Ustawienie(context, nazwa);
            if (wartosc == null)
                return domyslna;
            try
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(null, CultureInfo.InvariantCulture, wartosc.Trim());
            }
            catch (Exception)
            {
                return domyslna;
            }
        }

        private static string Ustawienie(Context context, string nazwa)
        {
            string wartosc;
            return context.Session.Login.Database.Ustawienia.TryGetValue(nazwa, out wartosc) ? wartosc : null;
        }

        /// <summary>
        /// Usuwa pliki z katalogu roboczego.
        /// </summary>
        public static void Empty(string path)
        {
            if (Directory.Exists(path))
                foreach (FileInfo plik in new DirectoryInfo(path).GetFiles())
                    plik.Delete();
        }
    }
}
