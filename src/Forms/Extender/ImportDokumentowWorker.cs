/*
 * Adds the "Import dokumentów" action to DokEwidencji views with an
 * ImportDokumentowEwidecnjiParams window. The values chosen in the window are copied into a
 * DokParam, which is passed to Import.StartImport. It is shown when "OknoParametrow" is true,
 * which is the default. The window-less twin is shown when that setting is false. On failure the
 * exception is logged and a fixed error box is returned.
 */
using TeldaRia.Classes;
using TeldaRia.Configuration;
using Soneta.Business;
using Soneta.Business.Licence;
using Soneta.Types;
using System;
[assembly: Soneta.Business.Worker(typeof(TeldaRia.Forms.Extender.ImportDokumentowWorker), typeof(Soneta.Core.DokEwidencji))]


namespace TeldaRia.Forms.Extender
{
    public class ImportDokumentowWorker : DravevanSaldeoContext
    {
        private readonly Context context;

        public ImportDokumentowWorker(Context cx)
            : base(cx)
        {
            this.context = cx;
        }

        [Context]
        public ImportDokumentowEwidecnjiParams Params { get; set; }

        [Action("/&SaldeoSMART/&Import/&Import dokumentów",
               Description = "Import dokumentów z Saldeo", Mode = ActionMode.Immediate, Priority = 1, Icon = ActionIcon.Excel, Target = ActionTarget.ToolbarWithText)]
        public object Start()
        {
            base.Session.Login.CheckAddinLicence(DravevanTools.Producent, DravevanTools.Nazwa, DravevanTools.enovaPublicKey, produkcja: DravevanTools.Produkcja);


           
            Import mi = new Import(this.context);
            // The initializer maps each window setting onto its DokParam property, and some names
            // differ. For example, TerninPlatWgUmowy feeds TerminWgUmowy and UsunPlatnosc feeds
            // Bez_platnosci. Any DokParam property left out keeps the value the DokParam
            // constructor gives it.
            TeldaRia.Classes.DokParam dokParams = new DokParam(this.context)
            {
                Oczekiwanie = Params.OdpowiedzSaldeo,
                Wprowadzony = Params.StatusWprowadzony,
                Kod_generuje_enova = Params.KodKontrahentaGenerowanyWGEnova,
                Do_nr_dodatkowy = Params.NumerZSaldeoJakoNumerDodatkowy,
                Bez_platnosci = Params.UsunPlatnosc,
                Termin_platnosci = Params.TerminPlatnosciDataDokumentu,
                ImportowacObrazyDok = Params.ImportowacObrazyDok,
                Url = Params.Url,
                TerminWgUmowy = Params.TerninPlatWgUmowy,
                IloscDniTermPlat = Params.IloscDniTermPlat,
                DataEwidencjiTyp = Params.DataEwidencjiTyp
                
            };

            try
            {
                return mi.StartImport(this.context, base.Session, TypImportu.dokumenty, dokParams);
            }
            catch (Exception ex)
            {
                Obsluga.WriteExceptionInLogs(ex, "");
                // Details stay in the log; the user only sees this fixed text.
                return TeldaRia.Classes.Obsluga.Msg("Błąd", "Wystąpił błąd przy imporcie.\n Import nie został zakończony. Szczegóły w logu", Soneta.Business.UI.MessageBoxInformationType.Error);
            }


        }

        public static bool IsVisibleStart(Context context)
        {
            return Get<bool>(context, "OknoParametrow", true);
        }
    }
}
