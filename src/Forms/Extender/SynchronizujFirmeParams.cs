/*
 * Prepares the list of Saldeo companies that can be synchronised with the current enova company.
 * All work happens in the constructor, and the outcome is reported through state rather than by
 * throwing. MsgBox stays null only when Firmy has been filled. Otherwise MsgBox holds an info or
 * error message and Firmy stays null. IcVisible is set to false only when the company is already
 * synchronised. SelectedCompany holds the user's choice out of Firmy.
 */
using EnovaSaldeo.Classes;
using TeldaRia.Classes;
using Soneta.Business;
using Soneta.Business.UI;
using Soneta.Types;
using System;
using System.IO;
using System.Collections.Generic;
using Soneta.KadryPlace;
using Soneta.Core;

namespace TeldaRia.Forms.Extender

{
    public class SynchronizujFirmeParams : DravevanSaldeoContext
    {

		public SynchronizujFirmeParams(Context context)
            : base(context)
		{
			MsgBox = null;
			List<EnovaSaldeo.Classes.COMPANY> firmy = new List<EnovaSaldeo.Classes.COMPANY>();

			try
			{
				// The working directory is passed to Empty before any companies are downloaded
				// into it.
				eksport = new TeldaRia.Classes.Obsluga(6, base.Session, base.Context);
				TeldaRia.Classes.DravevanSaldeoContext.Empty(eksport.Path);

				eksport.PobierzFirmy();

				// Any positive result ends setup early. Firmy is cleared and IcVisible is turned
				// off, so there is nothing to pick from.
				if (eksport.Is_synchronized() > 0)
				{
					this.firmyField = null;
					IcVisible = false;
					MsgBox = TeldaRia.Classes.Obsluga.Msg("Info", "Firma jest zsychnchonizowana z Saldeo", MessageBoxInformationType.Information);
					return;
				}

                CoreModule coreModule = CoreModule.GetInstance(context);
                // Dashes and spaces are removed, so "12-34 56" becomes "123456". An empty EU VAT
                // number falls back to the NIP, cleaned the same way. The value is used only in
                // the "no companies" message.
                string nip = coreModule.Config.Firma.Pieczątka.EuVAT.Replace("-", "").Replace(" ", "");

                if (string.IsNullOrEmpty(nip))
                {
                    nip = coreModule.Config.Firma.Pieczątka.NIP.Replace("-", "").Replace(" ", "");
                }

                firmy = eksport.FirmyDoSynchronizacji();

                // When no companies are found, firmyField keeps its default null and IcVisible
                // stays true. Only MsgBox shows what went wrong.
                if (firmy.Count<1)
				{
					MsgBox = TeldaRia.Classes.Obsluga.Msg("Info", "W Saldeo brak niezsynchronizowanych firm o NIP "+ nip + " lub użytkownik Saldeo Pulpit nie ma do nich uprawnień.", MessageBoxInformationType.Information);
					return;
				}
				firmyField = firmy.ToArray();
				// Clears any earlier choice, so the user has to pick from the new list.
				selectedCompany = null;
			}
			catch (Exception ex)
			{
                // Any exception from the steps above becomes an error message instead of failing
                // the form's construction.
                MsgBox = TeldaRia.Classes.Obsluga.Msg("Błąd", ex.Message, MessageBoxInformationType.Error);
                return;
			}

		}

		public MessageBoxInformation MsgBox
        {
			get; set;
        }
        public COMPANY[] Firmy
        {
            get
            {
                return this.firmyField;
            }
        }

        public string OdpowiedzSaldeo
        {
            get
            {
                return this.odpowiedzSaldeoField;
            }
            set
            {
                this.odpowiedzSaldeoField = value;
            }
        }

        public COMPANY[] SelectedCompany
        {
            get
            {
                return this.selectedCompany;
            }
            set
            {
                this.selectedCompany = value;
            }
        }

        COMPANY[] firmyField;
        string odpowiedzSaldeoField;
        TeldaRia.Classes.Obsluga eksport;
        /// <summary>
        /// Starts as true. Only the already-synchronised branch of the constructor sets it to
        /// false.
        /// </summary>
        public bool IcVisible = true;
        COMPANY[] selectedCompany;

    }
}
