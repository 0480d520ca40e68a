/*
 * Checks the string and enum helpers in GalsaRio.Infrastructure: version comparison, argument
 * formalizing and parsing, Attach attribute lookup, query string helpers and a directory
 * writability check.
 */
using System.Linq;
using GalsaRio.Infrastructure;
using GalsaRio.Notification.Models;
using Xunit;

namespace GalsaRio.Tests.Infrastructure
{
    public class RulesTests
    {
        [Fact]
        public void VersionCompareTo_ComparesPartsNumericallyWithMissingPartsAsZero()
        {
            // Missing parts count as zero, so "1.2" equals "1.2.0".
            Assert.Equal(0, "1.2".VersionCompareTo("1.2.0"));
            // Parts compare as numbers, not text: 10 beats 9, and 2 loses to 3 before the third
            // part is reached.
            Assert.True("1.10".VersionCompareTo("1.9") > 0);
            Assert.True("23.2.23".VersionCompareTo("23.3") < 0);
            Assert.Equal(0, "2b.rc".VersionCompareTo("2.0"));
        }

        [Fact]
        public void Arguments_FormalizedThenParsed_KeepSpacesInValues()
        {
            // Entries are trimmed, empty ones are dropped, and a space inside a value becomes '+',
            // which ParseArguments turns back into a space.
            var args = new[] { " --parentProcessId=42 ", "", "--title=a b" }.FormalizeArguments().ToList();

            Assert.Equal(new[] { "--parentProcessId=42", "--title=a+b" }, args);
            var parsed = args.ParseArguments();
            Assert.Equal("42", parsed["--parentProcessId"]);
            Assert.Equal("a b", parsed["--title"]);
        }

        private enum Keyed
        {
            /// <summary>
            /// Both carries a keyed attribute and an unkeyed one; None carries none.
            /// </summary>
            [Attach("k", 1)] [Attach("plain")] Both,
            None
        }

        [Fact]
        public void AttachedValues_AreFoundByKeyOrAll()
        {
            Assert.Equal("activated", NotificationResponseType.Activated.GetAttachedValue());
            Assert.Equal(1, Keyed.Both.GetAttachedValue("k"));
            Assert.Equal(2, Keyed.Both.GetAttachedValues().Count());
            // Lookups give null for an unknown key and for a member without any attribute.
            Assert.Null(Keyed.Both.GetAttachedValue("missing"));
            Assert.Null(Keyed.None.GetAttachedValue());
        }

        [Fact]
        public void QueryHelpers_OverwriteAndAddKeys()
        {
            // brandId is overwritten, x is kept, and the null property is added as a key with an
            // empty value.
            var url = "resources/views/main/index.html?brandId=old&x=1".AppendQueryData(new { brandId = "rc", brandAppId = (string)null });

            var query = url.GetQueryCollection();
            Assert.StartsWith("resources/views/main/index.html?", url);
            Assert.Equal("rc", query["brandId"]);
            Assert.Equal("1", query["x"]);
            Assert.Equal(string.Empty, query["brandAppId"]);
            // A bare "k=v" string with no '?' is parsed as a query too.
            Assert.Equal("v", "k=v".GetQueryCollection()["k"]);
        }

        [Fact]
        public void IsDirectoryWritable_IsFalseWhereTheDirectoryCannotBeMade()
        {
            var file = System.IO.Path.GetTempFileName();

            // A path under a file cannot be made as a directory, so it reports false.
            Assert.False(System.IO.Path.Combine(file, "logs").IsDirectoryWritable());
            Assert.True(System.IO.Path.GetTempPath().IsDirectoryWritable());
        }
    }
}
