/*
 * Adds the invoice-only import action with a parameter window and a progress mode. Start copies
 * the injected ImportFakturWorkerParams into a DokParam and runs StartImport with
 * TypImportu.faktury. Failures are logged, and the user sees a generic warning.
 */
using System;
using Soneta.Business;
using Soneta.Business.UI;
using Soneta.Types;
using Soneta.Business.Licence;
using TeldaRia.Classes;
[assembly: Soneta.Business.Worker(typeof(TeldaRia.Forms.Extender.ImportFakturWorker), typeof(Soneta.Core.DokEwidencji))]


namespace TeldaRia.Forms.Extender
{
    public class ImportFakturWorker : DravevanSaldeoContext
    {
        private readonly Context context;

        [Context]
        public ImportFakturWorkerParams @params { get; set; }
        public ImportFakturWorker(Context cx) : base(cx) {
            context = cx;
        }

        [Action("/ &SaldeoSMART / &Import / &Import faktur",
           Mode = ActionMode.SingleSession | ActionMode.Progress,
           Description = "Import faktur sprzedaży wystawionych w systemie SaldeoSMART",
           Icon = ActionIcon.Synchronize
           )]
        public object Start()
        {
            Session.Login.CheckAddinLicence(DravevanTools.Producent, DravevanTools.Nazwa, DravevanTools.enovaPublicKey, DravevanTools.Produkcja, true);


            Import imp = new Import(context);
            // Each edited option overrides what DokParam's constructor set. The statement options
            // RozliczOperacjeBankowe and TypDatyNaWyciagu are not set, because statements are not
            // imported in this mode.
            DokParam dpar = new DokParam(context)
            {
                Oczekiwanie = @params.OdpowiedzSaldeo,
                Wprowadzony = @params.StatusWprowadzony,
                Kod_generuje_enova = @params.KodKontrahentaGenerowanyWGEnova,
                Do_nr_dodatkowy = @params.NumerZSaldeoJakoNumerDodatkowy,
                Bez_platnosci = @params.UsunPlatnosc,
                Termin_platnosci = @params.TerminPlatnosciDataDokumentu,
                ImportowacObrazyDok = false,
                TerminWgUmowy = @params.TerninPlatWgUmowy,
                IloscDniTermPlat = @params.IloscDniTermPlat,
                Url = @params.Url,
                DataEwidencjiTyp = @params.DataEwidencjiTyp,
            };

            try
            {
                return imp.StartImport(context, Session, TypImportu.faktury, dpar);
            }
            catch (Exception msg)
            {
                // The exception goes to the log, and the message box deliberately shows fixed text
                // instead of ex.Message.
                Obsluga.WriteExceptionInLogs(msg, "");
                return Obsluga.Msg("Błąd", "Wystąpił błąd przy imporcie.\n Import nie został zakończony.", MessageBoxInformationType.Warning);
            }
        }
    }
}
