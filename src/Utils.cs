/*
 * Static helpers that turn text into collections and numbers. parseFields splits one quote-aware
 * delimited line, and parseKeyValuePairs and IdGetter build on it. The numeric parsers read
 * invariant-culture text and scale it into fixed-point integers. The channel helpers turn twelve
 * comma-separated values or TRUE flags into arrays or an MPOChannel bitmask. The map-list parsers
 * slice values out of brace, colon and comma text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.VisualBasic.FileIO;

namespace ZALRONEX.MPO
{
    public class Utils
    {
        //Take a csv string in & convert to a list
        public static List<string> parseFields(string data, string[] delimiters)
        {
            List<string> allFields = new List<String>();
            try
            {
                // ReadFields reads only the first line of the data, so any later lines are
                // ignored.
                TextFieldParser csvReader = new TextFieldParser(new StringReader(data));
                csvReader.Delimiters = delimiters;
                csvReader.HasFieldsEnclosedInQuotes = true;
                csvReader.TrimWhiteSpace = true;
                string[] fields = csvReader.ReadFields();

                if (fields != null)
                {
                    foreach (string field in fields)
                    {
                        // Empty fields are dropped, which shifts positions: "a,,b" yields two
                        // entries, not three.
                        if (field.Length > 0)
                            allFields.Add(field);
                    }
                }
            }
            catch (Exception ex)
            {
                // A parse error is printed and passed on to the caller.
                Console.WriteLine(ex.Message);
                throw;
            }
            return allFields;
        }

        public static IDictionary<string, string> parseKeyValuePairs(string data)
        {
            List<string> pairs = parseFields(data, new string[] { ";" });
            IDictionary<string, string> keyValues = new Dictionary<string, string>();
            foreach (string pair in pairs)
            {

                // Splitting at the first comma only keeps later commas in the value: "x,1,2" gives
                // key "x" and value "1,2". A pair with no comma has no second element, and
                // indexing it throws IndexOutOfRangeException.
                string[] keyValue = pair.Split(new char[] { ',' }, 2);
                try
                {
                    keyValues.Add(keyValue[0], keyValue[1]);
                }
                catch (ArgumentException ex)
                {
                    // keep the first value of a duplicate key
                    if (!keyValues.ContainsKey(keyValue[0]))
                        throw ex;
                }
            }
            return keyValues;
        }

        public static string ParseDateTime(string date, string time)
        {
            DateTime dateTime = DateTime.ParseExact(date  + " " + time, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            // The output uses a 12-hour clock with the current culture's date separator and AM/PM
            // designator, so input time 13:05:09 becomes 01:05:09 PM under an English culture.
            return dateTime.ToString("dd/MM/yyyy hh:mm:ss tt");
        }

        public static short ParseShort(string value, short divider)
        {
            decimal ipValue = decimal.Zero;
            bool success = decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out ipValue);
            if (success)
            {
                // Rounding uses banker's rounding before scaling, and the cast truncates. With
                // divider 100, "-3.456" becomes -3.46 and then -346, while "1.005" becomes 1.00
                // and then 100. A product outside the short range throws OverflowException.
                ipValue = Math.Round(ipValue, 2);
                return (short)(ipValue * divider);
            }
            else
            {
                throw new FormatException();
            }
        }

        public static float Parsefloat(string value)
        {
            double ipValue = 0;
            bool success = double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out ipValue);
            if (success)
            {
                // Narrowing to float can lose precision beyond about seven significant digits.
                return (float)ipValue;
            }
            else
            {
                throw new FormatException();
            }
        }

        public static int Parseint(string value)
        {
            decimal ipValue = decimal.Zero;
            bool success = decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out ipValue);
            if (success)
            {
                ipValue = Math.Round(ipValue, 2);
                // The value is rounded to two decimals but scaled by only ten, so the cast
                // truncates the second decimal: "2.57" becomes 25.7 and then 25.
                return (int)(ipValue * 10);
            }
            else
            {
                throw new FormatException();
            }
        }

        public static short[] GetGetRefPowInfo(string value)
        {
            // Brackets are stripped and the first twelve comma-separated values are scaled by 100.
            // For example, "[1.5, -2.25, ...]" gives 150 and -225, and NumberStyles.Any accepts
            // the leading spaces. Fewer than twelve values throws IndexOutOfRangeException, and
            // extra values are ignored.
            string result = value.Replace("[", "").Replace("]", "");
            string[] s = result.Split(',');
            short[] powers = new short[12];
            for (int i = 0; i < 12; i++)
            {
                powers[i] = ParseShort(s[i], 100);
            }
            return powers;
        }

        public static short[] GetChannelInfo(string value)
        {
            string[] res = value.Split(',');
            short[] powers = new short[12];
            // The first two fields are skipped, so the input needs at least fourteen fields, and
            // fields 2 to 13 fill slots 0 to 11.
            for (int i = 2; i < 14; i++)
            {
                powers[i - 2] = ParseShort(res[i], 100);
            }
            return powers;
        }

        //Create map for a MPO fiber type and set direction
        public static short[] CreateConnectionMap(string value)
        {
            // Each call builds new arrays, so callers can change the returned map freely. "A"
            // keeps the order, "B" reverses it, and any other value, including null, swaps
            // neighbouring pairs.
            short[] directA = new short[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
            short[] directB = new short[] { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0 };
            short[] flippedA = new short[] { 1, 0, 3, 2, 5, 4, 7, 6, 9, 8, 11, 10 };

            if (value == "A") 
                return directA;
            else if (value == "B") 
                return directB;
            else 
                return flippedA;
        }

        public static short GetChannelsUnderTest(string value)
        {
            string[] result = value.Split(',');
            // The mask starts at zero, so the clearing branches change nothing. Only an exact
            // "TRUE" after trimming sets a bit, so "true" counts as off. For example,
            // "TRUE,FALSE,TRUE" followed by nine FALSE values gives TX1|TX3 = 5, and all twelve
            // set gives 4095, which still fits in a short.
            MPOChannel channels = 0;

            if (result[0].Trim() == "TRUE")
                channels |= MPOChannel.TX1;
            else
                channels &= ~MPOChannel.TX1;

            if (result[1].Trim() == "TRUE")
                channels |= MPOChannel.TX2;
            else
                channels &= ~MPOChannel.TX2;

            if (result[2].Trim() == "TRUE")
                channels |= MPOChannel.TX3;
            else
                channels &= ~MPOChannel.TX3;

            if (result[3].Trim() == "TRUE")
                channels |= MPOChannel.TX4;
            else
                channels &= ~MPOChannel.TX4;

            if (result[4].Trim() == "TRUE")
                channels |= MPOChannel.TX5;
            else
                channels &= ~MPOChannel.TX5;

            if (result[5].Trim() == "TRUE")
                channels |= MPOChannel.TX6;
            else
                channels &= ~MPOChannel.TX6;

            if (result[6].Trim() == "TRUE")
                channels |= MPOChannel.TX7;
            else
                channels &= ~MPOChannel.TX7;

            if (result[7].Trim() == "TRUE")
                channels |= MPOChannel.TX8;
            else
                channels &= ~MPOChannel.TX8;

            if (result[8].Trim() == "TRUE")
                channels |= MPOChannel.TX9;
            else
                channels &= ~MPOChannel.TX9;

            if (result[9].Trim() == "TRUE")
                channels |= MPOChannel.TX10;
            else
                channels &= ~MPOChannel.TX10;

            if (result[10].Trim() == "TRUE")
                channels |= MPOChannel.TX11;
            else
                channels &= ~MPOChannel.TX11;

            if (result[11].Trim() == "TRUE")
                channels |= MPOChannel.TX12;
            else
                channels &= ~MPOChannel.TX12;

            return (short)channels;
        }

        public static string parseMapListSubelement(string a, string subelement)
        {
            // The search finds the first occurrence of subelement anywhere, even inside a value,
            // and a missing subelement makes IndexOf return -1, which throws here.
            a = a.Substring(a.IndexOf(subelement));
            a = a.Substring(a.IndexOf(":") + 1);
            // For {"type":"A","dir":"B"} and "dir", the steps give dir":"B"}, then "B"}, then "B",
            // and finally B once quotes are removed.
            a = a.Remove(a.IndexOfAny(new char[] { ',', '}' }));
            a = a.Replace("\"", string.Empty).Trim();
            return a;
        }

        public static IDictionary<string, string> parseMapList(string a)
        {
            Dictionary<string,string> map = new Dictionary<string,string>();
            a = a.Replace("\"", "");
            a = a.Replace("{", "").Replace("}", "");
            // Splitting on colons makes the last comma field of each segment the key for the next
            // segment's value: {"a":"1","b":"2"} becomes a:1,b:2 and then ["a","1,b","2"], which
            // maps a to 1 and b to 2.
            string[] maps = a.Split(':');

            for (int i = 0; i < maps.Length; i++)
            {
                string[] curMap = maps[i].Split(',');
                string[] nextMap= new string[0];
                
                if (i < maps.Length - 1) {
                    nextMap = maps[i + 1].Split(',');
                    string value = nextMap[0];
                    // A next segment with more than two comma fields holds a value that contains
                    // commas. Everything before its last comma is kept, or the whole segment if it
                    // is the final one, so a:1,2,b:3 maps a to "1,2". A repeated key makes Add
                    // throw ArgumentException.
                    if (nextMap.Length > 2)
                    {
                        if (i + 2 < maps.Length)
                            value = maps[i + 1].Remove(maps[i+1].LastIndexOf(','));
                        else if (i + 2 == maps.Length)
                            value = maps[i + 1];
                    }
                    map.Add(curMap[curMap.Length - 1], value);                
                }                
            }
            return map;
        }
    }
}
