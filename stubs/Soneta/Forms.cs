// Stand-in for enova365 (Soneta), which cannot be had here: the error window (it writes to Trace) and the version.
using System;
using System.Diagnostics;

namespace Soneta.Forms
{
    public static class ExceptionForm
    {
        public static void Show(Exception exception)
        {
            string indent = "";
            for (var e = exception; e != null; e = e.InnerException, indent += "  ")
                Trace.WriteLine(indent + e.Message, "Błąd");
        }
    }
}

namespace Soneta.Tools
{
    public static class CoreTools
    {
        /// <summary>
        /// This stub always returns a fixed value, whereas enova365 reports the version of the
        /// program that is running.
        /// </summary>
        public static string Version => "2406.1";
    }
}
