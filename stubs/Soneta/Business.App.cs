// Stand-in for enova365 (Soneta), which cannot be had here: the in-memory database and the login to it.
using System;
using System.Collections.Generic;
using Soneta.Business.Db;
using Soneta.Business.Licence;
using Soneta.Core;
using Soneta.CRM;
using Soneta.Handel;
using Soneta.Waluty;
using Soneta.Types;

namespace Soneta.Business.App
{
    public class Database
    {
        public Database(string nip, string name = "Firma")
        {
            Pieczątka = new Pieczatka { Nazwa = name, NazwaPelna = name, NIP = nip ?? "" };
            using (var s = Login("Administrator").CreateSession(false, true))
                Seed(s);
        }
        public Guid Guid { get; } = Guid.NewGuid();
        // the company data (CoreModule.Config.Firma.Pieczątka)
        public Pieczatka Pieczątka { get; }
        // the add-in's settings in the database configuration: name -> value
        public Dictionary<string, string> Ustawienia { get; } = new Dictionary<string, string>();
        public MemoryStorage Storage { get; } = new MemoryStorage();
        /// <summary>
        /// The user name is ignored in this stub: each call returns a login to this one database
        /// with no operator check, unlike enova365, which logs in as the named operator.
        /// </summary>
        public Login Login(string user) => new Login(this);

        // what a new enova database holds that the add-in relies on
        void Seed(Session s)
        {
            var stawki = CoreModule.GetInstance(s).DefStawekVat;
            foreach (var (kod, status, procent) in new[] {
                ("23%", StatusStawkiVat.Opodatkowana, 0.23m), ("8%", StatusStawkiVat.Opodatkowana, 0.08m),
                ("5%", StatusStawkiVat.Opodatkowana, 0.05m), ("0%", StatusStawkiVat.Opodatkowana, 0m),
                ("zw.", StatusStawkiVat.Zw, 0m), ("np.", StatusStawkiVat.NiePodlega, 0m), ("-", StatusStawkiVat.Brutto, 0m) })
                stawki.AddRow(new DefinicjaStawkiVat { Kod = kod, Status = status, Procent = new Percent(procent) });
            var definicje = CoreModule.GetInstance(s).DefDokumentow;
            definicje.AddRow(new DefinicjaDokumentu { Symbol = "ZAK", Typ = TypDokumentu.Zakup });
            definicje.AddRow(new DefinicjaDokumentu { Symbol = "SPR", Typ = TypDokumentu.Sprzedaz });
            HandelModule.GetInstance(s).DefDokHandlowych.AddRow(new DefDokHandlowego { Symbol = "ZK" });
            CRMModule.GetInstance(s).Kontrahenci.AddRow(new Kontrahent { Kod = "!INCYDENTALNY", Nazwa = "Kontrahent incydentalny" });
            var waluty = WalutyModule.GetInstance(s);
            waluty.Waluty.AddRow(new Waluta { Guid = Waluta.PLN, Symbol = "PLN" });
            waluty.TabeleKursowe.AddRow(new TabelaKursowa { Symbol = "NBP", Nazwa = "NBP - kurs średni" });
        }
    }

    public class Login
    {
        public Login(Database database) { Database = database; }
        public Database Database { get; }
        /// <summary>
        /// Both flags are ignored in this stub: each call gives a new writable Session over the
        /// same memory storage, whereas enova365 opens a read-only or configuration session when
        /// asked.
        /// </summary>
        public Session CreateSession(bool readOnly, bool config) => new Session(this);
        public LicenceData GetLicenceData() => new LicenceData();

        // this stand-in holds no add-in licence: the check always refuses
        public void CheckAddinLicence(string producent, string nazwa, string publicKey, bool produkcja, bool silent = false) =>
            throw new AddinLicenceException($"Brak licencji na dodatek \"{nazwa}\" firmy {producent}. Dodatek nie może zostać uruchomiony.");
    }
}
