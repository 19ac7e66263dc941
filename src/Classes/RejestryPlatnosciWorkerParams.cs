/*
 * Parameters and action for sending registers and payment methods to Saldeo. Three switches, all
 * on by default, pick what Wyslij sends through one Obsluga, and the results are joined into one
 * message.
 */
using System.Collections.Generic;
using Soneta.Business;
using Soneta.Business.UI;

namespace TeldaRia.Classes
{
    public class RejestryPlatnosciWorkerParams : DravevanSaldeoContext
    {
        private bool rejestrySprzedazyField = true;
        private bool rejestryZakupuField = true;
        private bool sposobyPlatnosciField = true;

        public RejestryPlatnosciWorkerParams(Context context) : base(context)
        {
        }

        public bool RejestrySprzedazy
        {
            get { return this.rejestrySprzedazyField; }
            set { this.rejestrySprzedazyField = value; }
        }
        public bool RejestryZakupu
        {
            get { return this.rejestryZakupuField; }
            set { this.rejestryZakupuField = value; }
        }
        public bool SposobyPlatnosci
        {
            get { return this.sposobyPlatnosciField; }
            set { this.sposobyPlatnosciField = value; }
        }

        /// <summary>
        /// Reads the OdpowiedzSaldeo wait setting with default 3, as DokParam does. Both register
        /// kinds go in one call when either is on. With all switches off the message body is empty,
        /// and an exception from Formy_platnosci leaves before any message is built, so the
        /// register result is not shown.
        /// </summary>
        public object Wyslij()
        {
            Obsluga eksport = new Obsluga(Get<int>(Context, "OdpowiedzSaldeo", 3), Session, Context);
            List<string> wynik = new List<string>();
            if (RejestrySprzedazy || RejestryZakupu)
                wynik.Add(eksport.Rejestry(Session, RejestrySprzedazy, RejestryZakupu));
            if (SposobyPlatnosci)
                wynik.Add(eksport.Formy_platnosci(Session));
            return Obsluga.Msg("Eksport rejestrów i sposobów płatności", string.Join("\n", wynik), MessageBoxInformationType.Information);
        }
    }
}
