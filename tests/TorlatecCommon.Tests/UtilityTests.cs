/*
 * Pins the behaviour of the shared utility helpers: number formatting and parsing with their
 * rounding rules, and packed SmallDate and SmallDateTime values with their arithmetic. It also
 * covers conversion of imported text to typed values, EAN check digits, and the static pools of
 * byte buffers and string builders. The pool tests depend on the pool state left by each step,
 * which is why parallel runs are switched off.
 */
using System;
using System.Text;
using Torlatec.Common.Utility;
using Xunit;

// The pools are static, so tests that look into them must not run beside others.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorlatecCommon.Tests
{
    public class NumberConvertTests
    {
        [Fact]
        public void FormatsNumbers()
        {
            Assert.Equal("12345", NumberConvert.ToString(12345));
            Assert.Equal("-9876543210", NumberConvert.ToString(-9876543210L));
            Assert.Equal("7", NumberConvert.ToString(7));
            Assert.Equal("00042", new StringBuilder().AppendNum0(42, 5).ToString());
            Assert.Equal("a;b;c", new StringBuilder().Join(";", new[] { "a", "b", "c" }).ToString());
            // FormatAmount gives two decimals with a point, rounding 1234.567 up to 1234.57.
            Assert.Equal("1234.57", NumberConvert.FormatAmount(1234.567));
            Assert.Equal("0.07", NumberConvert.FormatAmount(0.07));
            Assert.Equal("-0.05", NumberConvert.FormatAmount(-0.05));
            // A width smaller than the number does not cut any digits.
            Assert.Equal("123456", new StringBuilder().AppendNum0(123456, 3).ToString());
            // Joining nothing leaves the builder's existing text untouched.
            Assert.Equal("x", new StringBuilder("x").Join(";", System.Linq.Enumerable.Empty<string>()).ToString());
        }

        [Fact]
        public void ParsesNumbers()
        {
            Assert.Equal(-120, NumberConvert.ToInt("  -120  "));
            // Any non-digit makes the whole result 0 rather than the leading digits.
            Assert.Equal(0, NumberConvert.ToInt("12a"));
            Assert.Equal(12.5, NumberConvert.ToDouble("12,5"));
            Assert.Equal(12345.123456, NumberConvert.ToDouble("12345.123456"));
            // decimals counts the digits after the separator, here one.
            Assert.Equal(12.5, NumberConvert.ToDouble("12,5", ',', out int decimals));
            Assert.Equal(1, decimals);
            Assert.Equal(-3.25, NumberConvert.ToDoubleNoThousandSeperator("-3.25"));
            // Text with both a point and a comma gives NaN instead of a number.
            Assert.True(double.IsNaN(NumberConvert.ToDoubleNoThousandSeperator("1.234,5")));
            // Non-digits are dropped, giving 1234, and the dash does not count as a letter.
            Assert.Equal(1234, NumberConvert.GetOnlyNumbers("12-34", out bool letters));
            Assert.False(letters);
        }

        [Fact]
        public void RoundsHalfAwayFromZero()
        {
            Assert.Equal(3, NumberConvert.ToLong(2.5));
            Assert.Equal(-3, NumberConvert.ToLong(-2.5));
            // The expected values fit rounding to a whole number first and then to hundreds: 149.6
            // becomes 150 and then 200, while 149.4 becomes 149 and then 100.
            Assert.Equal(200, NumberConvert.ToLong(149.6, true));
            Assert.Equal(100, NumberConvert.ToLong(149.4, true));
        }
    }

    public class DateTests
    {
        [Fact]
        public void SmallDatePacksAndUnpacks()
        {
            var d = new DateTime(2024, 3, 15);
            Assert.Equal(5455, SmallDate.Pack(d));
            Assert.Equal(d, SmallDate.Unpack(SmallDate.Pack(d)));
            var old = new DateTime(1999, 12, 31);
            // Dates before the base day pack to negative values and still unpack exactly.
            Assert.True(SmallDate.Pack(old) < 0);
            Assert.Equal(old, SmallDate.Unpack(SmallDate.Pack(old)));
            // Zero unpacks to DateTime.MinValue, so 0 serves as the empty date.
            Assert.Equal(DateTime.MinValue, SmallDate.Unpack((short)0));
        }

        [Fact]
        public void SmallDateArithmetic()
        {
            var jan31 = SmallDate.Pack(new DateTime(2024, 1, 31));
            // Adding a month to January 31 lands on the last day of February, the 29th in the leap
            // year 2024.
            Assert.Equal(new DateTime(2024, 2, 29), SmallDate.Unpack(SmallDate.AddMonth(jan31, 1)));
            // February 2024 has 29 days, so 31 days from January 31 gives March 2.
            Assert.Equal(new DateTime(2024, 3, 2), SmallDate.Unpack(SmallDate.AddDays(jan31, 31)));
            // The 29 days of February plus the 31 of March give 60.
            Assert.Equal(60, SmallDate.DaysDiff(jan31, SmallDate.Pack(new DateTime(2024, 3, 31))));
            Assert.Equal(29, SmallDate.DaysInMonth(SmallDate.Pack(new DateTime(2024, 2, 1))));
            Assert.Equal(new DateTime(2024, 2, 1), SmallDate.Unpack(SmallDate.StartMonth(SmallDate.Pack(new DateTime(2024, 2, 17)))));
        }

        [Fact]
        public void SmallDateTimeKeepsSeconds()
        {
            var t = new DateTime(2024, 5, 6, 7, 8, 9);
            var packed = SmallDateTime.Pack(t);
            Assert.Equal(t, SmallDateTime.Unpack(packed));
            // The later value comes first, so the difference is positive.
            Assert.Equal(90, SmallDateTime.SecondsDif(SmallDateTime.AddSeconds(packed, 90), packed));
        }
    }

    public class String2ObjectTests
    {
        [Fact]
        public void ParsesImportedText()
        {
            Assert.Equal("2024-03-15", String2Object.normalizeDateString("20240315", DateFormat.ymd));
            // With the settings-based format the six digits are split into pairs joined by dashes,
            // in their original order.
            Assert.Equal("15-03-24", String2Object.normalizeDateString("150324", DateFormat.FromSettings));
            Assert.Equal(42, String2Object.Parse("42", typeof(int)));
            // Unparsable text and empty text give null rather than an exception.
            Assert.Null(String2Object.Parse("x", typeof(int)));
            Assert.Null(String2Object.Parse("", typeof(string)));
            Assert.Equal(true, String2Object.Parse("TRUE", typeof(bool)));
            // Dates come back as their Ticks, a long, not as a DateTime.
            Assert.Equal(new DateTime(2024, 3, 15).Ticks, String2Object.Parse("2024-03-15", typeof(DateTime)));
        }

        [Fact]
        public void SplitsAndParsesFixedDates()
        {
            Assert.Equal(new[] { "de", "CH" }, new StringSplit('_').Split("de_CH"));
            Assert.Equal(new DateTime(2024, 3, 15), StringSplit.DateParse("150324", DateFormat.DDMMYY));
        }
    }

    public class EanTests
    {
        [Fact]
        public void ValidatesCheckDigit()
        {
            // Both an 8-digit and a 13-digit code pass. For 4006381333931 the first twelve digits,
            // weighted 1 and 3 in turn, sum to 89. The step up to 90 gives the check digit 1, so
            // the same code ending in 2 fails.
            Assert.True(Util.IsValidEAN("96385074"));
            Assert.True(Util.IsValidEAN("4006381333931"));
            Assert.False(Util.IsValidEAN("4006381333932"));
            Assert.False(Util.IsValidEAN("40063813339"));
            Assert.False(Util.IsValidEAN("40063A1333931"));
            // A missing code is accepted, unlike a code of the wrong length or one with a letter.
            Assert.True(Util.IsValidEAN(null));
        }
    }
}

namespace TorlatecCommon.Tests
{
    public class ReuseTests
    {
        [Fact]
        public void PooledBuffersAndBuildersAreReused()
        {
            // Called before each test that touches the pools.
            Torlatec.Common.Startup.OnLoad();
            var buf = new byte[100000];
            ReuseBuffer.Release(buf);
            // No pooled buffer is large enough for 200000, so nothing is handed out.
            Assert.Null(ReuseBuffer.Get(200000, 3));
            // A larger pooled buffer serves a smaller request, and taking it empties the pool
            // again.
            Assert.Same(buf, ReuseBuffer.Get(90000, 3));
            Assert.Null(ReuseBuffer.Get(90000, 3));

            var sb = StringBuilderReuse.Create("ab");
            // Step by step the text becomes abc, abc-42, xabc-42 and then xabC-42, seven
            // characters.
            sb.Append('c').AppendNum(-42).Insert(0, "x").Replace("c", "C");
            Assert.Equal(7, sb.Length);
            Assert.Equal("xabC-42", sb.ToStringAndRelease());
            var again = StringBuilderReuse.Create();
            // The released builder is the one handed out next, and it comes back empty.
            Assert.Same(sb, again);
            Assert.Equal(0, again.Length);
            again.Release();
        }

        [Fact]
        public void BuilderKeepsItsTextWhenGrowingOrCut()
        {
            Torlatec.Common.Startup.OnLoad();
            // AppendMax with -1 appends nothing.
            Assert.Equal("ab", new StringBuilderReuse(10).Append("ab").AppendMax("cd", -1).ToString());
            // Unpooled builders, so the pools stay as the test above expects them.
            var full = new StringBuilderReuse(100).Append(new string(';', 40000));
            // Each of the 40000 semicolons becomes three, so the text grows to 120000 characters,
            // far past the first capacity of 100.
            Assert.Equal(new string(';', 120000), full.Replace(";", ";;;").ToString());
            full = new StringBuilderReuse(100).Append(new string(';', 40000));
            // The builder overload of Replace must give the same result as the string one.
            Assert.Equal(new string(';', 120000), full.Replace(";", new StringBuilderReuse(10).Append(";;;")).ToString());
        }
    }
}
