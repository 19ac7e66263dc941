/*
 * Collects data from the Soneta business modules into XML root objects and sends them as files:
 * documents, registers, payment methods, cost centres, accounts, goods and declarations. Rejestry,
 * Centra and both Plan_kont overloads follow one pattern. Each fills a root through a private
 * helper and throws if the root has no entries. It then passes the root to Create_xml with a path
 * made from path, a file prefix and Company_program_id. Finally it calls Wyslij, waits Czekaj(Sek)
 * and adds Read_log's text to a status message. The Przygotuj_* helpers only fill objects passed
 * in by the caller and send nothing themselves.
 */
using Soneta.Core;
using Soneta.CRM;
using Soneta.Deklaracje;
using Soneta.Deklaracje.PIT;
using Soneta.Deklaracje.VAT;
using Soneta.Ksiega;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Soneta.Kasa;
using Soneta.Towary;
using Soneta.Business.Licence;
using Soneta.Business;
using Soneta.Types;
using View = Soneta.Business.View;

namespace TeldaRia.Classes
{
    public partial class Obsluga
    {

        /// <summary>
        /// Przygotowanie do wysyłania informacji o dokumentach sprzedaży i zakupu
        /// </summary>
        private void Przygotuj_dok_info(Soneta.Business.Session session, Soneta.Types.Date start, Soneta.Types.Date stop, Documents_Sync_info.ROOT xml_dok_synch)
        {
            // Two separate views over registry documents, one for sales and one for purchases.
            // Each view is created fresh, so the date conditions that Analiza_dok adds apply to
            // that view alone.
            CoreModule coreModule = CoreModule.GetInstance(session);
            var sprzedaz = coreModule.DokEwidencja.WgTyp[TypDokumentu.Sprzedaz].CreateView();
            var zakup = coreModule.DokEwidencja.WgTyp[TypDokumentu.Zakup].CreateView();

            // The list is replaced, not appended to, so any earlier entries on xml_dok_synch are
            // dropped. Sales entries come first, then purchase entries.
            xml_dok_synch.DOCUMENT_SYNCS = new List<Documents_Sync_info.DOCUMENT_SYNC>();
            Analiza_dok(sprzedaz, start, stop, xml_dok_synch);
            Analiza_dok(zakup, start, stop, xml_dok_synch);
        }

        /// <summary>
        /// Narrows v to documents dated from d_start to d_stop, both ends included through
        /// GreaterEqual and LessEqual. Adds one DOCUMENT_SYNC for each document whose external id
        /// feature is non-empty; documents without that id are passed over silently.
        /// </summary>
        private void Analiza_dok(View v, Soneta.Types.Date d_start, Soneta.Types.Date d_stop, Documents_Sync_info.ROOT xml_dok_synch)
        {
            v.Condition &= new Soneta.Business.FieldCondition.GreaterEqual("DataDokumentu", d_start);
            v.Condition &= new Soneta.Business.FieldCondition.LessEqual("DataDokumentu", d_stop);
            foreach (DokEwidencji item in v)
            {
                // An exception while reading one document only traces that document's number. An
                // example is the explicit cast of Podmiot to Kontrahent throwing
                // InvalidCastException for another subject type. The loop then goes on, and the
                // failed document is left out of the list.
                try
                {
                    //sprawdź czy jest to dokument wysyłany wcześniej do Saldeo
                    if ( ! string.IsNullOrEmpty(item.Features["dravevan_saldeo_id"].ToString()))
                    {
                        // The stored id gets a "D" prefix, so id 123 becomes "D123". The
                        // contractor id is the contractor's Guid, and the numbering type is the
                        // symbol of the register definition.
                        Documents_Sync_info.DOCUMENT_SYNC xml_dok = new Documents_Sync_info.DOCUMENT_SYNC()
                        {
                            SALDEO_ID = $"D{item.Features["dravevan_saldeo_id"]}",
                            CONTRACTOR_PROGRAM_ID = ((Soneta.CRM.Kontrahent)item.Podmiot).Guid.ToString(),
                            DOCUMENT_NUMBER = item.NumerDokumentu,
                            NUMBERING_TYPE = item.Ewidencja.Definicja.Symbol
                        };
                        // The description depends on the licence. When the KPiR module has a
                        // colour other than Undefined, the document's first decree gives its
                        // number and KPiR entry number: decree number N with Lp 7 gives "N ; KPiR
                        // 7 ". With no decree the text marks the document as not booked. Without
                        // that licence the document's own Opis is used.
                        if (session.Login.GetLicenceData().Available.KolorModulu(LicencjaProgramu.KPiR) != Kolor.Undefined)
                        {
                            Dekret d = item.Dekrety.CreateView().FirstOrDefault() as Dekret;
                            if (d != null)
                            {
                                xml_dok.DESCRIPTION = $"{d.Numer} ; KPiR {d.KPiR.Lp} ";
                            }
                            else
                            {
                                xml_dok.DESCRIPTION = "Nie zaksięgowany";
                            }
                        }
                        else
                            xml_dok.DESCRIPTION = item.Opis;
                        // Numer and Guid are set in both description branches, just before the
                        // entry is added to the shared list.
                        xml_dok.ACCOUNT_DOCUMENT_NUMBER = item.Numer.ToString();
                        xml_dok.GUID = item.Guid.ToString();
                        xml_dok_synch.DOCUMENT_SYNCS.Add(xml_dok);
                    }
                }
                catch(Exception)
                {
                    System.Diagnostics.Trace.WriteLine("Pominięto dokument " + item.Numer.ToString() , Common.TraceName);
                }
            }
        }

        /// <summary>
        /// Builds the registers file from purchase and/or sales document definitions, purchases
        /// first, then writes it, sends it and returns a status with the log text. It throws before
        /// sending when the flags yield no register, for example when both flags are false.
        /// </summary>
        internal string Rejestry(Soneta.Business.Session session, bool sprzedaz, bool zakup)
        {
            Registers.ROOT xml_rejestry = new Registers.ROOT();
            string plik = path + "\\registers" +Company_program_id +  ".xml";
            if (zakup)
            {
                Przygotuj_rejestry(session, xml_rejestry, "zakup");
            }
            if(sprzedaz)
            {
                Przygotuj_rejestry(session, xml_rejestry, "sprzedaż");
            }

            // Przygotuj_rejestry adds to REGISTERS without creating it, so the list must already
            // exist on a new root for both the adds and this count to work.
            if (xml_rejestry.REGISTERS.Count() > 0)
            {
                try
                {
                    Create_xml(plik, xml_rejestry);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
                throw new Exception("Brak rejestrów do wysłania ");

            try
            {
                // When Wyslij returns true, the code waits Czekaj(Sek) before Read_log reads the
                // log for the same file, and that text is appended after the success line. A false
                // result returns the interrupted message without reading any log.
                if (Wyslij(plik, Common.RodzajPliku.registers, Company_program_id))
                {
                    Czekaj(Sek);
                    string zwrot = Read_log(plik, Common.RodzajPliku.registers);
                    return "Rejestry wysłane poprawnie.\n" + zwrot;
                }
                else
                    return "Operacja przerwana ";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #region Przygotowanie do wysyłnia formy płatności

        /// <summary>
        /// Adds one PAYMENT_METHOD, with its name and Guid, for each payment method whose Blokada
        /// flag is not set. PAYMENT_METHODS is only appended to, so it must already exist on the
        /// root.
        /// </summary>
        private void Przygotuj_formy_platnosc(Soneta.Business.Session session, Classes.Payment_metod.ROOT xml_formy_platnosci)
        {
            KasaModule kasaModule = KasaModule.GetInstance(session);
            var v = kasaModule.SposobyZaplaty.CreateView();
            v.Condition = v.Condition & !new Soneta.Business.FieldCondition.FieldBool( "Blokada");
            foreach (Row row in v)
            {
                SposobZaplaty item = row as SposobZaplaty;
                Classes.Payment_metod.PAYMENT_METHOD xml_forma_platnosci = new Payment_metod.PAYMENT_METHOD()
                {
                    NAME = item.Nazwa,
                    PAYMENT_METHOD_PROGRAM_ID = item.Guid.ToString()
                };
                xml_formy_platnosci.PAYMENT_METHODS.Add(xml_forma_platnosci);
            }
        }
        #endregion

        /// <summary>
        /// PRzygotowanie do wysyłania informacji o wysokości zobowiązań z tutytuły danin publicznych VAT
        /// </summary>
        private void Przygotuj_informacje(Soneta.Business.Session session, Classes.Financial_Balance.ROOT xml_informacja, PIT dek)
        {
            // Folder month and year come from the declaration's RokMiesiac and are not padded, so
            // month 3 gives "3". The balance object is always created, but its VAT part only for
            // types whose name contains "VAT7_". For any other type VAT stays unset.
            xml_informacja.FOLDER = new Financial_Balance.Folder()
            {
                MONTH = dek.RokMiesiac.Month.ToString(),
                YEAR = dek.RokMiesiac.Year.ToString()
            };
            xml_informacja.FINANCIAL_BALANCE = new Financial_Balance.Financial_Balance();
            if (dek.GetType().Name.Contains("VAT7_"))
            {
                xml_informacja.FINANCIAL_BALANCE.VAT = new Financial_Balance.VAT();
                VAT7 v = (VAT7)dek;
                // VALUE is overwritten step by step: first DoZaplaty, then NaKonto when positive,
                // then NaKonto plus DoPrzeniesienia when there is an amount to carry forward.
                // Example: DoZaplaty 0, NaKonto 100 and DoPrzeniesienia 40 give VALUE "140" and
                // VALUE_TO_SHIFT "40". With DoPrzeniesienia 0 the result is VALUE "100".
                xml_informacja.FINANCIAL_BALANCE.VAT.VALUE = v.DoZaplaty.ToString();
                if( v.NaKonto > 0)
                {
                    xml_informacja.FINANCIAL_BALANCE.VAT.VALUE = v.NaKonto.ToString();
                }
                if (v.DoPrzeniesienia > 0)
                {
                    xml_informacja.FINANCIAL_BALANCE.VAT.VALUE_TO_SHIFT = v.DoPrzeniesienia.ToString();
                    xml_informacja.FINANCIAL_BALANCE.VAT.VALUE = (v.NaKonto + v.DoPrzeniesienia).ToString() ;
                }
            }
        }


        /// <summary>
        /// PRzygotowanie do wysyłania deklaracji 
        /// </summary>
        private void Przygotuj_deklaracje(Soneta.Business.Session session, Declaration.ROOT xml_deklaration, PIT dek, List<Declaration.ATTACHMENT> zalaczniki)
        {
            // METAINF and TAXES are created fresh, so after each call the root holds exactly the
            // one TAX built below.
            xml_deklaration.METAINF = new Declaration.metainf();
            xml_deklaration.TAXES = new List<Declaration.TAX>();
            xml_deklaration.FOLDER = new Declaration.Folder()
            {
                MONTH = dek.RokMiesiac.Month.ToString(),
                YEAR = dek.RokMiesiac.Year.ToString()
            };

            Declaration.TAX xml_tax = new Declaration.TAX()
            {
                DECLARATION_PROGRAM_ID = dek.Guid.ToString(),
                TAX_DETAILS = new Declaration.TAX_DETAILS()
            };

            // The month is left-padded to two digits: 3 becomes "03" and 11 stays "11". PERIOD is
            // the four-digit year followed by those two digits.
            string m = dek.RokMiesiac.Month.ToString();
            if (dek.RokMiesiac.Month < 10)
            {
                m = $"0{dek.RokMiesiac.Month}";
            }
            xml_tax.TAX_DETAILS.PERIOD = $"{dek.RokMiesiac.Year}{m}"; // pole wymagane np. 202101 za styczeń 2021
            
            // Only period lengths of 1, 3 and 12 months map to MONTH, QUARTER and YEAR. Any other
            // length leaves PERIOD_TYPE unset.
            if(dek.Okres.Months == 1)
            {
                xml_tax.TAX_DETAILS.PERIOD_TYPE = "MONTH";
            }
            if (dek.Okres.Months == 3)
            {
                xml_tax.TAX_DETAILS.PERIOD_TYPE = "QUARTER";
            }
            if (dek.Okres.Months == 12)
            {
                xml_tax.TAX_DETAILS.PERIOD_TYPE = "YEAR";
            }

            xml_tax.TAX_DETAILS.TYPE = dek.Typ.ToString(); // wymagane
            // A correction's number is taken as its declaration number minus one, so Numer.Numer 3
            // gives CORRECTION_NO "2". For a declaration with no corrected one, CORRECTION_NO is
            // not set.
            if(dek.DeklaracjaKorygowana != null)
            {
                xml_tax.TAX_DETAILS.CORRECTION_NO = (dek.Numer.Numer - 1).ToString();
            }
            // The deadline is the Termin of the first payment in Platnosci, formatted yyyy-MM-dd.
            // A declaration with no payments falls back to its own Data in the same format.
            if (dek.Platnosci.Count > 0)
            {
                xml_tax.TAX_DETAILS.DEADLINE = dek.Platnosci.ToArray<Platnosc>().First().Termin.ToString("yyyy-MM-dd");
            }
            else
            {
                xml_tax.TAX_DETAILS.DEADLINE = dek.Data.ToString("yyyy-MM-dd");
            }

            // Matches when the runtime type's base class name contains "VAT7". A positive
            // DoZaplaty is sent as is; otherwise a positive NaKonto is sent negated, so NaKonto
            // 100 gives "-100". When both are zero or less, the value is the literal "0.00".
            if (dek.GetType().BaseType.Name.Contains("VAT7") )
            {
                VAT7 deklaracja_vat = (VAT7)dek;
                if (deklaracja_vat.DoZaplaty > 0)
                {
                    xml_tax.TAX_DETAILS.TAX_VALUE = deklaracja_vat.DoZaplaty.ToString();
                }
                else
                {
                    if (deklaracja_vat.NaKonto > 0)
                    {
                        xml_tax.TAX_DETAILS.TAX_VALUE = (-deklaracja_vat.NaKonto).ToString();
                    }
                    else
                    {
                        xml_tax.TAX_DETAILS.TAX_VALUE = "0.00";
                    }
                }
            }
            // Needs the base class name to equal "PIT5" exactly and sends DoZaplaty with no sign
            // handling. For a declaration that matches neither branch, TAX_VALUE stays unset.
            if(dek.GetType().BaseType.Name.Equals("PIT5") )
            {
                PIT5 deklaracja_vat = (PIT5)dek;
                xml_tax.TAX_DETAILS.TAX_VALUE = deklaracja_vat.DoZaplaty.ToString();
            }

            // ATTACHMENTS is assigned only when a list is given. The caller's list object is
            // shared by reference, so later changes to it show in the TAX.
            if(zalaczniki != null)
            {
                xml_tax.ATTACHMENTS = zalaczniki;
            }
            xml_deklaration.TAXES.Add(xml_tax);
        }

        #region Przygotowanie do wysyłania rejestrów dla sprzedaży albo zakupu
        ///RODZAJ      =   sprzedaż OR zakup
        private void Przygotuj_rejestry(Soneta.Business.Session session, Registers.ROOT xml_rejestry, string rodzaj)
        {
            // rodzaj must be exactly "zakup" or "sprzedaż", with the Polish letter. Any other
            // value, including a spelling without diacritics, throws before anything is added.
            // Each unblocked document definition of the chosen type becomes one REGISTER, with its
            // Symbol as name and its Guid as id.
            CoreModule coreModule = CoreModule.GetInstance(session);
            View v;
            switch (rodzaj)
            {
                case "zakup":
                    v = coreModule.DefDokumentow.WgTypu[TypDokumentu.Zakup].CreateView();
                    break;
                case "sprzedaż":
                    v = coreModule.DefDokumentow.WgTypu[TypDokumentu.Sprzedaz].CreateView();
                    break;
                default:
                    throw new Exception("Nie eksportujemy rejestrów " + rodzaj);
            }
            v.Condition &= !new Soneta.Business.FieldCondition.FieldBool("Blokada");
            foreach (Row row in v)
            {
                DefinicjaDokumentu item = row as DefinicjaDokumentu;
                Registers.REGISTER xml_rejestr = new Registers.REGISTER()
                {
                    NAME = item.Symbol,
                    REGISTER_PROGRAM_ID = item.Guid.ToString()
                };
                xml_rejestry.REGISTERS.Add(xml_rejestr);
            }
        }

        #endregion

        #region Przygotowanie do wysyłania centrów kosztów

        internal string Centra(Session session, string wymiar)
        {
            // Sends the unblocked cost centres as values of one ENUM dimension named by wymiar,
            // with the fixed code "CentrumKosztow". Each value uses the centre's Nazwa as code and
            // its Opis as description.
            CentraKosztow cp = CoreModule.GetInstance(session).CentraKosztow;
            AnalitFeatures.ROOT xml_analitycznice = new AnalitFeatures.ROOT();
                //centra_kosztów
            string plik = path + "\\centra_kosztow" + Company_program_id + ".xml";
            xml_analitycznice.DIMENSIONS = new List<AnalitFeatures.DIMENSION>();

                AnalitFeatures.DIMENSION xml_a_feature = new AnalitFeatures.DIMENSION()
                {
                    NAME = wymiar,
                    CODE = "CentrumKosztow",
                    TYPE = "ENUM",
                    DIMENSION_VALUES = new List<AnalitFeatures.DIMENSION_VALUE>()
                };


            // Blocked centres (Zablokowane) are skipped rather than sent as inactive, so every
            // value sent has IS_ACTIVE "true".
            foreach (CentrumKosztow item in cp)
            {
                if (!item.Zablokowane)
                {
                    AnalitFeatures.DIMENSION_VALUE xml_di = new AnalitFeatures.DIMENSION_VALUE()
                    {
                        CODE = item.Nazwa,
                        DESCRIPTION = item.Opis,
                        IS_ACTIVE = "true"
                    };
                    xml_a_feature.DIMENSION_VALUES.Add(xml_di);
                }
            }
                xml_analitycznice.DIMENSIONS.Add(xml_a_feature);
            
            if ( (xml_analitycznice.DIMENSIONS != null) && (xml_analitycznice.DIMENSIONS.Count() > 0))
            {
                try
                {
                    Create_xml(plik, xml_analitycznice);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
                throw new Exception("Brak zdefinowanych centrów kosztów");

            try
            {
                // Same send step as the other exports, but with file kind cechy and the extra
                // "1.11" argument to Wyslij. The returned text joins the dimension name with the
                // log output.
                if (Wyslij(plik, Common.RodzajPliku.cechy, Company_program_id, "1.11"))
                {
                    Czekaj(Sek);
                    string zwrot = Read_log(plik, Common.RodzajPliku.cechy);
                    return $"Centra kosztów wysłane jako wymiar {wymiar}" + zwrot;
                }
                else
                    return "Operacja przerwana";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region Przygotowanie do wysyłania kont zespołów 4,5,7
        /// <summary>
        /// zespół 5
        /// </summary>
        internal string Plan_kont(Soneta.Business.Session session, OkresObrachunkowy okres, string wymiar, bool analityczne)
        {
            // Sends group 5 accounts of the given accounting period as values of one ENUM
            // dimension whose name and code are both wymiar. Each value uses the account Symbol as
            // code and Nazwa as description, and is marked active.
            Konta ks = KsiegaModule.GetInstance(session).Konta;

                AnalitFeatures.ROOT xml_analitycznice = new AnalitFeatures.ROOT();
            string plik = path + "\\wymiar_piatki" + Company_program_id + ".xml";
            xml_analitycznice.DIMENSIONS = new List<AnalitFeatures.DIMENSION>();

                AnalitFeatures.DIMENSION xml_a_feature = new AnalitFeatures.DIMENSION()
                {
                    NAME = wymiar,
                    CODE = wymiar,
                    TYPE = "ENUM",
                    DIMENSION_VALUES = new List<AnalitFeatures.DIMENSION_VALUE>()
                };


            View v = ks.CreateView();
            v.Condition &= new Soneta.Business.FieldCondition.Equal("Okres", okres);
            v.Condition &= new Soneta.Business.FieldCondition.Equal("Grupa", "5");
            
            // With analityczne false, only accounts flagged Syntetyczne are taken. With true, the
            // synthetic filter is dropped and only accounts whose ZabronioneKsiegowanie is false
            // are kept, so accounts closed for booking are left out.
            if (!analityczne)
            {
                v.Condition &= new Soneta.Business.FieldCondition.FieldBool("Syntetyczne");
            }
            else
            {
                v.Condition &= new Soneta.Business.FieldCondition.Equal("ZabronioneKsiegowanie",false);
            }

            foreach (Row row in v)
            {
                Konto item = row as Konto;
                AnalitFeatures.DIMENSION_VALUE xml_di = new AnalitFeatures.DIMENSION_VALUE()
                {
                    CODE = item.Symbol,
                    DESCRIPTION = item.Nazwa,
                    IS_ACTIVE = "true"
                };
                xml_a_feature.DIMENSION_VALUES.Add(xml_di);
            }

            xml_analitycznice.DIMENSIONS.Add(xml_a_feature);
            if ((xml_analitycznice.DIMENSIONS != null) && (xml_analitycznice.DIMENSIONS.Count() > 0))
            {
                try
                {
                    Create_xml(plik, xml_analitycznice);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
                throw new Exception("Brak kont zespołu 5 ");

            try
            {
                // Uses the same cechy file kind and "1.11" argument as the cost-centre export. The
                // wymiar_piatki file name keeps this file apart from the centra_kosztow one.
                if (Wyslij(plik, Common.RodzajPliku.cechy, Company_program_id, "1.11"))
                {
                    Czekaj(Sek);
                    string zwrot = Read_log(plik, Common.RodzajPliku.cechy);
                    return $"Konta zespołu 5 wysłane jako wymiar {wymiar}" + zwrot;
                }
                else
                    return "Operacja przerwana";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Collects accounts of groups 4, 5 and 7, as chosen by the flags, into one categories
        /// file, then writes and sends it. Each chosen group gets a fresh view with the period and
        /// the synthetic-or-bookable filter. A fresh view is needed because Przygotuj_kategorie
        /// adds its group condition to the view it receives; reusing one view would AND two group
        /// values together and match no account.
        /// </summary>
        internal string Plan_kont(Soneta.Business.Session session,  bool czworki, bool piatki, bool siodemki, OkresObrachunkowy okres, bool analityczne)
        {
            Category.ROOT xml_categorie = new Category.ROOT();
            string plik = path + "\\categories" + Company_program_id + ".xml";
            Konta ks = KsiegaModule.GetInstance(session).Konta;
            View v = ks.CreateView();
            if (czworki)
            {
                v = ks.CreateView();
                v.Condition &= new Soneta.Business.FieldCondition.Equal("Okres", okres);
                if (!analityczne)
                {
                    v.Condition &= new Soneta.Business.FieldCondition.FieldBool("Syntetyczne");
                }
                else
                {
                    v.Condition &= new Soneta.Business.FieldCondition.Equal("ZabronioneKsiegowanie",false);
                }
                Przygotuj_kategorie("4", v, xml_categorie);
            }
            if(piatki)
            {
                v = ks.CreateView();
                v.Condition &= new Soneta.Business.FieldCondition.Equal("Okres", okres);
                if (!analityczne)
                {
                    v.Condition &= new Soneta.Business.FieldCondition.FieldBool("Syntetyczne");
                }
                else
                {
                    v.Condition &= new Soneta.Business.FieldCondition.Equal("ZabronioneKsiegowanie",false);
                }
                Przygotuj_kategorie("5", v, xml_categorie);
            }
            if(siodemki)
            {
                v = ks.CreateView();
                v.Condition &= new Soneta.Business.FieldCondition.Equal("Okres", okres);
                if (!analityczne)
                {
                    v.Condition &= new Soneta.Business.FieldCondition.FieldBool("Syntetyczne");
                }
                else
                {
                    v.Condition &= new Soneta.Business.FieldCondition.Equal("ZabronioneKsiegowanie",false);
                }
                Przygotuj_kategorie("7", v, xml_categorie);
            }
                
            // CATEGORIES is created by the first Przygotuj_kategorie call, so entries follow the
            // order 4, 5, 7 and this count covers every chosen group.
            if (xml_categorie.CATEGORIES.Count() > 0)
            {
                try
                {
                Create_xml(plik, xml_categorie);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
                throw new Exception("Brak kont do wysłania");
            try
            {
                if (Wyslij(plik, Common.RodzajPliku.categories, Company_program_id))
                {
                    Czekaj(Sek);
                    string zwrot = Read_log(plik, Common.RodzajPliku.categories);
                    return "Konta wysłane poprawnie" + zwrot;
                }
                else
                    return "Operacja przerwana";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Adds the Grupa condition to v, then one CATEGORY for each matching account. Each uses
        /// the Symbol as name, the full name cut to 255 characters as description, the Guid as id
        /// and the account Kod as CODE_NETTO. The root's list is created lazily, so repeated calls
        /// append to the same list.
        /// </summary>
        private void Przygotuj_kategorie(string grupa, View v, Category.ROOT xml_categorie)
        {
            v.Condition &= new Soneta.Business.FieldCondition.Equal("Grupa", grupa);

            if (xml_categorie.CATEGORIES == null)
            {
                xml_categorie.CATEGORIES = new List<Category.CATEGORY>();
            }

            foreach (Row row in v)
            {
                Konto item = row as Konto;
                Category.CATEGORY xml_category = new Category.CATEGORY()
                {
                    NAME = item.Symbol,
                    DESCRIPTION = Przytnij(item.NazwaPelna, 255, " nazwa konta (opis kategorii)"),
                    CATEGORY_PROGRAM_ID = item.Guid.ToString()
                };
                if (xml_category.PROGRAM_PARAMETERS == null)
                {
                    xml_category.PROGRAM_PARAMETERS = new Category.Program_parameters();
                }
                xml_category.PROGRAM_PARAMETERS.CODE_NETTO = item.Kod;
                xml_categorie.CATEGORIES.Add(xml_category);
            }
        }

        /// <summary>
        /// Returns null for null, and returns the value unchanged when its length is at most dl.
        /// Longer text is cut to its first dl characters, and a trace line records both versions,
        /// with rodzaj naming the field. Example: a 300-character account name with dl 255 returns
        /// its first 255 characters.
        /// </summary>
        private string Przytnij(string val, int dl, string rodzaj)
        {
            if (val == null) return null;

            if (val.Length <= dl) 
                return val;
            else
            {
                var s = val.Substring(0, dl);
                System.Diagnostics.Trace.WriteLine($"Za długa {rodzaj}: {val}. Opis zostanie sktócony do {dl} znaków: {s} ", Common.TraceName);
                return s;
            }
            
        }

        #endregion

        #region Wysyłanie towarów i klientów 

        /// <summary>
        /// Towary
        /// </summary>
        private void Create_xml_towary(string plik, ref int nie_wyslane_brak_danych, ref int ilosc_wysylanych, ref int nie_wyslane_zablokowane)
        {
            // Walks every goods item in tm.Towary, which Towary_send sets right before calling, so
            // tm must be assigned first. Blocked items are counted in nie_wyslane_zablokowane and
            // skipped. The rest become ARTICLEs flagged for invoices and documents, carrying their
            // unit code.
            Towary.ROOT xml_towary = new Towary.ROOT();
            int dl = 0;
            foreach (Row row in tm.Towary)
            {
                Towar item = row as Towar;
                try
                {
                    dl++;
                    if (item.Blokada)
                    {
                        nie_wyslane_zablokowane += 1;
                        continue;
                    }
                    else
                    {
                        Towary.ARTICLE xml_towar = new Towary.ARTICLE()
                        {
                            ARTICLE_PROGRAM_ID = item.Guid.ToString(),
                            CODE = item.Kod,
                            NAME = item.Nazwa,
                            FOR_INVOICES = "true",
                            FOR_DOCUMENTS = "true",
                            UNIT = item.Jednostka.Kod
                        };
                        // PKWIU is sent only when non-empty. FOREIGN_CODES is created only for an
                        // item with at least one contractor code, so items without such codes keep
                        // a null list. Each foreign code pairs the code text with the contractor's
                        // Kod.
                        if (!string.IsNullOrEmpty(item.PKWiU))
                        {
                            xml_towar.PKWIU = item.PKWiU;
                        }

                        foreach ( KodTwrKontrahent name in item.KodyKontrahenta)
                        {
                            if(xml_towar.FOREIGN_CODES == null)
                            {
                                xml_towar.FOREIGN_CODES = new List<Towary.FOREIGN_CODE>();
                            }
                            Towary.FOREIGN_CODE xml_f = new Towary.FOREIGN_CODE
                            {
                                CODE = name.Kod.Kod.ToString(),
                                CONTRACTOR_SHORT_NAME = name.Kontrahent.Kod
                            };
                            xml_towar.FOREIGN_CODES.Add(xml_f);
                        }


                        xml_towary.ARTICLES.Add(xml_towar);
                    }
                }
                catch(Exception ex)
                {
                    // A failure on one item stops the whole export and is wrapped with that item's
                    // code. Unlike the document scan, no item is skipped silently.
                    throw new Exception("Błąd przy odczycie towaru o kodzie: " + item.Kod, ex);
                }
            }
            // ilosc_wysylanych reports the article count back to the caller. The file is written
            // only when at least one article exists, so zero articles leave no file.
            ilosc_wysylanych = xml_towary.ARTICLES.Count;
            if (ilosc_wysylanych > 0)
            {
                try
                {
                    Create_xml(plik, xml_towary);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

        }

        private ROOT Create_xml_klienci(string plik, ref int nie_wyslane_brak_danych, ref int ilosc_wysylanych, ref int nie_wyslane_zablokowane, Soneta.CRM.Kontrahent kontrahent)
        {
            // Builds an entry for each contractor in the view through dopisz_kontrahenta, writes
            // the file when at least one entry exists and returns the root.
            // nie_wyslane_brak_danych is reset to zero here, while the other counters pass through
            // by reference.
            ROOT xml_klienci = new ROOT();
            View v = crmMod.Kontrahenci.CreateView();
            int dl = 0;
            nie_wyslane_brak_danych = 0;
            // The feature definitions are read from the first contractor only, and the resulting
            // kk flag is passed for every row. v.First() throws on an empty view, so at least one
            // contractor must exist.
            Soneta.CRM.Kontrahent kont = v.First() as Soneta.CRM.Kontrahent;
            bool kk = false;
            if (kont.Features.Definitions.Contains("K_SaldeoSYNC"))
            {
                kk = true;
            }
            foreach (Row row in v)
            {
                Soneta.CRM.Kontrahent item = row as Soneta.CRM.Kontrahent;
                dopisz_kontrahenta(item, ref dl, ref nie_wyslane_zablokowane, xml_klienci, kk);
            }
            ilosc_wysylanych = xml_klienci.CONTRACTORS.Count;
            if (ilosc_wysylanych > 0)
            {
                try
                {
                    Create_xml(plik, xml_klienci);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return xml_klienci;
        }

        /// <summary>
        /// Wysłanie towarów 
        /// </summary>
        internal string Towary_send(Session session)
        {
            string plik = path + "\\towary" + Company_program_id + ".xml";
            int nie_wyslane_zablokowane = 0;
            int ilosc_wysylanych = 0;
            int nie_wyslane_brak_danych = 0;
            // tm must be set here, before Create_xml_towary reads it. The counters start at zero
            // and are filled through ref parameters.
            tm = TowaryModule.GetInstance(session);
            try
            {
                Create_xml_towary(plik, ref nie_wyslane_brak_danych, ref ilosc_wysylanych, ref nie_wyslane_zablokowane);
            }
            catch(Exception ex)
            {
                // Preparation errors are rethrown as a new exception that carries only the inner
                // message text after a fixed prefix.
                throw new Exception($"Błąd podczas przygotowania pliku z towarami do przesłania.\n{ex.Message}");
            }
            string zwrot;
            if (ilosc_wysylanych > 0)
            {
                // When blocked goods were skipped, the user confirms with Yes or No. No returns
                // without sending; Yes, or having no blocked items, goes on to Wyslij with the
                // "1.14" argument.
                if (nie_wyslane_zablokowane > 0)
                {
                    if (MessageBox.Show("Ilość towarów/usług zablokowanych: " + nie_wyslane_zablokowane.ToString()
                        + "\nNie zostaną one wysłane. ", "Czy kontunuować wysyłanie?", MessageBoxButtons.YesNo) == DialogResult.No)
                        return "Wysyłanie towarów/usług przerwane przez użytkownika";
                }
                try
                {
                    if (!Wyslij(plik, Common.RodzajPliku.towary, Company_program_id, "1.14"))
                        return "Operacja przerwana";
                    // After a true Wyslij result the code waits Czekaj(Sek) and uses the log text
                    // for the goods file as the returned status.
                    Czekaj(Sek);
                    zwrot = Read_log(plik, Common.RodzajPliku.towary);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                // With zero articles no file was written, so nothing is sent and a reason text is
                // returned instead of a log.
                string powod = "Brak kotrahentów do wysłania.";
                if (nie_wyslane_brak_danych > 0)
                {
                    powod = $"Brak kotrahentów do wysłania.\nIlość kontahentów nie wysłanych z powodu braku ulicy lub miasta: {nie_wyslane_brak_danych}.";
                }                
                return powod;
            }

            return zwrot;
        }
        #endregion
    }
}
