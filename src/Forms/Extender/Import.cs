/*
 * Runs the shared import flow that the import workers call. StartImport builds an Obsluga from
 * dpar.Oczekiwanie and clears its path. Depending on TypImportu it then imports documents, sales
 * invoices and bank statements in that order. It turns the outcome into a message box or an
 * exception.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Diagnostics;
using Soneta.Business;
using Soneta.Business.App;
using Soneta.Business.UI;
using Soneta.Types;
using Soneta.Core;
using Soneta.Handel;
using TeldaRia.Classes;


namespace TeldaRia.Forms.Extender
{
    public class Import : DravevanSaldeoContext
    {
        private TeldaRia.Classes.Obsluga eksport;

        public Import(Context cont) : base(cont) { }

        /// <summary>
        /// Example: with TypImportu.faktury only the invoice block runs, and wynikDok starts as "",
        /// so it is not treated as aborted. With wszystko all three blocks run unless a step
        /// returns "Operacja przerwana".
        /// </summary>
        public MessageBoxInformation StartImport(Context context, Session session, TypImportu typImp, DokParam dpar)
        {
            Trace.Write("SHOWOUTPUT", Common.TraceName);
            try
            {
                // Stored in a field so the Yes handler below can reach the same Obsluga after this
                // method returns.
                eksport = new Obsluga(dpar.Oczekiwanie, session, base.Context);
                DravevanSaldeoContext.Empty(eksport.Path);
                string wynik = "";
                int il_dok_saldeo = 0;
                int il_fv_saldeo = 0;
                int il_imp_dok_FI = 0;
                int il_sprz_fv = 0;
                int il_imp_dok_sprz = 0;
                int il_imp_dok_zak = 0;
                int il_dok_han = 0;
                string wynikDok = "";
                string wynikWyc = "";

                //import dokumentów
                if (typImp == TypImportu.dokumenty || typImp == TypImportu.wszystko)
                {
                    // The counters are passed by ref, so the invoice call below keeps adding to
                    // the totals left by this call rather than starting from zero.
                    wynikDok = eksport.ImportDokumentow(session, ref il_dok_saldeo, ref il_fv_saldeo, ref il_imp_dok_sprz, ref il_imp_dok_zak, dpar, "2.3", ref il_dok_han, TypImportu.dokumenty, ref il_sprz_fv, ref il_imp_dok_FI);
                    wynik += wynikDok + "\n";
                }

                //import faktur sprzedaży
                if ((typImp == TypImportu.faktury || typImp == TypImportu.wszystko) && !wynikDok.Equals("Operacja przerwana"))
                {
                    // Overwrites wynikDok, so the abort test before the statements block and the
                    // final test both look at the last document-type result.
                    wynikDok = eksport.ImportDokumentow(session, ref il_dok_saldeo, ref il_fv_saldeo, ref il_imp_dok_sprz, ref il_imp_dok_zak, dpar, "2.10", ref il_dok_han, TypImportu.faktury, ref il_sprz_fv, ref il_imp_dok_FI);
                    wynik += wynikDok + "\n";
                }

                // import wyciągów
                if ((typImp == TypImportu.wyciagi || typImp == TypImportu.wszystko) && !wynikDok.Equals("Operacja przerwana"))
                {
                    wynikWyc = eksport.ImportWyciagow(session, dpar, "1.11");
                    wynik += wynikWyc + "\n";
                }

                // zwraca komunikat
                if (wynikDok.Equals("Operacja przerwana"))
                {
                    return Obsluga.Msg("Import", "Operacja przerwana", MessageBoxInformationType.Information);
                }
                else if (eksport.Wynik != null)
                {
                    if (eksport.Wynik.Contains("Company with companyProgramId") && eksport.Wynik.ToLower().Contains("not exist"))
                    {
                        throw new Exception("Firmy brak w Saldeo lub nie została zsynchronizowana");
                    }
                    else
                    {
                        throw new Exception("Wystąpił błąd podczas importu:\n" + eksport.Wynik);
                    }
                }
                else if (eksport.il_nowych_kontrahentow > 0)
                {
                    string komunikat = "Import zakończony.\n" + wynik + " \nIlość nowych kontrahentów: " + eksport.il_nowych_kontrahentow.ToString() + ", należy wykonać synchronizacje kontrahentów. \nCzy wykonać synchronizację kontrahentów?";
                    return new MessageBoxInformation(null)
                    {
                        Text = komunikat,
                        YesHandler = () => eksport.kontrahenci_send_paczkowanie(Session, null, Get<int>(base.Context, "MaxIlKontrWPaczce", 5000)),
                    };
                }
                else
                {
                    return Obsluga.Msg("Import", "Import zakończony.\n" + wynik, MessageBoxInformationType.Information);
                }
            }
            catch
            {
                // Rethrows the exception unchanged with its stack, so each calling worker decides
                // how to show it.
                throw;
            }
        }
    }
}
