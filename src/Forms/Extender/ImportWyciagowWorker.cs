/*
 * Adds the windowed "Import wyciągow" action to RaportESP views. It copies four settings from
 * ImportWyciagowParams into a DokParam and runs Import.StartImport with TypImportu.wyciagi. It
 * shows when "OknoParametrow" is true, which is the default. A failure returns the exception's
 * message in an error box and is not logged.
 */
using TeldaRia.Classes;
using TeldaRia.Configuration;
using Soneta.Business;
using Soneta.Business.Licence;
using System;
[assembly: Soneta.Business.Worker(typeof(TeldaRia.Forms.Extender.ImportWyciagowWorker), typeof(Soneta.Kasa.RaportESP))]


namespace TeldaRia.Forms.Extender
{
    public class ImportWyciagowWorker : DravevanSaldeoContext
    {
        private readonly Context context;

        public ImportWyciagowWorker(Context cx)
            : base(cx)
        {
            this.context = cx;
        }
        [Context]
        public ImportWyciagowParams Params { get; set; }

        [Action("/&SaldeoSMART/&Import/&Import wyciągow",
       Description = "Import wyciagow z Saldeo", Mode = ActionMode.Immediate, Priority = 2, Icon = ActionIcon.Excel, Target = ActionTarget.ToolbarWithText)]
        public object Start()
        {
            base.Session.Login.CheckAddinLicence(DravevanTools.Producent, DravevanTools.Nazwa, DravevanTools.enovaPublicKey, produkcja: DravevanTools.Produkcja);


            Import mi = new Import(this.context);
            // Only these four settings are carried over. Every other DokParam property keeps the
            // value its constructor sets.
            TeldaRia.Classes.DokParam dokParams = new DokParam(this.context)
            {
                Oczekiwanie = Params.OdpowiedzSaldeo,
                Kod_generuje_enova = Params.KodKontrahentaGenerowanyWGEnova,
                RozliczOperacjeBankowe = Params.RozliczenieOperacjiBankowych,
                TypDatyNaWyciagu = Params.DataTyp
            };

            try
            {

                return mi.StartImport(this.context, base.Session, TypImportu.wyciagi, dokParams);
            }
            catch (Exception ex)
            {
                return TeldaRia.Classes.Obsluga.Msg("Błąd", ex.Message, Soneta.Business.UI.MessageBoxInformationType.Error);
            }
        }

        public static bool IsVisibleStart(Context context)
        {
            // The opposite test to ImportWyciagowBezOknaWorker.IsVisibleStart, so exactly one of
            // the two actions with this menu path shows.
            return Get<bool>(context, "OknoParametrow", true);
        }
    }
}
