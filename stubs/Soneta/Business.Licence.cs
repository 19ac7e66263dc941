// Stand-in for enova365 (Soneta), which cannot be had here: licence data. This stand-in holds no licence at all.
using System;

namespace Soneta.Business.Licence
{
    public enum LicencjaProgramu { KPiR, KS }

    public enum Kolor { Undefined, Brak }

    public class LicenceData
    {
        public string SerialNumber => "00000000";
        public LicenceModules Available { get; } = new LicenceModules();
    }

    public class LicenceModules
    {
        // no module is licensed here
        public Kolor KolorModulu(LicencjaProgramu modul) => Kolor.Brak;
    }

    public class AddinLicenceException : Exception
    {
        public AddinLicenceException(string message) : base(message) { }
    }
}
