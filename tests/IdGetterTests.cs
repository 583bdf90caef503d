/*
 * Checks that IdGetter reads a comma-separated list of quoted dotted IDs and groups each ID's last
 * part under the text before its last dot.
 */
using System.Collections.Generic;
using Xunit;

namespace ZALRONEX.MPO.Tests
{
    public class IdGetterTests
    {
        [Fact]
        public void GroupsIdsByTheTextBeforeTheirLastDot()
        {
            IdGetter ids = new IdGetter();
            // The empty entry between the two commas adds nothing, so only three pairs come out,
            // and the quotes are stripped.
            ids.parseIDs("\"a.b.c\", \"a.b.d\",,\"x.y\"");
            Assert.True(ids.HasKey("a.b"));
            Assert.True(ids.DoesContainElement("a.b", "d"));
            Assert.False(ids.DoesContainElement("x", "c"));
            Assert.Equal(new[]
            {
                new KeyValuePair<string, string>("a.b", "c"),
                new KeyValuePair<string, string>("a.b", "d"),
                new KeyValuePair<string, string>("x", "y"),
            }, ids.GetAllKeyValueCombination());
        }

        [Fact]
        public void AnUnknownKeyIsNotThere()
        {
            IdGetter ids = new IdGetter();
            ids.parseIDs("a.b");
            Assert.False(ids.HasKey("a.c"));
            // HasKey returns false for an unknown key, but DoesContainElement throws instead.
            Assert.Throws<KeyNotFoundException>(() => ids.DoesContainElement("a.c", "b"));
        }
    }
}
