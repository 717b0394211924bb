/*
 * Checks JsonHelper's two deserializers. Deserialize matches JSON keys to properties ignoring
 * case, turns an empty string into 0 for an int, and fills missing or null string properties with
 * "". Deserialize_CaseSensitive matches only keys with the exact property case.
 */
using RaldeNo;
using Xunit;

namespace SmartFileNDbSync.Tests
{
    public class JsonHelperTests
    {
        [Fact]
        public void Deserialize_MatchesKeysIgnoringCase_ParsesInt32_AndEmptiesMissingKeys()
        {
            var r = JsonHelper.Deserialize<NewUpdatesResponse>("{\"TOTALREC\":\"2\",\"newUpdates\":\"[]\"}");

            Assert.Equal("2", r.totalRec);
            Assert.Equal("[]", r.newUpdates);
            Assert.Equal("", r.actionResult);

            // An empty count string gives 0 and a null name gives "".
            var s = JsonHelper.Deserialize<Int32Holder>("{\"count\":\"\",\"name\":null}");
            Assert.Equal(0, s.Count);
            Assert.Equal("", s.Name);

            // Empty input still gives an object, with status "".
            Assert.Equal("", JsonHelper.Deserialize<StatusMsg>("").status);
        }

        [Fact]
        public void Deserialize_CaseSensitive_LeavesKeysOfOtherCaseUnmatched()
        {
            // Count matches exactly, but the lowercase name doesn't match Name, so Name stays "".
            var r = JsonHelper.Deserialize_CaseSensitive<Int32Holder>("{\"Count\":7,\"name\":\"x\"}");

            Assert.Equal(7, r.Count);
            Assert.Equal("", r.Name);
            Assert.Equal("", JsonHelper.Deserialize_CaseSensitive<StatusMsg>("").status);
        }

        public class Int32Holder
        {
            public int Count { get; set; }
            public string Name { get; set; }
        }
    }
}
