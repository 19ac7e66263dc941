/*
 * Holds the two values the windowed contractor export lets the user edit: the response setting
 * passed to Obsluga and the batch size. Both are filled in from stored settings when the object is
 * created.
 */
using Soneta.Business;
using TeldaRia.Classes;

namespace TeldaRia.Forms.Extender
{
public class EksportKontrahentowParams : DravevanSaldeoContext
    {
        /// <summary>
        /// Seeds the form with the stored settings, or with 3 and 5000 when they are unset. Edits
        /// change only this object.
        /// </summary>
        public EksportKontrahentowParams(Context context)
            : base(context)
        {
            this.odpowiedzSaldeoField = Get<int>(base.Context, "OdpowiedzSaldeo", 3);
            this.maxIlKontrWPaczce = Get<int>(base.Context, "MaxIlKontrWPaczce", 5000);
        }

        private int odpowiedzSaldeoField;
        private int maxIlKontrWPaczce;

        public int OdpowiedzSaldeo
        {
            get { return this.odpowiedzSaldeoField; }
            set { this.odpowiedzSaldeoField = value; }
        }
        public int MaxIlKontrWPaczce
        {
            get { return this.maxIlKontrWPaczce; }
            set { this.maxIlKontrWPaczce = value; }
        }

    }
}
