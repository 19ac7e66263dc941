// Stand-in for enova365 (Soneta), which cannot be had here: the value types of Soneta.Types.
using System;
using System.Globalization;

namespace Soneta.Types
{
    public struct Date : IComparable, IEquatable<Date>
    {
        readonly DateTime dt;
        public Date(DateTime dateTime) { dt = dateTime.Date; }
        public Date(int year, int month, int day) { dt = new DateTime(year, month, day); }

        public static readonly Date Empty = default(Date);
        public static readonly Date MinValue = default(Date);
        public static readonly Date MaxValue = new Date(9999, 12, 31);
        public static Date Today => new Date(DateTime.Today);

        public int Year => dt.Year;
        public int Month => dt.Month;
        public bool IsEmpty => this == Empty;

        public Date AddDays(int days) => new Date(dt.AddDays(days));
        public Date AddMonths(int months) => new Date(dt.AddMonths(months));
        public Date FirstDayMonth() => new Date(dt.Year, dt.Month, 1);

        static readonly string[] formats = { "yyyy-MM-dd", "yyyy.MM.dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm:ss", "dd.MM.yyyy", "dd-MM-yyyy" };
        public static Date Parse(string s)
        {
            if (s == null) throw new ArgumentNullException(nameof(s));
            s = s.Trim();
            if (DateTime.TryParseExact(s, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d)) return new Date(d);
            return new Date(DateTime.Parse(s, CultureInfo.CurrentCulture));
        }

        public static explicit operator DateTime(Date d) => d.dt;
        public static bool operator ==(Date a, Date b) => a.dt == b.dt;
        public static bool operator !=(Date a, Date b) => a.dt != b.dt;
        public static bool operator <=(Date a, Date b) => a.dt <= b.dt;
        public static bool operator >=(Date a, Date b) => a.dt >= b.dt;

        public int CompareTo(Date other) => dt.CompareTo(other.dt);
        public int CompareTo(object obj) => obj is Date d ? CompareTo(d) : throw new ArgumentException("Oczekiwano daty (Date)");
        public bool Equals(Date other) => dt == other.dt;
        public override bool Equals(object obj) => obj is Date d && Equals(d);
        public override int GetHashCode() => dt.GetHashCode();
        public override string ToString() => dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        public string ToString(string format) => dt.ToString(format, CultureInfo.CurrentCulture);
    }

    public struct YearMonth
    {
        public int Year { get; }
        public int Month { get; }
    }

    public struct FromTo
    {
        public FromTo(Date from, Date to) { From = from; To = to; }
        public Date From { get; }
        public Date To { get; }
        public bool IsEmpty => From == Date.Empty && To == Date.Empty;
        public int Months => (To.Year - From.Year) * 12 + To.Month - From.Month + 1;
        public bool IsClosedPeriod() => From != Date.MinValue && To != Date.MaxValue && From <= To;
        public bool Contains(FromTo other) => From <= other.From && other.To <= To;
        public bool Overlaps(FromTo other) => From <= other.To && other.From <= To;
        public override bool Equals(object obj) => obj is FromTo o && o.From == From && o.To == To;
        public override int GetHashCode() => From.GetHashCode() ^ To.GetHashCode();
        public override string ToString() => From == To ? From.ToString() : $"{From}..{To}";
    }

    public struct Currency : IEquatable<Currency>
    {
        public const string DefaultSymbol = "PLN";
        readonly string symbol;
        public Currency(decimal value) : this(value, DefaultSymbol) { }
        public Currency(decimal value, string symbol) { Value = value; this.symbol = string.IsNullOrEmpty(symbol) ? DefaultSymbol : symbol; }
        public decimal Value { get; }
        public string Symbol => symbol ?? DefaultSymbol;

        static string Same(Currency a, Currency b)
        {
            if (a.Value == 0m) return b.Symbol;
            if (b.Value == 0m || a.Symbol == b.Symbol) return a.Symbol;
            throw new InvalidOperationException($"Nie można łączyć kwot w różnych walutach: {a.Symbol} i {b.Symbol}");
        }
        public static Currency operator +(Currency a, Currency b) => new Currency(a.Value + b.Value, Same(a, b));
        public static Currency operator *(Currency a, double factor) => new Currency(a.Value * (decimal)factor, a.Symbol);
        public static bool operator ==(Currency a, decimal b) => a.Value == b;
        public static bool operator !=(Currency a, decimal b) => a.Value != b;

        public bool Equals(Currency other) => Value == other.Value && Symbol == other.Symbol;
        public override bool Equals(object obj) => obj is Currency c && Equals(c);
        public override int GetHashCode() => Value.GetHashCode() ^ Symbol.GetHashCode();
        public override string ToString() => Value.ToString("N2", CultureInfo.CurrentCulture) + " " + Symbol;
    }

    public struct Percent
    {
        public Percent(decimal value) { Value = value; }
        public static readonly Percent Zero = new Percent(0m);
        public decimal Value { get; }
        public static bool operator ==(Percent a, Percent b) => a.Value == b.Value;
        public static bool operator !=(Percent a, Percent b) => a.Value != b.Value;
        public bool Equals(Percent other) => Value == other.Value;
        public override bool Equals(object obj) => obj is Percent p && Equals(p);
        public override int GetHashCode() => Value.GetHashCode();
    }

    public struct DoubleCy
    {
        readonly string symbol;
        public DoubleCy(double value, string symbol = Currency.DefaultSymbol) { Value = value; this.symbol = symbol; }
        public double Value { get; }
        public string Symbol => symbol ?? Currency.DefaultSymbol;
        public static bool TryParse(string s, out DoubleCy result)
        {
            result = default(DoubleCy);
            if (string.IsNullOrWhiteSpace(s)) return false;
            var parts = s.Trim().Split(' ');
            string number = parts[0].Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator).Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            if (!double.TryParse(number, NumberStyles.Float, CultureInfo.CurrentCulture, out double v)) return false;
            result = new DoubleCy(v, parts.Length > 1 ? parts[1] : Currency.DefaultSymbol);
            return true;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class CaptionAttribute : Attribute
    {
        public CaptionAttribute(string caption) { }
    }
}
