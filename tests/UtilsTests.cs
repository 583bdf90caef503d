/*
 * Pins down, by example, how Utils parses instrument replies: CSV fields, key-value pairs, a
 * bracketed map, numbers, dates, channel power lists, channel masks and connection maps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Microsoft.VisualBasic.FileIO;
using Xunit;

namespace ZALRONEX.MPO.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void ParseFieldsReadsTheFirstRecordAndDropsEmptyFields()
        {
            // Only the record before CR LF counts. The spaces around the quoted field are trimmed,
            // its quotes are removed, its inner comma stays, and the empty field is dropped.
            Assert.Equal(new[] { "a", "b,c", "d" }, Utils.parseFields("a, \"b,c\" ,,d\r\ne,f", new[] { "," }));
            // An unclosed quote is a parse error, passed on to the caller.
            Assert.Throws<MalformedLineException>(() => Utils.parseFields("\"a,b", new[] { "," }));
        }

        [Fact]
        public void ParseKeyValuePairsSplitsOnTheFirstCommaAndKeepsTheFirstOfADuplicateKey()
        {
            // Records split on ';' and each record splits on its first comma only, so "v2,x" stays
            // whole and the second k1 is ignored.
            IDictionary<string, string> pairs = Utils.parseKeyValuePairs("k1,v1;k2,v2,x;k1,v3");
            Assert.Equal(2, pairs.Count);
            Assert.Equal("v1", pairs["k1"]);
            Assert.Equal("v2,x", pairs["k2"]);
        }

        [Fact]
        public void ParseMapListReadsScalarAndListValuesAndASubelement()
        {
            const string map = "{\"a\":1,\"b\":[1,2,3],\"c\":\"x\"}";
            IDictionary<string, string> values = Utils.parseMapList(map);
            Assert.Equal(3, values.Count);
            Assert.Equal("1", values["a"]);
            // A list value comes back as its bracketed text, while a string value loses its
            // quotes.
            Assert.Equal("[1,2,3]", values["b"]);
            Assert.Equal("x", values["c"]);
            Assert.Equal("x", Utils.parseMapListSubelement(map, "c"));
        }

        [Fact]
        public void NumberParsersRoundAndScale()
        {
            // -3.456 × 100 = -345.6, which rounds to -346.
            Assert.Equal((short)-346, Utils.ParseShort("-3.456", 100));
            Assert.Equal(1.5f, Utils.Parsefloat("1.5"));
            Assert.Equal(12, Utils.Parseint("1.27"));
        }

        [Fact]
        public void NumberParsersRejectTextThatIsNoNumber()
        {
            Assert.Throws<FormatException>(() => Utils.ParseShort("abc", 100));
            Assert.Throws<FormatException>(() => Utils.Parsefloat("abc"));
            Assert.Throws<FormatException>(() => Utils.Parseint("abc"));
        }

        [Fact]
        public void ParseDateTimeGivesDayMonthYearAndTwelveHourTime()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The invariant culture fixes the output format, so the expected text doesn't depend
            // on the machine's culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // The date comes out as day/month/year, and 14:07:09 becomes 02:07:09 PM.
                Assert.Equal("05/03/2024 02:07:09 PM", Utils.ParseDateTime("2024-03-05", "14:07:09"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ChannelPowersAreReadInHundredths()
        {
            // Each power is scaled by 100 and rounded: -11.119 gives -1111.9, then -1112.
            short[] expected = { 150, -200, 25, 300, 400, 500, 600, 700, 800, 900, 1000, -1112 };
            const string powers = "1.5,-2,0.25,3,4,5,6,7,8,9,10,-11.119";
            Assert.Equal(expected, Utils.GetGetRefPowInfo("[" + powers + "]"));
            // The two leading fields of the channel reply don't end up in the result.
            Assert.Equal(expected, Utils.GetChannelInfo("CH,7," + powers));
        }

        [Fact]
        public void ChannelsUnderTestSetOnlyExactTrueFlags()
        {
            // Spaces around a flag are ignored but case is not: the padded third flag sets TX3,
            // while the lower-case fourth flag sets nothing.
            short mask = Utils.GetChannelsUnderTest("TRUE,FALSE, TRUE ,true,FALSE,FALSE,FALSE,FALSE,FALSE,FALSE,FALSE,TRUE");
            Assert.Equal(MPOChannel.TX1 | MPOChannel.TX3 | MPOChannel.TX12, (MPOChannel)mask);
        }

        [Fact]
        public void ConnectionMapIsStraightForAReversedForBAndPairSwappedOtherwise()
        {
            Assert.Equal(new short[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, Utils.CreateConnectionMap("A"));
            Assert.Equal(new short[] { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0 }, Utils.CreateConnectionMap("B"));
            // Any letter other than A or B swaps neighbouring pairs, as C shows.
            Assert.Equal(new short[] { 1, 0, 3, 2, 5, 4, 7, 6, 9, 8, 11, 10 }, Utils.CreateConnectionMap("C"));
        }
    }
}
