/*
 * Groups comma-separated, optionally quoted identifiers of the form key.element into a lookup from
 * each key to its list of elements. parseIDs must run before the query methods, because they read
 * the dictionary it creates.
 */
using System.Collections.Generic;

namespace ZALRONEX.MPO
{
    public class IdGetter
    {
        IDictionary<string, List<string>> mDictionary;

        public void parseIDs(string data)
        {
            List<string> strings = Utils.parseFields(data, new string[] { "," });
            // Each call discards the lookup built by the previous call.
            mDictionary = new Dictionary<string, List<string>>();
            foreach (string s in strings)
            {
                if (s.Trim() != string.Empty)
                {
                    string id = s.Replace("\"", string.Empty);
                    // Splitting at the last dot keeps dotted keys whole: "a.b.c" gives key "a.b"
                    // and element "c". An entry with no dot makes separator -1, and Substring then
                    // throws ArgumentOutOfRangeException.
                    int separator = id.LastIndexOf('.');
                    string key = id.Substring(0, separator);
                    string element = id.Substring(separator + 1).Trim();
                    // Repeated identifiers are appended again, so an element list can hold
                    // duplicates.
                    if (mDictionary.ContainsKey(key))
                    {
                        mDictionary[key].Add(element);
                    }
                    else
                    {
                        List<string> newList = new List<string>();
                        newList.Add(element);
                        mDictionary.Add(key, newList);
                    }
                }
            }
        }

        public bool HasKey(string key)
        {
            return mDictionary.ContainsKey(key);
        }

        public bool DoesContainElement(string key, string element)
        {
            // The indexer throws KeyNotFoundException for an unknown key, so check HasKey first.
            return mDictionary[key].Contains(element);
        }

        /// <summary>
        /// Flattens the lookup into one pair per stored element, so a key with three elements
        /// yields three pairs.
        /// </summary>
        public List<KeyValuePair<string, string>> GetAllKeyValueCombination()
        {
            List<KeyValuePair<string, string>> keyValues = new List<KeyValuePair<string, string>>();
            foreach (string key in mDictionary.Keys)
            {
                foreach (string element in mDictionary[key])
                {
                    keyValues.Add(new KeyValuePair<string, string>(key, element.Trim()));
                }
            }
            return keyValues;
        }
    }
}
