/*
 * Imports external feature, analytical-description and contractor data into rows of the business
 * framework. Dodaj_cechy walks a list of FEATURE records and writes each value into the row's
 * feature of the same name, choosing among dictionary lookup, date parsing, reflection TryParse or
 * plain text by the feature definition, and writes values it cannot set to the trace under
 * Common.TraceName. The two Dodaj_opis_analityczny overloads add an analytical element for a VAT
 * register or a payment, fill it through Ustaw_wartosc_pola, then hand its features to
 * Dodaj_cechy. UstalKontrahenta finds a contractor by Guid, Dodaj_kontrahenta creates one and
 * counts it in il_nowych_kontrahentow, and Dodaj_cechy and the register overload take their
 * modules from the shared session field.
 */
using dalreFen;
using Soneta.Business;
using Soneta.Business.Db;
using Soneta.Core;
using Soneta.CRM;
using Soneta.Import;
using Soneta.Ksiega;
using Soneta.Types;
using Soneta.Waluty;
using View = Soneta.Business.View;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Linq;


namespace TeldaRia.Classes
{

    public partial class Obsluga
    {
        /** ----------------------------------------------------------------------------
         * Dodaj wymiary dodatkowe 
         * @param features - cechy z api Saldeo
         * @param obiekt_z_cecha - dokument, kontrahent itp.
         * 
         * ------------------------------------------------------------------------------------------
        */

        internal void Dodaj_cechy(List<FEATURE> features, Row obiekt_z_cecha)
        {
            // Each feature is handled on its own; the mapped name and mapped value, when
            // non-empty, take precedence over the raw NAME and VALUE.
            foreach (FEATURE feature in features)
            {
                string nazwa_cechy = (string.IsNullOrEmpty(feature.NAME_MAPPING)) ? feature.NAME : feature.NAME_MAPPING;

                // When the name is REGISTRATIONS but no feature of that name is defined on the
                // row, it falls back to the raw NAME.
                if (nazwa_cechy.Equals("REGISTRATIONS") && !obiekt_z_cecha.Features.Definitions.Contains(nazwa_cechy))
                {
                    nazwa_cechy = feature.NAME; // nie ma napisanej cechy 
                }
                // nr_dok only labels trace messages; it stays empty for any row that is not one of
                // the three register types checked, for example an ElementOpisuZrodla.
                string nr_dok = "";
                if (obiekt_z_cecha is FakturaImportowaEwidencja) nr_dok = ((FakturaImportowaEwidencja)obiekt_z_cecha).NumerDokumentu;
                if (obiekt_z_cecha is Soneta.EwidencjaVat.HandlowyEwidencja) nr_dok = ((Soneta.EwidencjaVat.HandlowyEwidencja)obiekt_z_cecha).NumerDokumentu;
                if (obiekt_z_cecha is ElementOpisuEwidencji) nr_dok = ((ElementOpisuEwidencji)obiekt_z_cecha).Ewidencja.NumerDokumentu;
                // Set only when the filtered dictionary assignment fails, so the generic "missing
                // in dictionary" message further down is not written a second time.
                bool jest_blad_cechy = false;
                // Rows with no definition of this name go to the cost-centre or logging branches
                // at the end.
                if (obiekt_z_cecha.Features != null && obiekt_z_cecha.Features.Definitions.Contains(nazwa_cechy)) // istnieje cecha o takiej nazwie
                {
                    string wartosc_cechy = (string.IsNullOrEmpty(feature.VALUE_MAPPING)) ? feature.VALUE : feature.VALUE_MAPPING;

                    // An empty value leaves the feature as it is and writes nothing to the trace.
                    if (!string.IsNullOrEmpty(wartosc_cechy))
                    {
                        // A reference table marks a dictionary feature: the text must be resolved
                        // to a row, first through the definition's list, then by scanning the
                        // whole table.
                        if (obiekt_z_cecha.Features.Definitions[nazwa_cechy].ReferenceTable != null) // cecha słownikowa
                        {
                            // The global definition is looked up by name in the module of the
                            // session field; First needs at least one definition with this name.
                            FeatureDefinition f = BusinessModule.GetInstance(session).FeatureDefs.Rows.Cast<FeatureDefinition>().Where(df => df.Name == nazwa_cechy).First();
                            // A null LookupInfo skips both list-based attempts, so only the
                            // full-table scan below can set the value.
                            LookupInfo lookup_Info = (LookupInfo)f.InvokeGetListStatic(obiekt_z_cecha.Session);
                            // For filter-algorithm features over ElemSlownikow the value is
                            // matched against Symbol; with no match FirstOrDefault gives null,
                            // that null is assigned, and the full-table scan below still runs.
                            if (f.Algorithm == FeatureAlgorithm.Filter && f.ReferenceTableItem.ToString() == "ElemSlownikow" && lookup_Info != null)
                            {
                                // jest filter
                                ElemSlownika elemSlownika = ((View)(lookup_Info.Items.First().DataSource)).Cast<ElemSlownika>().Where(elem => elem.Symbol == wartosc_cechy).FirstOrDefault();
                                // A failed assignment is logged and flagged instead of stopping
                                // the import of the remaining features.
                                try
                                {
                                    FeatureDefinition fd = obiekt_z_cecha.Features.Definitions[nazwa_cechy];
                                    obiekt_z_cecha.Features[fd] = elemSlownika;
                                }
                                catch
                                {
                                    jest_blad_cechy = true;
                                    Trace.WriteLine(string.Format("Dokument {0} -  Wartość cechy słownikowej '{1}' nie została ustawiona." +
                                                                  "Nie można odnależć cechy. Skontaktuj się z administratorem systemu. Sprawdż poprawność cechy."
                                                                  , nr_dok, nazwa_cechy), Common.TraceName);

                                }
                            }
                            else  // moze byc filter ale nie ma slownika
                            {
                                // Other lists are matched on the row's ToString text; the first
                                // equal row wins.
                                if (lookup_Info != null) //istnieje lookup_Info,filtrz nie zadziałał/nie dotyczy
                                {
                                    View lista = (View)(lookup_Info.Items.First().DataSource);
                                    foreach (Soneta.Business.Row item in lista)
                                    {
                                        if (item.ToString() == wartosc_cechy)
                                        {
                                            obiekt_z_cecha.Features[nazwa_cechy] = item;
                                            break;
                                        }
                                    }
                                }
                            }

                            // Reached when neither list attempt gave a value, including a null
                            // lookup or an unmatched symbol.
                            if (obiekt_z_cecha.Features[nazwa_cechy] == null)
                            {
                                // nie ma w ustawionym filtrze
                                foreach (Soneta.Business.Row item in obiekt_z_cecha.Features.Definitions[nazwa_cechy].ReferenceTable.CreateView())
                                {
                                    // Rows implementing IElementSlownika are compared by Segment;
                                    // for other rows the cast throws and the catch compares their
                                    // ToString text instead.
                                    try
                                    {
                                        if (((Soneta.Core.IElementSlownika)item).Segment.Equals(wartosc_cechy))
                                        {
                                            obiekt_z_cecha.Features[nazwa_cechy] = item; break;
                                        }
                                    }
                                    catch
                                    {
                                        if (item.ToString().Equals(wartosc_cechy))
                                        {
                                            obiekt_z_cecha.Features[nazwa_cechy] = item; break;
                                        }
                                    }
                                }
                            }
                            // Also fires when a row was set but its text is empty; suppressed when
                            // the filter branch already logged its failure.
                            if ((obiekt_z_cecha.Features[nazwa_cechy] == null || string.IsNullOrEmpty(obiekt_z_cecha.Features[nazwa_cechy].ToString())) && !jest_blad_cechy)
                            {
                                Trace.WriteLine(string.Format("Dokument {0} -  Wartość cechy'{1}' nie została ustawiona. Brak wartości '{2}' w słowniku",
                                    nr_dok, nazwa_cechy, wartosc_cechy), Common.TraceName);
                            }
                        }
                        else
                        {
                            // cecha zwykła

                            Type tip = obiekt_z_cecha.Features.Definitions[nazwa_cechy].FeatureType;

                            // Dispatch on the feature type name: Date, Currency, other non-string
                            // types through TryParse, and string as given.
                            if (tip.Name.Equals("Date"))
                            {
                                // The default DateTime marks failure: if Data throws, the value
                                // stays default and the message at the else branch is written as
                                // well, so a bad date gives two trace lines.
                                DateTime dateTime = new DateTime();
                                try
                                {
                                    // The cast requires Data to return a boxed DateTime; any
                                    // exception here is caught and logged.
                                    dateTime = (DateTime)Data(wartosc_cechy);
                                }
                                catch
                                {
                                    Trace.WriteLine(string.Format("Dokument {0} - Nie poprawna wartość cechy typu data '{2}'. Wartośc wymiaru '{1}' nie została ustawiona", nr_dok, nazwa_cechy, wartosc_cechy), Common.TraceName);
                                }
                                if (dateTime != default)
                                {
                                    // The framework Date type wraps the parsed DateTime before it
                                    // is stored.
                                    obiekt_z_cecha.Features[nazwa_cechy] = new Date(dateTime);
                                }
                                else
                                {
                                    Trace.WriteLine(string.Format("Dokument {0} -  Wartośc wymiaru '{1}' nie została ustawiona", nr_dok, nazwa_cechy), Common.TraceName);
                                }
                            }
                            else if (tip.Name.Equals("Currency"))
                            {
                                // Features holding an amount with currency are never filled, only
                                // reported.
                                Trace.WriteLine(string.Format("Dokument {0} wartości cech typu Kwota z walutą nie są uzupełniane.", nr_dok), Common.TraceName);
                            }
                            else if (!tip.Name.ToLower().Equals("string"))
                            {
                                // Finds a public static TryParse(string, out T) on the feature
                                // type itself; the out value comes back in parameters[1]. For an
                                // Int32 feature, "12" gives success true and 12.
                                MethodInfo methodInfo = tip.GetMethod("TryParse", BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof(string), tip.MakeByRefType() }, null);
                                object[] parameters = { wartosc_cechy, null };
                                bool success = (bool)methodInfo.Invoke(null, parameters);
                                if (success)
                                {
                                    object value = parameters[1];
                                    obiekt_z_cecha.Features[nazwa_cechy] = value;
                                }
                                else
                                {
                                    Trace.WriteLine(string.Format("Dokument {0} -  Wartośc wymiaru '{1}' nie została ustawiona ", nr_dok, nazwa_cechy), Common.TraceName);
                                }
                            }
                            else
                            {
                                // Text features take the value unchanged, with no length limit
                                // applied.
                                obiekt_z_cecha.Features[nazwa_cechy] = wartosc_cechy;
                            }
                        }
                    }
                }
                else if (obiekt_z_cecha.GetType().Name == "ElementOpisuEwidencji" || obiekt_z_cecha is ElementOpisuZrodla)
                {
                    // For analytical elements without such a feature, the name CentrumKosztow is
                    // treated as the element's cost centre; the exact type name check matches
                    // ElementOpisuEwidencji but not subclasses.
                    if (nazwa_cechy == "CentrumKosztow")
                    {
                        // The value is looked up by name in the WgNazwy index of cost centres from
                        // the core module of the session field.
                        string wartosc = "";

                        if (string.IsNullOrEmpty(feature.VALUE_MAPPING))
                        {
                            wartosc = feature.VALUE;
                        }
                        else
                        {
                            wartosc = feature.VALUE_MAPPING;
                        }

                        ((ElemOpisuAnalitycznego)obiekt_z_cecha).CentrumKosztow = CoreModule.GetInstance(session).CentraKosztow.WgNazwy[wartosc];
                    }
                    else
                    {
                        // Any other missing name on an analytical element is logged and skipped.
                        Trace.WriteLine(string.Format("Dokument {0}: W bazie danych nie ma cechy  o nazwie {1} dla obiektu. ", nr_dok, nazwa_cechy), Common.TraceName);
                    }
                }
                else {

                    // Rows of every other type with no such feature are logged and skipped.
                    Trace.WriteLine(string.Format("Dokument {0}: W bazie danych nie ma cechy  o nazwie {1} dla obiektu. ", nr_dok, nazwa_cechy), Common.TraceName);
                }
            }
        }


        /**
         * ustawia tabele nbp 
         * 
         */
        internal TabelaKursowa UstawTabeleKursowa(Session session)
        {
            // Versions above 10 search the table by its name and return it only when exactly one
            // row matches; older versions read the NBP property. For example "11.5" parses to 11.5
            // and takes the search path.
            WalutyModule waluty = WalutyModule.GetInstance(session);
            // jezxeli źródło jest wyższe niż 10 wersja uzywa innej metody na odczyt 

            if (UstalWersje(Soneta.Tools.CoreTools.Version) > 10) // po zmianie na większą niż w Enova2018
            {
                View view = waluty.TabeleKursowe.CreateView();
                view.Condition &= new FieldCondition.Equal("Nazwa", "NBP - kurs średni");
                // No match or several matches give null, so callers must handle a null table.
                if (view.Count == 1) return (TabelaKursowa)(view.First());
                else return null;
            }
            return waluty.TabeleKursowe.NBP;

        }

        /// <summary>
        /// Both separators are turned into the current culture's decimal separator before parsing,
        /// so "10.5" parses to 10.5 under a comma or dot culture; an unparseable string gives 0,
        /// which selects the NBP property path.
        /// </summary>
        private double UstalWersje(string p)
        {
            p = p.Replace(",", ".").Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
            double.TryParse(p, out double v);
            return v;
        }


        /**
         * Obsługuje opis analityczny dla ewidencji dokumenst
         * 
         */

        private void Dodaj_opis_analityczny(Soneta.EwidencjaVat.HandlowyEwidencja ewidencja, KsiegaModule ks, ANALYTICAL_DESC opis, decimal kurs, string waluta)
        {
            // The element constructor needs the concrete register type; any register that is not
            // ZakupEwidencja is cast to SprzedazEwidencja.
            ElementOpisuEwidencji opis_analityczny = null;
            if (ewidencja is Soneta.EwidencjaVat.ZakupEwidencja)
            {
                opis_analityczny = new ElementOpisuEwidencji((Soneta.EwidencjaVat.ZakupEwidencja)ewidencja);
            }
            else
            {
                opis_analityczny = new ElementOpisuEwidencji((Soneta.EwidencjaVat.SprzedazEwidencja)ewidencja);
            }

            // The element joins OpisAnalityczny before its fields are set and before Dodaj_cechy
            // writes features to it.
            ks.OpisAnalityczny.AddRow(opis_analityczny);
            // Wymiar takes the first non-empty of the mapping, the name and Common.TraceName, cut
            // to 128 characters.
            opis_analityczny.Wymiar = Ustaw_wartosc_pola(128, opis.DIMENSION_MAPPING, opis.DIMENSION_NAME, Common.TraceName);

            // Symbol prefers the net account, then the symbol, then the register description.
            opis_analityczny.Symbol = Ustaw_wartosc_pola(128, opis.NETTO_ACCOUNT, opis.SYMBOL, ewidencja.Opis);
            if (!String.IsNullOrEmpty(opis.NETTO))
            {
                decimal netto = 0;
                // Dots become commas before parsing with the current culture; a failed parse
                // leaves netto at 0. Under a comma culture, NETTO "100.50" with kurs 4.2 gives
                // Kwota 422.10 PLN and KwotaDodatkowa 100.50 in the given currency.
                decimal.TryParse(opis.NETTO.Replace(".", ","), out netto);
                opis_analityczny.Kwota = new Currency(netto * kurs, "PLN");
                opis_analityczny.KwotaDodatkowa = new Currency(netto, waluta);
            }
            // The final literal is never empty, so the generic "saldeo brak danych" fallback
            // cannot reach Opis.
            opis_analityczny.Opis = Ustaw_wartosc_pola(80, opis.DESCRIPTION, opis.SYMBOL, ewidencja.Opis, "brak opisu");
            // Features are applied last, after the element has its amounts and texts.
            if (opis.FEATURES != null && opis.FEATURES.Count > 0)
            {
                Dodaj_cechy(opis.FEATURES, opis_analityczny);
            }
        }
        /* dla zaplat*/
        private void Dodaj_opis_analityczny(Soneta.Kasa.Zaplata zaplata, KsiegaModule ks, ANALYTICAL_DESC opis, decimal kurs, string waluta)
        {
            // Unlike the register overload, Wymiar falls back to "saldeo", a zero rate counts as
            // 1, and Kwota uses the absolute net value.
            ElementOpisuZrodla opis_analityczny = new ElementOpisuZrodla(zaplata);
            ks.OpisAnalityczny.AddRow(opis_analityczny);
            opis_analityczny.Wymiar = Ustaw_wartosc_pola(128, opis.DIMENSION_MAPPING, opis.DIMENSION_NAME, "saldeo");

            opis_analityczny.Symbol = Ustaw_wartosc_pola(128, opis.NETTO_ACCOUNT, opis.SYMBOL, zaplata.Opis);
            if (!string.IsNullOrEmpty(opis.NETTO))
            {
                decimal netto = 0;
                decimal.TryParse(opis.NETTO.Replace(".", ","), out netto);
                // Example: NETTO "-50" with kurs 0 gives Kwota 50 PLN and KwotaDodatkowa -50 in
                // the given currency.
                if (kurs == 0) kurs = 1;
                opis_analityczny.Kwota = new Currency(Math.Abs(netto) * kurs, "PLN");
                opis_analityczny.KwotaDodatkowa = new Currency(netto, waluta);
            }
            opis_analityczny.Opis = Ustaw_wartosc_pola(80, opis.DESCRIPTION, opis.SYMBOL, zaplata.Opis, "brak opisu"); ;
            if (opis.FEATURES != null && opis.FEATURES.Count > 0)
            {
                Dodaj_cechy(opis.FEATURES, opis_analityczny);
            }
        }

        /// <summary>
        /// Returns the first non-null, non-empty argument cut to dl characters; with dl 5 and ("",
        /// "abcdefg") the result is "abcde". When every argument is empty, the fixed text is
        /// returned without truncation.
        /// </summary>
        internal string Ustaw_wartosc_pola(int dl, params string[] wartosci)
        {
            for (int i = 0; i < wartosci.Length; i++)
            {
                if (!string.IsNullOrEmpty(wartosci[i]))
                {
                    return (wartosci[i].Length < dl) ? wartosci[i] : wartosci[i].Substring(0, dl);
                }
            }
            return "saldeo brak danych";
        }

        /**
         * Ustala kontrahenta 
         * 
         */

        internal Kontrahent UstalKontrahenta(CONTRACTOR_BASE contractor, Soneta.CRM.CRMModule crm, ref CONTRACTOR_BASE saldeo_contractor, ref string info)
        {
            Soneta.Business.View view;
            Guid g;
            // A contractor carrying its own program id must give a valid Guid; the search result
            // may be null when no contractor has that Guid.
            if (!string.IsNullOrEmpty(contractor.CONTRACTOR_PROGRAM_ID))
            {

                view = crm.Kontrahenci.CreateView();
                try
                {
                    g = new Guid(contractor.CONTRACTOR_PROGRAM_ID); // kontrahent saldeo posiada id programu
                }
                catch
                {
                    // Every parse failure is replaced by this message naming the contractor.
                    throw new Exception(string.Format("Kontrahent {0} prawdopodobnie zsynchronizowany jest z inną bazą księgową. Proszę skontaktować się z działem obsługi Meltevio  "
                        , contractor.FULL_NAME));
                }
                view.Condition &= new FieldCondition.Equal("Guid", g);
                return (Kontrahent)view.GetFirst();
            }
            else if (string.IsNullOrEmpty(saldeo_contractor.CONTRACTOR_PROGRAM_ID)) throw new Exception("Bład ustalenie kontahenta. Contractor_Program_id jest pusty. ");
            // Otherwise the id of saldeo_contractor is used; an empty id already threw above, and
            // a malformed one makes the Guid constructor throw FormatException.
            Guid g_id_programu = new Guid(saldeo_contractor.CONTRACTOR_PROGRAM_ID); // id eksportu

            view = crm.Kontrahenci.CreateView();
            view.Condition &= new FieldCondition.Equal("Guid", g_id_programu);
            // Returns null when no contractor has that Guid.
            if (view.GetFirst() != null) return (Kontrahent)view.GetFirst();
            return null;
        }

        /**
         * Dodaje kontrahenta
         * 
         */
        private Kontrahent Dodaj_kontrahenta(CONTRACTOR_BASE contraktor, Soneta.CRM.CRMModule crm, Soneta.Core.CoreModule core, bool kod_generuje_enova)
        {
            // The row is added before Kod is set, so a duplicate code raises
            // DuplicatedRowException inside the try below.
            Kontrahent k = new Kontrahent();
            crm.Kontrahenci.AddRow(k);
            try
            {
                // When kod_generuje_enova is true, Kod is left for the system to assign.
                if (!kod_generuje_enova)
                {
                    k.Kod = Przypisz_wartosc(contraktor.SHORT_NAME, 20);
                }
                // Stores the external CONTRACTOR_ID in the named feature of the new contractor.
                k.Features["dravevan_saldeo_kontrahent_id"] = contraktor.CONTRACTOR_ID;
            }
            catch (Soneta.Business.DuplicatedRowException)
            {
                // The modal box waits for the user; the half-built row is then deleted and null
                // returned, so callers must handle null.
                MessageBox.Show(string.Format("W Enovie jest juz kontrahent o kodzie {0}.\nNie jest on zsynchronizowany z Saldeo. " +
                    "Proszę wysłać kontrahentów następnie powtórzyć import dokumentów", Przypisz_wartosc(contraktor.SHORT_NAME, 20)), "Uwaga", MessageBoxButtons.OK);
                k.Delete();
                return null;
            }
            // Each text is cut from the start to the field's limit by Przypisz_wartosc; null
            // inputs become empty strings.
            k.Nazwa = Przypisz_wartosc(contraktor.FULL_NAME, 240);
            k.EuVAT = Przypisz_wartosc(contraktor.VAT_NUMBER, 16);
            k.Adres.Miejscowosc = Przypisz_wartosc(contraktor.CITY, 26);
            k.Adres.KodKraju = Przypisz_wartosc(contraktor.COUNTRY_ISO3166A2, 2);

            // Only a country code of exactly "PL" uses the Polish postal field; any other or empty
            // code uses the foreign one, and the postal code is not truncated.
            if (k.Adres.KodKraju.Equals("PL"))
            {
                k.Adres.KodPocztowyS = contraktor.POSTCODE;
            }
            else
            {
                k.Adres.ZagranicznyKodPocztowy = contraktor.POSTCODE;
            }

            k.Adres.Ulica = Przypisz_wartosc(contraktor.STREET, 50);

            if (contraktor.PROGRAM_PARAMETERS != null)
            {
                if (contraktor.PROGRAM_PARAMETERS.FINAL != null)
                {
                    // Only the exact text "TRUE" gives Finalny; any other non-null text gives
                    // PodmiotGospodarczy.
                    k.StatusPodmiotu = contraktor.PROGRAM_PARAMETERS.FINAL.Equals("TRUE") ? StatusPodmiotu.Finalny : StatusPodmiotu.PodmiotGospodarczy;
                }
                if (contraktor.PROGRAM_PARAMETERS.AREA != null)
                {
                    // Each known AREA code sets the sale and purchase kinds to the same value;
                    // unknown codes leave both unchanged.
                    switch (contraktor.PROGRAM_PARAMETERS.AREA)
                    {
                        case "EU":
                            k.RodzajPodmiotu = RodzajPodmiotu.Unijny;
                            k.RodzajPodmiotuZakup = RodzajPodmiotu.Unijny;
                            break;
                        case "NON_EU":
                            k.RodzajPodmiotu = RodzajPodmiotu.Zagraniczny;
                            k.RodzajPodmiotuZakup = RodzajPodmiotu.Zagraniczny;
                            break;
                        case "EU_3":
                            k.RodzajPodmiotu = RodzajPodmiotu.UnijnyTrójstronny;
                            k.RodzajPodmiotuZakup = RodzajPodmiotu.UnijnyTrójstronny;
                            break;
                        case "NON_EU_TRAVEL":
                            k.RodzajPodmiotu = RodzajPodmiotu.ZagranicznyBezVAT;
                            k.RodzajPodmiotuZakup = RodzajPodmiotu.ZagranicznyBezVAT;
                            break;

                        case "NO_VAT":
                            k.RodzajPodmiotu = RodzajPodmiotu.KrajowyPodatnikNabywca;
                            k.RodzajPodmiotuZakup = RodzajPodmiotu.KrajowyPodatnikNabywca;
                            break;
                        case "COUNTRY":
                            k.RodzajPodmiotu = RodzajPodmiotu.Krajowy;
                            k.RodzajPodmiotuZakup = RodzajPodmiotu.Krajowy;
                            break;
                    }
                }
            }
            // Counts only contractors that passed the duplicate check; the null return path skips
            // it.
            il_nowych_kontrahentow++;
            return k;
        }

        /// <summary>
        /// Keeps the start: ("abcdef", 4) gives "abcd"; null gives an empty string.
        /// </summary>
        private string Przypisz_wartosc(string wartosc, int max_dl)
        {
            if (wartosc != null)
            {
                return wartosc.Length > max_dl ? wartosc.Substring(0, max_dl) : wartosc;
            }
            return string.Empty;
        }

        /// <summary>
        /// Keeps the end: ("abcdef", 4) gives "cdef"; null gives an empty string.
        /// </summary>
        private string Przypisz_wartosc_obetnij_poczatek(string wartosc, int max_dl)
        {
            if (wartosc != null)
            {
                return wartosc.Length > max_dl ? wartosc.Substring(wartosc.Length - max_dl) : wartosc;
            }
            return string.Empty;
        }

        /// <summary>
        /// Splits pozN into two parts whose sums equal the original amounts; pozO receives one part
        /// and pozN keeps the other. The larger VAT part goes to pozO and the larger net part to
        /// pozN.
        /// </summary>
        private void Podziel_vat(Pozycja_VAT pozN, Pozycja_VAT pozO)
        {
            // Decimal.Round rounds midpoints to even, so a VAT of 0.05 gives polowa_vat 0.02 and a
            // remainder of 0.03; the compare then puts 0.03 in vat_O and 0.02 in vat_N.
            Decimal polowa_vat = Decimal.Round(pozN.VAT.Value / 2, 2);
            Decimal polowa_netto = Decimal.Round(pozN.Netto.Value / 2, 2);
            decimal vat_O, vat_N;
            if (Decimal.Compare(polowa_vat, pozN.VAT.Value - polowa_vat) > 0)
            {
                vat_O = polowa_vat;
                vat_N = pozN.VAT.Value - polowa_vat;
            }
            else
            {
                vat_N = polowa_vat;
                vat_O = pozN.VAT.Value - polowa_vat;
            }
            decimal netto_N, netto_O;
            // For a net of 0.07, polowa_netto is 0.04 against a remainder of 0.03, so netto_N gets
            // 0.04 and netto_O 0.03.
            if (Decimal.Compare(polowa_netto, pozN.Netto.Value - polowa_netto) > 0)
            {
                netto_N = polowa_netto;
                netto_O = pozN.Netto.Value - polowa_netto;
            }
            else
            {
                netto_O = polowa_netto;
                netto_N = pozN.Netto.Value - polowa_netto;
            }
            // New Currency values are built from the plain amounts, without a currency code.
            pozO.Netto = new Currency(netto_O);
            pozO.VAT = new Currency(vat_O);

            pozN.Netto = new Currency(netto_N);
            pozN.VAT = new Currency(vat_N);
        }

    }
}
