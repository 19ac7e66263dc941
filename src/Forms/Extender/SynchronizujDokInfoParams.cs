/*
 * Gives the document-number synchronisation a date range, which by default runs from the first day
 * of the previous month to today.
 */
using Soneta.Types;
using Soneta.Business;
using TeldaRia.Classes;

namespace TeldaRia.Forms.Extender
{
    public class SynchronizujDokInfoParams : DravevanSaldeoContext
    {
        private Date dtStartField;
        private Date dtStopField;

        public SynchronizujDokInfoParams(Context context) : base(context)
        {
            dtStopField = Date.Today;
            // Example: on the 31st of a month, AddMonths(-1) lands in the month before, and
            // FirstDayMonth moves it to that month's 1st.
            dtStartField = Date.Today.AddMonths(-1).FirstDayMonth();
        }

        public Date DataStart
        {
            get { return this.dtStartField; }
            set { this.dtStartField = value; }
        }
        public Date DataStop
        {
            get { return this.dtStopField; }
            set { this.dtStopField = value; }
        }

    }
}
