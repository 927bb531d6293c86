/*
 * Defines a serializable money value that pairs a decimal amount with a RegionInfo and the
 * CultureInfo used to format it, plus the two interfaces that let a caller hand currency
 * conversion off to an outside provider. Constructors and Parse resolve the culture from the
 * region (or the region from the culture) through WithCulture, which shares one static cached
 * culture across all values. Arithmetic, comparison and Sum only combine values whose regions are
 * equal; arithmetic throws RegionMismatchException otherwise, and the result takes the left
 * operand's region. A default or Empty value has null fields until the Region and Culture getters
 * fill them in on first read.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using Microsoft.VisualBasic.CompilerServices;

namespace Hybrid
{
    /// <summary>
    /// Supplies the conversion itself; Money.ToRegion applies no rates of its own and returns
    /// whatever Convert produces.
    /// </summary>
    public interface IMoneyConversionProvider
    {
        Money Convert(Money moneyFrom, RegionInfo toRegion);
    }

    public interface IMoneyConvertible
    {
        Money ToRegion(RegionInfo region, IMoneyConversionProvider convertProvider);
    }

    /// <summary>
    /// Application settings holder reached through one shared static instance.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Created once when the type is first used and returned by Default for every caller.
        /// </summary>
        private static Settings defaultInstance = new Settings();

        [global::System.Diagnostics.DebuggerNonUserCode()]
        public Settings()
        {
        }

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
    }

    [Serializable()]
    public struct Money : ICloneable, IFormattable, IMoneyConvertible
    {
        /// <summary>
        /// Left at default, so its amount is zero and its region and culture are null until the
        /// lazy getters fill them.
        /// </summary>
        public static readonly Money Empty;
        private decimal _value;
        private CultureInfo _culture;
        private RegionInfo _region;
        /// <summary>
        /// Shared by every Money value; holds the last culture WithCulture matched so that repeated
        /// lookups for the same region skip the GetCultures scan.
        /// </summary>
        private static CultureInfo CachedCulture;

        /// <summary>
        /// Goes through Parse, so a trailing two-letter region code in the string is honoured,
        /// unlike the Money(string) constructor.
        /// </summary>
        public static implicit operator Money(string moneyValue)
        {
            return Money.Parse(moneyValue);
        }

        public Money(decimal value)
            : this(value, WithCulture(new RegionInfo(1033)))
        {
        }

        public Money(decimal value, RegionInfo region)
        {
            // Gives every field a value first, which struct definite-assignment rules require
            // before the constructor can throw or return.
            this = default(Money);
            if (region == null)
                throw new MissingRegionException();
            _value = value;
            _region = region;
            _culture = WithCulture(_region);
        }

        public Money(double value, RegionInfo region)
        {
            this = default(Money);
            if (region == null)
                throw new MissingRegionException();
            // ToDecimal throws OverflowException for doubles outside the decimal range, so such
            // input never produces a value.
            _value = System.Convert.ToDecimal(value);
            _region = region;
            _culture = WithCulture(_region);
        }

        public Money(string value)
        {
            this = default(Money);
            var builder = new StringBuilder();
            // Keeps only digits, '.' and '-', so "$1,234.50" becomes "1234.50" and parses to
            // 1234.50; a string with none of these leaves an empty buffer, and decimal.Parse
            // throws.
            foreach (var chr in value.ToCharArray())
            {
                if (char.IsNumber(chr) || chr == '.' || chr == '-')
                    builder.Append(chr);
            }
            _value = decimal.Parse(builder.ToString());
            // The region is always the one from culture ID 1033, whatever currency symbol the
            // input carried.
            _region = new RegionInfo(1033);
            _culture = WithCulture(_region);
        }

        public Money(decimal value, CultureInfo culture)
        {
            this = default(Money);
            if (culture == null)
                culture = WithCulture(new RegionInfo(1033));
            // Neutral cultures are refused because the region is then built from the culture's
            // LCID, which needs a specific culture.
            if (culture.IsNeutralCulture)
                throw new ArgumentException($"Culture ID {culture.LCID} is a neutral culture; only specific cultures supported.");
            _value = value;
            _culture = culture;
            _region = new RegionInfo(_culture.LCID);
        }

        /// <summary>
        /// Picks the first specific culture whose name ends with "-" plus the region code, e.g.
        /// region "US" gives "-us", which matches a name such as "en-US". Which culture wins for a
        /// region shared by several languages depends on the order GetCultures returns.
        /// </summary>
        private static CultureInfo WithCulture(RegionInfo region)
        {
            try
            {
                string regionName = region.Name.ToLower();
                // Region names such as "US" carry no dash, so one is added; the match then needs
                // the dash before the code and cannot hit a culture name that merely ends in those
                // letters.
                if (regionName.IndexOf('-') == -1)
                    regionName = "-" + regionName;
                // A hit on the shared cache returns at once; a miss falls through to the full
                // scan, which overwrites the cache.
                if (CachedCulture != null && CachedCulture.Name.ToLower().EndsWith(regionName))
                    return CachedCulture;
                foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
                {
                    if (culture.Name.ToLower().EndsWith(regionName))
                    {
                        CachedCulture = culture;
                        return culture;
                    }
                }
                // Reached only when no specific culture name ends with the code; asks for a
                // culture named exactly as the region.
                return CultureInfo.GetCultureInfo(region.Name);
            }
            catch (Exception ex)
            {
                // Any lookup failure is recorded and cleared, then the method returns null, so
                // callers can receive a null culture.
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
            return null;
        }

        public decimal Value {
            get {
                return _value;
            }
            set {
                _value = value;
            }
        }

        public CultureInfo Culture {
            get {
                // Filled on first read for values built without a culture, such as Empty.
                if (_culture == null)
                    _culture = WithCulture(Region);
                return _culture;
            }
        }

        public int CultureLanguageName {
            get {
                return Culture.LCID;
            }
            set {
                // Replaces only the culture; the region stays as it was, so the two can end up
                // describing different places.
                _culture = new CultureInfo(value);
            }
        }

        public RegionInfo Region {
            get {
                // A default value falls back to the region from culture ID 1033 on first read.
                if (_region == null)
                    _region = new RegionInfo(1033);
                return _region;
            }
        }

        public string RegionLanguageName {
            get {
                return Region.TwoLetterISORegionName;
            }
            set {
                // Replaces only the region; the culture is left unchanged and keeps formatting
                // output as before.
                _region = new RegionInfo(value);
            }
        }

        public object Clone()
        {
            // A null culture is swapped for the default one inside the constructor, so a clone of
            // Empty has a region and culture set.
            return new Money(_value, _culture);
        }

        public override bool Equals(object obj)
        {
            if (obj is Money)
                return Equals((Money)obj);
            return false;
        }

        public bool Equals(Money value)
        {
            if ((_region == null && value.Region == null && _region.Equals(value.Region)) && decimal.Compare(_value, value.Value) == 0)
                return true;
            if (_region == null && value.Region == null)
            {
                if (decimal.Compare(_value, value.Value) == 0)
                    return true;
            }
            else
            {
                // Region here is the lazy getter, which never returns null, so the comparison goes
                // on to region and amount.
                if (Region == null || value.Region == null)
                    return false;
                if (Region.Equals(value.Region) && decimal.Compare(_value, value.Value) == 0)
                    return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            if (_culture == null)
                _culture = WithCulture(new RegionInfo(1033));
            return unchecked((int)(Region.GetHashCode() ^ System.Convert.ToInt64(_value)));
        }

        /// <summary>
        /// An empty array counts as mismatched, which makes Sum of no values throw
        /// RegionMismatchException rather than return zero.
        /// </summary>
        private static bool canDoMaths(Money[] m)
        {
            if (m.Length == 0)
                return false;
            var region = m[0].Region;
            foreach (var money in m)
            {
                if (!money.Region.Equals(region))
                    return false;
            }
            return true;
        }

        public static Money operator +(Money m1, Money m2)
        {
            Money[] m = {m1, m2};
            if (!canDoMaths(m))
                throw new RegionMismatchException();
            // All five operators keep m1's region and culture; % and / throw DivideByZeroException
            // when m2's amount is zero.
            return new Money(decimal.Add(m1.Value, m2.Value), m1.Region);
        }

        public static Money operator -(Money m1, Money m2)
        {
            Money[] m = {m1, m2};
            if (!canDoMaths(m))
                throw new RegionMismatchException();
            return new Money(decimal.Subtract(m1.Value, m2.Value), m1.Region);
        }

        public static Money operator *(Money m1, Money m2)
        {
            Money[] m = {m1, m2};
            if (!canDoMaths(m))
                throw new RegionMismatchException();
            return new Money(decimal.Multiply(m1.Value, m2.Value), m1.Region);
        }

        public static Money operator /(Money m1, Money m2)
        {
            Money[] m = {m1, m2};
            if (!canDoMaths(m))
                throw new RegionMismatchException();
            return new Money(decimal.Divide(m1.Value, m2.Value), m1.Region);
        }

        public static Money operator %(Money m1, Money m2)
        {
            Money[] m = {m1, m2};
            if (!canDoMaths(m))
                throw new RegionMismatchException();
            return new Money(decimal.Remainder(m1.Value, m2.Value), m1.Region);
        }

        public static bool operator ==(Money m1, Money m2)
        {
            // Culture is ignored: equal amounts in equal regions are equal even when formatted
            // with different cultures.
            if (decimal.Compare(m1.Value, m2.Value) != 0 || !m1.Region.Equals(m2.Region))
                return false;
            return true;
        }

        public static bool operator !=(Money m1, Money m2)
        {
            if (decimal.Compare(m1.Value, m2.Value) == 0 && m1.Region.Equals(m2.Region))
                return false;
            return true;
        }

        public static bool operator >=(Money m1, Money m2)
        {
            // Values from different regions give false for both >= and <=, so neither ordering
            // holds between them.
            if (decimal.Compare(m1.Value, m2.Value) < 0 || !m1.Region.Equals(m2.Region))
                return false;
            return true;
        }

        public static bool operator <=(Money m1, Money m2)
        {
            if (decimal.Compare(m1.Value, m2.Value) > 0 || !m1.Region.Equals(m2.Region))
                return false;
            return true;
        }

        public static Money Sum(Money[] values)
        {
            if (!canDoMaths(values))
                throw new RegionMismatchException();
            // Starts from zero in the first value's region and adds every amount, e.g. 1.50 and
            // 2.25 in one region give 3.75.
            var result = new Money(decimal.Zero, values[0].Region);
            foreach (Money money in values)
                result.Value = decimal.Add(result.Value, money.Value);
            return result;
        }

        public static Money Parse(string value)
        {
            CultureInfo cultureInfo = null;
            RegionInfo region = null;
            decimal money;
            try
            {
                // Treats the last two characters as a region code: "12.50US" splits into region
                // "US" and amount text "12.50".
                if (value.Length > 2)
                {
                    region = new RegionInfo(value.Substring(value.Length - 2));
                    value = value.Substring(0, value.Length - 2);
                    cultureInfo = WithCulture(region);
                }
            }
            catch (Exception ex)
            {
                // When the suffix is not a valid region, the RegionInfo constructor throws before
                // the string is cut, so the whole text is parsed below with the current culture.
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
            if (cultureInfo == null)
            {
                // Reached when no suffix was split off, or when a region was found but WithCulture
                // returned null; in that case the text has already lost its last two characters.
                money = decimal.Parse(value, NumberStyles.Currency);
                if (region == null)
                    return new Money(money);
                return new Money(money, region);
            }
            // Parsed with the matched culture's currency symbol and separators, so the suffix
            // culture decides how the amount text is read.
            money = decimal.Parse(value, NumberStyles.Currency, cultureInfo.NumberFormat);
            return new Money(money, cultureInfo);
        }

        public override string ToString()
        {
            if (_culture == null)
                return _value.ToString("C");
            else
                return _value.ToString("C", _culture.NumberFormat);
        }

        public string ToString(IFormatProvider formatProvider)
        {
            // Uses the general format, so the output is the bare number with no currency symbol.
            return string.Format(formatProvider, "{0}", _value);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            return _value.ToString(format, formatProvider);
        }

        public Money ToRegion(RegionInfo region, IMoneyConversionProvider convertProvider)
        {
            return convertProvider.Convert(this, region);
        }
    }
}
