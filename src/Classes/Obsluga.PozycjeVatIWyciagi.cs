/*
 * Turns imported document items into VAT register positions and imports bank statements from a
 * response file. Kolejny_el_vat maps one ITEM to a Pozycja_VAT: it picks a rate code and resolves
 * it with UstalStawkeVAT, then classifies the position from the item's program parameters. It
 * converts amounts to PLN, can split the position in two through Podziel_vat, and merges the
 * result into a shared list through Dopisz_do_listy. ImportWyciagow sends a request through Wyslij
 * and waits for a response XML file, which it deserializes. It then synchronizes the contractors
 * before handing the statements to Przetwarzanie_wyciagow. Both paths report through the shared
 * field wynik, and file names are built from path and Company_program_id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Soneta.Business;
using Soneta.Business.App;
using Soneta.Core;
using Soneta.Ksiega;
using Soneta.Types;
using System.Windows;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using Soneta.Kasa;
using System.Diagnostics;
using System.Windows.Forms;
using Soneta.Handel;
using Soneta.CRM;
using Soneta.Zadania;
using Soneta.Deklaracje;
using dalreFen;
using zenmeRex;


namespace TeldaRia.Classes {
    public partial class Obsluga {

       #region import zbiorczy
       /// <summary>
       /// Returns false only when no rate definition can be resolved, after appending a message to
       /// wynik. It returns true otherwise, including when the item has no amounts at all, in which
       /// case nothing is added to the list.
       /// </summary>
       private bool Kolejny_el_vat (List<Pozycja_VAT> elementy_vat, ITEM it, DokEwidencji ewidencja, Program_parameters parameters, CoreModule core, string waluta, Soneta.EwidencjaVat.EwidencjaVatModule vatm, decimal kurs, bool vat_marza) {
         string vat = "";
         DefinicjaStawkiVat item;
         // Margin VAT forces the code "NP" whatever the item's RATE says; the only later override
         // is the reverse-charge rule below.
         if (vat_marza) {
              vat = "NP"; // stawka vat dla vat marza
         } else {
            // An item without a rate is not rejected; it falls back to "-", and a trace line names
            // the document.
            if (String.IsNullOrEmpty(it.RATE)) {
                Trace.WriteLine(String.Format(@"Dokument {0} ma pozycje z nieustaloną stawką VAT. Przyjęto stawke ""-""", ewidencja.Numer), Common.TraceName);
                vat = "-";
            } else {
                vat = it.RATE;
            }
         }

         bool dodatkowypodzial = false;
         Pozycja_VAT pozycja_VAT = new Pozycja_VAT();

         // Under REVERSE_CHARGE an item rated NP (any case) is switched to "-". UstalStawkeVAT
         // resolves "-" to the definition with code "-", or to the gross 0% definition if there is
         // none.
         if (parameters != null && (parameters.AREA != null) && parameters.AREA.Equals("REVERSE_CHARGE") && !string.IsNullOrEmpty(it.RATE) && it.RATE.ToUpper().Equals("NP")) {
            vat = "-";
         }
         item = UstalStawkeVAT(vat, core);   // definicja stawki  vat      

         if (item == null) {
             // wynik is shared across calls, so it is set to empty only when null and each failure
             // message is appended after earlier ones.
             if (wynik == null) {
                 wynik = "";
             }
             wynik = String.Format("{0}W Enova nie ma stawki: {1}\n. Dokument {2} nie został dodany.\n", wynik, vat, ewidencja.NumerDokumentu);
             return false;
         }
         pozycja_VAT.DefinicjaStawki = item;
         // The test compares the runtime type name exactly, so any other register type, including
         // a differently named subclass, does not get the margin procedure.
         if (vat_marza && ewidencja.GetType().Name.Equals("SprzedazEwidencja")) {
             pozycja_VAT.RodzajSprzedazy = Soneta.EwidencjaVat.RodzajSprzedazyVAT.ProceduraMarzy;
         }

         #region dodatkowo dzielenie VATu
         // When the item has no program parameters, this whole classification block is skipped and
         // the position keeps the defaults of a new Pozycja_VAT.
         if (it.PROGRAM_PARAMETERS != null) {
              if (!string.IsNullOrEmpty(it.PROGRAM_PARAMETERS.COST_TYPE)) {
               // An unknown COST_TYPE leaves the kind untouched. LEASING, FIXED_ASSETS_DISPOSABLE,
               // REAL_ESTATE, TRANSPORT and OTHER_13 set the purchase kind even on a sales
               // register.
               switch (it.PROGRAM_PARAMETERS.COST_TYPE) {
                  case "FUEL":// Paliwo - Enova ma rodzaj "Nie związane z prow. dział."
                    if (ewidencja.GetType().Name.Equals("ZakupEwidencja")) {//
                       pozycja_VAT.Rodzaj = Soneta.EwidencjaVat.RodzajZakupuVAT.Paliwo;
                     }
                     break;
                  case "LEASING":// Z tyt. leasingu i abonamentu - enova jako "Pojazdy samochodowe do 3,5 t"
                     pozycja_VAT.Rodzaj = Soneta.EwidencjaVat.RodzajZakupuVAT.PojazdyDo3500Kg;
                     break;
                  case "FIXED_ASSETS_DISPOSABLE": // Nabycie składnika majątku, którego wartość jest jednostkowo nie większa niż wyrażona w złotych równowartość 10.000 EUR - enova eliminacja składnika majątku
                     pozycja_VAT.Rodzaj = Soneta.EwidencjaVat.RodzajZakupuVAT.Eliminacja;
                     break;
                  case "SERVICES_NP": // Usługi spoza UE - enova ma podobnie z usługi uproszczone
                     if (ewidencja.GetType().Name.Equals("ZakupEwidencja")) {//
                         pozycja_VAT.Rodzaj = Soneta.EwidencjaVat.RodzajZakupuVAT.UslugiUproszczone;
                     }
                     if (ewidencja.GetType().Name.Equals("SprzedazEwidencja")) {
                        pozycja_VAT.RodzajSprzedazy = Soneta.EwidencjaVat.RodzajSprzedazyVAT.UslugiUproszczone;
                     }
                     break;
                  case "SERVICES":  // Usługi krajowe
                     if (ewidencja.GetType().Name.Equals("ZakupEwidencja")) {//
                         pozycja_VAT.Rodzaj = Soneta.EwidencjaVat.RodzajZakupuVAT.Uslugi;
                     }
                     if (ewidencja.GetType().Name.Equals("SprzedazEwidencja")) {
                       // For domestic services on a sales register, REVERSE_CHARGE chooses the
                       // reverse-charge services kind instead of plain services.
                       if (parameters != null && parameters.AREA != null && parameters.AREA.Equals("REVERSE_CHARGE")) {
                           pozycja_VAT.RodzajSprzedazy = Soneta.EwidencjaVat.RodzajSprzedazyVAT.UslugiOdwrotneObciazenie;
                       } else {
                            pozycja_VAT.RodzajSprzedazy = Soneta.EwidencjaVat.RodzajSprzedazyVAT.Uslugi;
                        }
                     }
                     break;
                  case "REAL_ESTATE": // Nieruchomości - Enova "Nieruchomości"
                     pozycja_VAT.Rodzaj = Soneta.EwidencjaVat.RodzajZakupuVAT.Nieruchomosci;
                     break;
                  case "GOOD":
                     if (ewidencja.GetType().Name.Equals("ZakupEwidencja")) { // Towary - Enova "towary"
                         pozycja_VAT.Rodzaj = Soneta.EwidencjaVat.RodzajZakupuVAT.Towary;
                     }
                     if (ewidencja.GetType().Name.Equals("SprzedazEwidencja")) {
                       if (parameters != null && parameters.AREA != null && parameters.AREA.Equals("REVERSE_CHARGE")) {
                           pozycja_VAT.RodzajSprzedazy = Soneta.EwidencjaVat.RodzajSprzedazyVAT.OdwrotneObciazenie;
                       } else {
                           pozycja_VAT.RodzajSprzedazy = Soneta.EwidencjaVat.RodzajSprzedazyVAT.Towary;
                       }
                     }
                     break;
                  case "TRANSPORT": // Usługi transportowe - Enova "usługi transportu publicznego"
                     pozycja_VAT.Rodzaj = Soneta.EwidencjaVat.RodzajZakupuVAT.UslugiTransportuPublicznego;
                     break;
                  case "OTHER_13":
                     pozycja_VAT.Rodzaj = Soneta.EwidencjaVat.RodzajZakupuVAT.Inny;
                     break;
               
               }
         }
              // PARTIAL_50 marks the position as deductible and raises dodatkowypodzial, which
              // later creates a second, non-deductible position. Unknown values leave Odliczenia
              // unset.
              if (!string.IsNullOrEmpty(it.PROGRAM_PARAMETERS.VAT_DEDUCTION_TYPE)) {
                  switch (it.PROGRAM_PARAMETERS.VAT_DEDUCTION_TYPE) {
                      case "NO_DEDUCTION":
                          pozycja_VAT.Odliczenia = Soneta.EwidencjaVat.OdliczeniaVAT.Nieodliczany;
                          break;
                      case "FULL_DEDUCTION":
                          pozycja_VAT.Odliczenia = Soneta.EwidencjaVat.OdliczeniaVAT.Odliczany;
                          break;
                      case "WARUNKOWO":
                          pozycja_VAT.Odliczenia = Soneta.EwidencjaVat.OdliczeniaVAT.Warunkowo;
                          break;
                      case "CONDITIONAL":
                          pozycja_VAT.Odliczenia = Soneta.EwidencjaVat.OdliczeniaVAT.Warunkowo;
                          break;
                      case "PARTIAL_50":
                          pozycja_VAT.Odliczenia = Soneta.EwidencjaVat.OdliczeniaVAT.Odliczany;
                          dodatkowypodzial = true;
                          break;
                  }
              }
              // An empty KPiR column becomes "0", so whenever program parameters exist the column
              // is non-null. This matters for the merge search in Dopisz_do_listy.
              if (string.IsNullOrEmpty(it.PROGRAM_PARAMETERS.KOL_KPIR)) {
                  pozycja_VAT.kolumna = "0";
              } else {
                  pozycja_VAT.kolumna = it.PROGRAM_PARAMETERS.KOL_KPIR;
              }
              // Parsing uses the current culture, and a failed parse leaves 0. For example, "50"
              // gives 50, stored below as Percent(0.5).
              decimal nkup_procent = 0;
              if (!string.IsNullOrEmpty(it.PROGRAM_PARAMETERS.NKUP_PERCENT)) {
                  Decimal.TryParse(it.PROGRAM_PARAMETERS.NKUP_PERCENT, out nkup_procent);// dla ksiegi kpir
              }
              pozycja_VAT.NKUP_procent = new Soneta.Types.Percent(nkup_procent / 100);// dla ksiegi kpir

              if (!string.IsNullOrEmpty(it.PROGRAM_PARAMETERS.ECONOMIC_ACTIVITY)) {
                  switch (it.PROGRAM_PARAMETERS.ECONOMIC_ACTIVITY) {
                      case "MIXED_TARGET":
                          pozycja_VAT.Dzialalnosc = Soneta.EwidencjaVat.DzialalnoscGospodarcza.ProwadzonaOcenianyDziałalnosc;
                          break;
                      case "YES":
                          pozycja_VAT.Dzialalnosc = Soneta.EwidencjaVat.DzialalnoscGospodarcza.Prowadzona;
                          break;
                      case "NO":
                          pozycja_VAT.Dzialalnosc = Soneta.EwidencjaVat.DzialalnoscGospodarcza.NieProwadzona;
                          break;

                  }
              }
          
         }
          #endregion
        
          // The amounts start at zero so that a missing or unparsable field counts as 0.
          decimal netto = 0;
          decimal _vat = 0;
          decimal gross = 0;

          // Dots are replaced with commas, which suits a culture whose decimal separator is a
          // comma. For example, "123.45" becomes "123,45" and parses as 123.45 there.
          if (!string.IsNullOrEmpty(it.NETTO)) {
              Decimal.TryParse(it.NETTO.Replace(".", ","), out netto);
          }
          if (!string.IsNullOrEmpty(it.VAT)) {
              Decimal.TryParse(it.VAT.Replace(".", ","), out _vat);
          }
          // Gross is read only when both net and VAT are zero. If gross is missing too, the item
          // is skipped with true and the list is unchanged.
          if (netto == 0 && _vat == 0) {
              if (!string.IsNullOrEmpty(it.GROSS)) {
                  Decimal.TryParse(it.GROSS.Replace(".", ","), out gross);
              } else {
                  return true;
              }
         }

          // Foreign-currency amounts are multiplied by kurs. For example, net 100 with kurs 4.30
          // gives 430, which is then stored as PLN. The currency name comparison is exact and
          // case-sensitive.
          if (!waluta.Equals("PLN")) {
              _vat = _vat * kurs;
              netto = netto * kurs;
              if (gross != 0) {
                  gross = gross * kurs;
              }
          }

          try {
              pozycja_VAT.Netto = new Currency(netto, "PLN");
              pozycja_VAT.VAT = new Currency(_vat, "PLN");
              // Brutto is filled only for gross-only items, since gross stays 0 whenever net or
              // VAT was given.
              if (gross != 0) {
                  pozycja_VAT.Brutto = new Currency(gross, "PLN");
              }
          } catch {
              throw;
          }
          Pozycja_VAT element_vat_dodatkowy = null;

          // The extra position copies the rate, kinds, column and NKUP percentage but is
          // non-deductible. Podziel_vat receives both positions so the amounts can be shared
          // between them.
          if (dodatkowypodzial) {
              element_vat_dodatkowy = new Pozycja_VAT() {
                  DefinicjaStawki = pozycja_VAT.DefinicjaStawki,
                  Odliczenia = Soneta.EwidencjaVat.OdliczeniaVAT.Nieodliczany,
                  odliczenia_isSet = true,
                  Rodzaj = pozycja_VAT.Rodzaj,
                  rodzaj_isSet = pozycja_VAT.rodzaj_isSet,
                  RodzajSprzedazy = pozycja_VAT.RodzajSprzedazy,
                  rodzajSprzedazy_isSet = pozycja_VAT.rodzajSprzedazy_isSet,
                  kolumna = pozycja_VAT.kolumna,
                  NKUP_procent = pozycja_VAT.NKUP_procent
              };
              // Activity is copied only when the original had it set, leaving the extra position's
              // own default otherwise.
              if (pozycja_VAT.dzialalnosc_isSet) {
                  element_vat_dodatkowy.Dzialalnosc = pozycja_VAT.Dzialalnosc;
              }
              Podziel_vat(pozycja_VAT, element_vat_dodatkowy);
              
          }
          // The original is merged first and the extra one afterwards. Because they differ in
          // Odliczenia, they never merge with each other, but the extra may merge with an earlier
          // non-deductible entry.
          Dopisz_do_listy(elementy_vat, pozycja_VAT);

          // Dodanie dodatkowego VAT
          if (dodatkowypodzial) {
              Dopisz_do_listy(elementy_vat, element_vat_dodatkowy);
          }
          return true;
       }
     /// <summary>
     /// Merges a position into the list. An existing entry with the same VAT base ID, activity,
     /// deduction, purchase kind, sale kind, NKUP percentage and KPiR column absorbs its amounts;
     /// otherwise the position is appended.
     /// </summary>
     private void Dopisz_do_listy(List<Pozycja_VAT> elementy_vat, Pozycja_VAT elemVAT) {
       if (elementy_vat != null) {
         try {
            Pozycja_VAT zn_el;
            // Dodanie nowego VAT do PKPiR
            if (elemVAT.kolumna != null) {
               // Entries with a null rate, base, ID, activity, deduction or column are never
               // matched. The new element's own rate and base are dereferenced directly, and a
               // failure there is handled by the catch below.
               zn_el = elementy_vat.Where(x => x.DefinicjaStawki != null).Where(x => x.DefinicjaStawki.BazaVatowska != null).Where(x => x.DefinicjaStawki.BazaVatowska.ID != null).
               Where(x => x.DefinicjaStawki.BazaVatowska.ID.Equals(elemVAT.DefinicjaStawki.BazaVatowska.ID)).Where(x => x.Dzialalnosc != null).Where(x => x.Dzialalnosc.Equals(elemVAT.Dzialalnosc))
               .Where(x => x.Odliczenia != null).Where(x => x.Odliczenia.Equals(elemVAT.Odliczenia)).Where(x => x.Rodzaj.Equals(elemVAT.Rodzaj))
               .Where(x => x.RodzajSprzedazy.Equals(elemVAT.RodzajSprzedazy)).Where(x => x.NKUP_procent.Equals(elemVAT.NKUP_procent)).
               Where(x=>x.kolumna != null).Where(x=>x.kolumna.Equals(elemVAT.kolumna)).FirstOrDefault();
            } else { // Pozostałe elementy z pustym numerem kolumny w KPiR
               // With a null column, a match requires the existing entry's column to be null as
               // well. A null column never merges with "0".
               zn_el = elementy_vat.Where(x => x.DefinicjaStawki != null).Where(x => x.DefinicjaStawki.BazaVatowska != null).Where(x => x.DefinicjaStawki.BazaVatowska.ID != null).
                          Where(x => x.DefinicjaStawki.BazaVatowska.ID.Equals(elemVAT.DefinicjaStawki.BazaVatowska.ID)).Where(x => x.Dzialalnosc != null).Where(x => x.Dzialalnosc.Equals(elemVAT.Dzialalnosc))
                          .Where(x => x.Odliczenia != null).Where(x => x.Odliczenia.Equals(elemVAT.Odliczenia)).Where(x => x.Rodzaj.Equals(elemVAT.Rodzaj))
                          .Where(x => x.kolumna == null).Where(x => x.RodzajSprzedazy.Equals(elemVAT.RodzajSprzedazy)).Where(x => x.NKUP_procent.Equals(elemVAT.NKUP_procent))
                          .FirstOrDefault();
            }
            if (zn_el != null) {
               // Amounts are summed with Currency addition into the existing entry, and the new
               // element itself is dropped.
               zn_el.Netto += elemVAT.Netto;
               zn_el.VAT += elemVAT.VAT;
               zn_el.Brutto += elemVAT.Brutto;
            } else {
               elementy_vat.Add(elemVAT);
            }
         } catch (Exception ex) {
            Console.WriteLine(ex.Message);
            elementy_vat.Add(elemVAT);
         }

      } else {
         elementy_vat.Add(elemVAT);
      }
    }

      /// <summary>
      /// Wyszukiwanie definicji stawki vat na podstawie wartosci 
      /// </summary>
      /// <param name="symbol">Wysokość stawki vat</param>
      /// <param name="core">Moduł corowy</param>
      /// <returns></returns>

       private DefinicjaStawkiVat UstalStawkeVAT(string symbol, Soneta.Core.CoreModule core) {
          // Matching is by substring and case-insensitive, and "zw" is tested first. Any code
          // containing "zw" maps to the exempt 0% definition, and any code containing "np" maps to
          // "not subject".
          if (symbol.ToLower().Contains("zw")) {
               return core.DefStawekVat[StatusStawkiVat.Zw, new Soneta.Types.Percent(decimal.Zero), false];
          } else if (symbol.ToLower().Contains("np")) {
              return core.DefStawekVat.NiePodlega;
          } else if (symbol.Equals("-")) {
              // A definition registered under the code "-" takes precedence. Otherwise the
              // gross-status 0% definition is used.
              if (core.DefStawekVat.WgKodu["-"] != null) {
                  return core.DefStawekVat.WgKodu["-"];
              } else {
                  //BRUTTO
                  return core.DefStawekVat[StatusStawkiVat.Brutto, new Soneta.Types.Percent(decimal.Zero), false];
              }
          }

         // -0.01 marks a failed parse; a symbol that literally parses to -0.01 is treated the same
         // way. Parsing uses the current culture.
         decimal value;
         if (!Decimal.TryParse(symbol, out value))
            value = -0.01m;
         DefinicjaStawkiVat item;

         // The symbol is read as a percentage. For example, "23" becomes 0.23, and the taxed
         // definition with Percent(0.23) is looked up.
         if (value != -0.01m) {
            // A lookup that throws yields null, which the caller reports as a missing rate.
            try {
               value = value / 100;
                item = core.DefStawekVat[StatusStawkiVat.Opodatkowana, new Soneta.Types.Percent(value), false];
            } catch {
                return null;
            }
         } else {
            return null;
         }
         return item;
       }

    #endregion
       /// <summary>
       /// Accepts exactly the five listed layouts under the invariant culture, for example
       /// "yyyy-MM-dd" or "dd.MM.yyyy". Empty input and any other layout both throw, and the second
       /// message includes the input text.
       /// </summary>
       internal Date Data(string p) {
           if (string.IsNullOrEmpty(p)) {
               throw new Exception("Data jest pusta");
           }
           string[] dateFormats = { "yyyy-MM-dd", "yyyy.MM.dd", "dd-MM-yyyy", "dd.MM.yyyy", "dd/MM/yyyy" };
           try {
               DateTime dd = DateTime.ParseExact(p, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None);
               return new Date(dd);
           } catch {
               throw new Exception("Nie można utworzyć daty z " + p + ". Sprawadź poprawność formatu");

           }
       }
       #region  Import wyciągów 
       /// <summary>
       /// Stores dpar in the dokpar field before anything else, then follows a request, wait, read
       /// and process sequence. It returns a summary text, the error message from the response, or
       /// a "nothing to import" text.
       /// </summary>
       internal string ImportWyciagow(Session session, DokParam dpar, string wer) {
           this.dokpar = dpar;
           string wynik_import = "";
           bool wysl = false;
           try {
               // The request file is path\wyc{Company_program_id}.xml. A false result from Wyslij
               // stops the import with "Operacja przerwana".
               wysl = Wyslij(path + @"\wyc" + Company_program_id + ".xml", Common.RodzajPliku.wyciagi, Company_program_id, wer, null);
           } catch (Exception ex) {
               throw ex;
           }
           if (!wysl) {
               return "Operacja przerwana";
           }
           // The response is polled twice: once after Sek, and again after a further Sek * 3 if
           // the file has not yet appeared.
           Czekaj(Sek);
           if (!File.Exists((path + @"\wyc" + Company_program_id + "-response.xml"))) {
               Czekaj(Sek * 3);

               if (!File.Exists(path + @"\wyc" + Company_program_id + "-response.xml")) {
                   // If the response is missing in the main folder but present in the wyslane
                   // subfolder, the log is read only when it exists in the main folder. Otherwise
                   // an exception is thrown.
                   if (!File.Exists(path + @"\wyslane\wyc" + Company_program_id + "-response.xml")) {
                       Trace.WriteLine("Oczekiwano pliku, który nie dotarł:", Common.TraceName);
                       Trace.WriteLine(path + @"\wyc" + Company_program_id + "-response.xml", Common.TraceName);
                       throw new Exception("Nie otrzymano pliku z wyciągami z Saldeo. Proszę sprawdzić czy Saldeo Pulpit jest włączone i użytkownik zalogowany. Prosze wydłużyć czas oczekiwania.");
                   } else {
                       if (File.Exists(path + @"\wyc" + Company_program_id + ".log")) {
                           string li = "";
                           // Read_only_log fills li. Processing then continues by opening the
                           // response path in the main folder.
                           Read_only_log(path, @"\wyc" + Company_program_id, ref li);
                       } else {
                           throw new Exception("Nie otrzymano pliku z wyciągami z Saldeo. Proszę sprzwdzić czy Saldeo Pulpit jest włączone i użytkownik zalogowany. Prosze wydłużyć czas oczekiwania .");
                       }
                   }
               }
           }

           XmlSerializer serializer = new XmlSerializer(typeof(zenmeRex.apiBankStatementListResponse));
           zenmeRex.apiBankStatementListResponse body;
           // The response file is deserialized into apiBankStatementListResponse, and the reader
           // is disposed before processing starts.
           using (XmlReader reader = XmlReader.Create(path + @"\wyc" + Company_program_id + "-response.xml")) {
               body = (zenmeRex.apiBankStatementListResponse)serializer.Deserialize(reader);
           }

           // An ERROR status returns its message and also stores it in wynik. An ERROR status
           // without a message carries on with processing.
           if (body.STATUS == zenmeRex.apiResponseStatus.ERROR && body.ERROR_MESSAGE != null) {
               return wynik = body.ERROR_MESSAGE;
           }
           #region Przetwarzanie pliku wyciągów
           int przetworzone_wyciagi = 0;
           int przetworzone_trans = 0;
           int nowe_raporty = 0;
           // Count on a null BANK_STATEMENTS throws, and that case is reported the same way as an
           // empty list.
           try {
               przetworzone_wyciagi = body.BANK_STATEMENTS.Count();
           } catch {
               Trace.WriteLine("Brak transancji do zaimportowania.", Common.TraceName);
               return "Brak wyciągów do zaimportowania";
           }
           if (przetworzone_wyciagi < 1) {
               Trace.WriteLine("Brak transancji do zaimportowania.", Common.TraceName);
               return "Brak wyciągów do zaimportowania";
           }
           wynik_import = String.Format("Ilość pobranych wyciągów bankowych {0}", przetworzone_wyciagi);
           // The counter is reset so Przetwarzanie_wyciagow can fill it, through ref, with the
           // number of statements actually filled.
           przetworzone_wyciagi = 0;
           List<dalreFen.CONTRACTOR> lkontr = new List<dalreFen.CONTRACTOR>();

           // Response contractors are copied into dalreFen.CONTRACTOR, with the numeric ID
           // converted to a string.
           foreach (zenmeRex.CONTRACTOR ct in body.CONTRACTORS) {
               dalreFen.CONTRACTOR ck = new dalreFen.CONTRACTOR() {
                   CITY = ct.CITY,
                   CONTRACTOR_ID = ct.CONTRACTOR_ID.ToString(),
                   CONTRACTOR_PROGRAM_ID = ct.CONTRACTOR_PROGRAM_ID,
                   COUNTRY_ISO3166A2 = ct.COUNTRY_ISO3166A2,
                   FULL_NAME = ct.FULL_NAME,
                   POSTCODE = ct.POSTCODE,
                   SHORT_NAME = ct.SHORT_NAME,
                   STREET = ct.STREET,
                   VAT_NUMBER = ct.VAT_NUMBER,
               };
               lkontr.Add(ck);
           }
           try {
               // Contractors are synchronized before the statements are processed. ConvertAll only
               // upcasts each item to CONTRACTOR_BASE.
               Synchronizacja_kontrahentow(lkontr.ConvertAll<CONTRACTOR_BASE>(x => x), false, session);
               Przetwarzanie_wyciagow(body, ref nowe_raporty, ref przetworzone_wyciagi, ref przetworzone_trans, lkontr);

               if (wynik_import == null) {
                   wynik_import = "";
               }
               // Placeholder order differs from argument order: {3} is new reports, {1} bank
               // operations and {2} statements.
               wynik_import = String.Format("{0} \n Założono {3} nowych raportów.  Zaimportowano {1} operacji bankowych do {2} wyciągów bankowych", wynik_import, przetworzone_trans, przetworzone_wyciagi, nowe_raporty);
           } catch (Exception ex) {

               throw ex;
           }
           #endregion
           return wynik_import;
       }

    #endregion

  }
}
