/*
 * Exercises the Money struct: building amounts from decimal, double and text, parsing strings with
 * and without a region suffix, arithmetic, summing, comparing, formatting, converting and cloning,
 * printing each result to the console. FixedRateProvider is what ToRegion hands the work to, since
 * Money does no conversion itself. Mixing regions in arithmetic throws RegionMismatchException,
 * which the example catches.
 */
using System;
using System.Globalization;
using Hybrid;

namespace Example
{
    // A caller's own conversion provider: one fixed rate, whatever the regions.
    class FixedRateProvider : IMoneyConversionProvider
    {
        private readonly decimal _rate;

        public FixedRateProvider(decimal rate)
        {
            _rate = rate;
        }

        public Money Convert(Money moneyFrom, RegionInfo toRegion)
        {
            // The rate scales the amount and the result is tagged with the target region, so 12.50
            // at 0.8 gives 10.000 in GB.
            return new Money(moneyFrom.Value * _rate, toRegion);
        }
    }

    static class Program
    {
        static void Main()
        {
            var us = new RegionInfo("US");
            var gb = new RegionInfo("GB");

            // 1. Make amounts.
            var a = new Money(12.50m);
            var b = new Money(7.25, us);
            // Money(string) reads the digits it keeps in the current culture, so this text has no decimal point.
            var c = new Money("$1,234");
            // The comma is dropped when c is built, so c.Value prints 1234.
            Console.WriteLine("made: {0} {1}, {2} {3}, {4} {5}", a.Value, a.RegionLanguageName, b.Value, b.RegionLanguageName, c.Value, c.RegionLanguageName);

            // 2. Parse text, with and without a region suffix.
            Money parsed = "$3.75US";
            Console.WriteLine("parsed: {0} {1}", parsed.Value, parsed.RegionLanguageName);
            // Parse first tries the last two characters as a region code; they are not one here,
            // so the whole text is read in the current culture.
            Console.WriteLine("parsed without suffix: {0}", Money.Parse(2.5m.ToString(CultureInfo.CurrentCulture)).Value);

            // 3. Arithmetic.
            Console.WriteLine("a + b = {0}, a - b = {1}, a * b = {2}, a / b = {3}, a % b = {4}", (a + b).Value, (a - b).Value, (a * b).Value, (a / b).Value, (a % b).Value);
            Console.WriteLine("sum: {0}", Money.Sum(new[] { a, b, c }).Value);
            try
            {
                // a is in the LCID 1033 region and this amount is in GB, so the addition throws
                // before anything is printed.
                Console.WriteLine(a + new Money(1m, gb));
            }
            catch (RegionMismatchException ex)
            {
                Console.WriteLine("mistake caught: " + ex.Message);
            }

            // 4. Compare.
            Console.WriteLine("a == 12.50 US: {0}, a == 12.50 GB: {1}, a >= b: {2}, a.Equals(clone): {3}", a == new Money(12.50m, us), a == new Money(12.50m, gb), a >= b, a.Equals(a.Clone()));

            // 5. Format.
            Console.WriteLine("formatted: {0} | {1} | {2}", a.ToString(), a.ToString(CultureInfo.InvariantCulture), a.ToString("N3", CultureInfo.InvariantCulture));

            // 6. Convert to another region through the caller's provider.
            var pounds = a.ToRegion(gb, new FixedRateProvider(0.8m));
            Console.WriteLine("converted: {0} {1}", pounds.Value, pounds.RegionLanguageName);

            // 7. Copy and re-tag.
            var copy = (Money)a.Clone();
            // Each setter replaces only its own field, so the region and culture are set
            // separately and are not checked against each other.
            copy.RegionLanguageName = "CA";
            copy.CultureLanguageName = 3084;
            Console.WriteLine("clone re-tagged: {0} {1} {2}", copy.Value, copy.RegionLanguageName, copy.Culture.Name);
        }
    }
}
