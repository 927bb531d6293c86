/*
 * xUnit facts that pin down Money's behaviour: building it from numbers, regions, cultures and
 * text; parsing with a region suffix; arithmetic and Sum within one region; equality and ordering
 * across regions; formatting; conversion through a provider; and cloning. Static RegionInfo and
 * CultureInfo fields are shared by the facts. WithCurrentCulture sets the thread culture around
 * facts whose results depend on it and then restores it.
 */
using System;
using System.Globalization;
using System.Threading;
using Hybrid;
using Xunit;

namespace Hybrid.Tests
{
    public class MoneyTests
    {
        private static readonly RegionInfo US = new RegionInfo("US");
        private static readonly RegionInfo GB = new RegionInfo("GB");
        private static readonly CultureInfo EnUs = new CultureInfo("en-US");

        /// <summary>
        /// Stub provider. It records in From the Money it was handed and returns double that value
        /// in the target region. ToRegion's fact uses it to check both the computed result (3
        /// becomes 6) and that the original value reached the provider.
        /// </summary>
        private class RateProvider : IMoneyConversionProvider
        {
            public Money From;

            public Money Convert(Money moneyFrom, RegionInfo toRegion)
            {
                From = moneyFrom;
                return new Money(moneyFrom.Value * 2m, toRegion);
            }
        }

        /// <summary>
        /// Swaps the thread's current culture only while action runs. The finally puts the saved
        /// culture back even when an assertion inside throws, so later facts on the same thread
        /// still see the usual culture.
        /// </summary>
        private static void WithCurrentCulture(string name, Action action)
        {
            var saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try
            {
                action();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void Construct_FromNumbersCultureAndText()
        {
            // A Money built from a number alone is expected to carry region US. The fr-FR case
            // shows that a specific culture supplies both the region (FR) and the Culture.
            var plain = new Money(5m);
            Assert.Equal(5m, plain.Value);
            Assert.Equal("US", plain.RegionLanguageName);
            Assert.Equal("GB", new Money(5m, GB).RegionLanguageName);
            Assert.Equal(2.5m, new Money(2.5, US).Value);
            var french = new Money(5m, new CultureInfo("fr-FR"));
            Assert.Equal("FR", french.RegionLanguageName);
            Assert.Equal("fr-FR", french.Culture.Name);
            // The text constructor is checked with en-US as the current culture. There "$1,234.50"
            // is expected to give 1234.50 in region US.
            WithCurrentCulture("en-US", () =>
            {
                var text = new Money("$1,234.50");
                Assert.Equal(1234.50m, text.Value);
                Assert.Equal("US", text.RegionLanguageName);
            });
        }

        [Fact]
        public void Construct_RejectsMissingRegionNeutralCultureAndNoDigits()
        {
            Assert.Throws<MissingRegionException>(() => new Money(1m, (RegionInfo)null));
            Assert.Throws<MissingRegionException>(() => new Money(1.0, null));
            // A neutral culture such as "fr" names no country. It is expected to fail with
            // ArgumentException, not MissingRegionException.
            Assert.Throws<ArgumentException>(() => new Money(1m, new CultureInfo("fr")));
            Assert.Throws<FormatException>(() => new Money("no digits"));
        }

        [Fact]
        public void Construct_RegionGetsACultureOfThatRegion()
        {
            // Alternating regions must not hand back the culture cached for the previous one.
            Assert.Equal("ja-JP", new Money(1m, new RegionInfo("JP")).Culture.Name);
            Assert.EndsWith("-GB", new Money(1m, GB).Culture.Name);
            Assert.EndsWith("-US", new Money(1m, US).Culture.Name);
            Assert.Equal("ja-JP", new Money(1m, new RegionInfo("JP")).Culture.Name);
            // "-la" must not match a script subtag such as "az-Latn-AZ".
            Assert.EndsWith("-LA", new Money(1m, new RegionInfo("LA")).Culture.Name);
        }

        [Fact]
        public void Parse_SplitsRegionSuffix()
        {
            // A trailing two-letter code is split off as the region: "$12.50US" gives 12.50 in US.
            // The implicit conversion from string below is expected to give the same kind of
            // result.
            var parsed = Money.Parse("$12.50US");
            Assert.Equal(12.50m, parsed.Value);
            Assert.Equal("US", parsed.RegionLanguageName);
            Money implicitly = "$3.75US";
            Assert.Equal(3.75m, implicitly.Value);
            Assert.Equal("US", implicitly.RegionLanguageName);
        }

        [Fact]
        public void Parse_WithoutSuffixUsesCurrentCulture()
        {
            // Under de-DE the comma is the decimal separator, so "12,50" is expected to parse as
            // 12.50. The region still comes out US, not DE.
            WithCurrentCulture("de-DE", () =>
            {
                var parsed = Money.Parse("12,50");
                Assert.Equal(12.50m, parsed.Value);
                Assert.Equal("US", parsed.RegionLanguageName);
            });
        }

        [Fact]
        public void Parse_TextWithoutNumberThrows()
        {
            Assert.Throws<FormatException>(() => Money.Parse("abc"));
            // Even with a region suffix present, "xxUS" holds no number and must throw
            // FormatException.
            Assert.Throws<FormatException>(() => Money.Parse("xxUS"));
        }

        [Fact]
        public void Operators_GiveResultInLeftRegion()
        {
            // With 7 and 2 the results are sum 9, difference 5, product 14, quotient 3.5 and
            // remainder 1. The sum keeps region GB. Sum over 7, 2 and 1 gives 10 in GB.
            var a = new Money(7m, GB);
            var b = new Money(2m, GB);
            Assert.Equal(9m, (a + b).Value);
            Assert.Equal(5m, (a - b).Value);
            Assert.Equal(14m, (a * b).Value);
            Assert.Equal(3.5m, (a / b).Value);
            Assert.Equal(1m, (a % b).Value);
            Assert.Equal("GB", (a + b).RegionLanguageName);
            var sum = Money.Sum(new[] { a, b, new Money(1m, GB) });
            Assert.Equal(10m, sum.Value);
            Assert.Equal("GB", sum.RegionLanguageName);
        }

        [Fact]
        public void Operators_MixedRegionsOrNoValuesThrow()
        {
            // Every binary operator between a US and a GB value is expected to throw
            // RegionMismatchException. Sum throws the same for a list with one stray region and
            // for an empty array.
            var us = new Money(1m, US);
            var gb = new Money(1m, GB);
            Assert.Throws<RegionMismatchException>(() => us + gb);
            Assert.Throws<RegionMismatchException>(() => us - gb);
            Assert.Throws<RegionMismatchException>(() => us * gb);
            Assert.Throws<RegionMismatchException>(() => us / gb);
            Assert.Throws<RegionMismatchException>(() => us % gb);
            Assert.Throws<RegionMismatchException>(() => Money.Sum(new[] { us, us, gb }));
            Assert.Throws<RegionMismatchException>(() => Money.Sum(new Money[0]));
        }

        [Fact]
        public void Compare_SameRegion()
        {
            var small = new Money(1.50m, US);
            // Built by parsing rather than by constructor, so the equality and hash checks below
            // also show that both routes give equal values.
            var same = Money.Parse("$1.50US");
            var big = new Money(2m, US);
            Assert.True(small == same);
            Assert.False(small != same);
            Assert.True(small != big);
            Assert.True(small <= big && small <= same);
            Assert.False(small >= big);
            Assert.True(big >= small);
            Assert.True(small.Equals(same));
            Assert.True(small.Equals((object)same));
            Assert.False(small.Equals(big));
            Assert.False(small.Equals((object)"1.50"));
            Assert.Equal(small.GetHashCode(), same.GetHashCode());
            // es-US differs from the default US culture but shares its region. It is expected to
            // compare and hash equal, so a different culture alone does not break equality.
            var spanish = new Money(1.50m, new CultureInfo("es-US"));
            Assert.True(small.Equals(spanish));
            Assert.Equal(small.GetHashCode(), spanish.GetHashCode());
        }

        [Fact]
        public void Compare_DifferentRegionsNeverEqual()
        {
            var us = new Money(1m, US);
            var gb = new Money(1m, GB);
            Assert.False(us == gb);
            Assert.True(us != gb);
            // Ordering across regions does not throw, unlike the arithmetic operators: both >= and
            // <= simply return false.
            Assert.False(us >= gb);
            Assert.False(us <= gb);
            Assert.False(us.Equals(gb));
        }

        [Fact]
        public void Compare_EmptyIsZeroInTheUsRegion()
        {
            // Money.Empty must equal a zero built with the default region, through both Equals and
            // ==, and must hash the same.
            Assert.True(Money.Empty.Equals(Money.Empty));
            Assert.True(Money.Empty.Equals(new Money(0m)));
            Assert.True(Money.Empty == new Money(0m));
            Assert.Equal(new Money(0m).GetHashCode(), Money.Empty.GetHashCode());
        }

        [Fact]
        public void Format_CurrencyOrNumberOnly()
        {
            var money = new Money(12.50m, EnUs);
            // The parameterless ToString formats as currency in the value's own culture. Passing a
            // provider gives a plain number ("12.50"), and a format string such as N3 is honoured
            // ("12.500").
            Assert.Equal("$12.50", money.ToString());
            Assert.Equal("12.50", money.ToString(CultureInfo.InvariantCulture));
            Assert.Equal("12.500", money.ToString("N3", CultureInfo.InvariantCulture));
            // Empty's parameterless ToString is checked only with en-US as the current culture,
            // where it gives "$0.00".
            WithCurrentCulture("en-US", () => Assert.Equal("$0.00", Money.Empty.ToString()));
        }

        [Fact]
        public void ToRegion_ReturnsWhatTheProviderComputes()
        {
            var provider = new RateProvider();
            var money = new Money(3m, US);
            var converted = money.ToRegion(GB, provider);
            Assert.Equal(6m, converted.Value);
            Assert.Equal("GB", converted.RegionLanguageName);
            // Uses == to check that the provider received a value equal to the original Money.
            Assert.True(provider.From == money);
        }

        [Fact]
        public void Clone_KeepsValueAndCultureAndRetagsApart()
        {
            var original = new Money(4.25m, EnUs);
            // Clone returns object, hence the cast. The copy starts with the same value and
            // culture.
            var copy = (Money)original.Clone();
            Assert.Equal(4.25m, copy.Value);
            Assert.Equal("en-US", copy.Culture.Name);
            // Retagging the copy's culture and region must leave the original at en-US and US,
            // which shows the clone does not share that state with its source.
            copy.CultureLanguageName = 1036;
            copy.RegionLanguageName = "CA";
            Assert.Equal("fr-FR", copy.Culture.Name);
            Assert.Equal("CA", copy.RegionLanguageName);
            Assert.Equal("en-US", original.Culture.Name);
            Assert.Equal("US", original.RegionLanguageName);
        }
    }
}
