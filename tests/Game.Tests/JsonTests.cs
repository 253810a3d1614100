/*
 * Checks the Boomlagoon JSON parser against itself. One test parses a document, prints it, parses
 * the print and compares both prints and the values read back. Another test expects null for each
 * malformed input. A third parses arrays through both the imported JSONArray and the fully
 * qualified one.
 */
using Boomlagoon.JSON;
using Xunit;

namespace Game.Tests
{
    public class JsonTests
    {
        [Fact]
        public void ParsedTextPrintsBackToTheSameValues()
        {
            var text = "{\"name\":\"Caf\\u00e9 \\\"A\\\"\\n\",\"cash\":1250.5,\"paid\":true,\"none\":null,"
                + "\"items\":[1,\"two\",{\"x\":-3e2}],\"nested\":{\"level\":7}}";

            var parsed = JSONObject.Parse(text);
            var again = JSONObject.Parse(parsed.ToString());

            // Both sides are printed by the parser, so this checks that printing is stable over a
            // round trip, not that it matches the input text.
            Assert.Equal(parsed.ToString(), again.ToString());
            Assert.Equal("Café \"A\"\n", again.GetValue("name").Str);
            Assert.Equal(1250.5, again.GetValue("cash").Number);
            Assert.True(again.GetValue("paid").Boolean);
            Assert.Equal(JSONValueType.Null, again.GetValue("none").Type);
            // -3e2 reads back as -300.
            Assert.Equal(-300, again.GetValue("items").Array[2].Obj.GetValue("x").Number);
            Assert.Equal("two", again.GetValue("items").Array[1].Str);
            Assert.Equal(7, again.GetValue("nested").Obj.GetValue("level").Number);
            // An absent key yields null here rather than an exception.
            Assert.Null(again.GetValue("missing"));
        }

        /// <summary>
        /// In order: a trailing comma, a missing colon, an unterminated string, an unclosed array
        /// and text after the closing brace.
        /// </summary>
        [Theory]
        [InlineData("{\"a\":1,}")]
        [InlineData("{\"a\" 1}")]
        [InlineData("{\"a\":\"unterminated}")]
        [InlineData("{\"a\":[1,2}")]
        [InlineData("{\"a\":1} trailing")]
        public void MalformedTextGivesNull(string text)
        {
            Assert.Null(JSONObject.Parse(text));
        }

        [Fact]
        public void ArraysParseThroughTheObjectParser()
        {
            // The nested array and object count as one element each, so the length is 3.
            Assert.Equal(3, JSONArray.Parse("[1, [2], {\"b\":false}]").Length);
            Assert.Null(JSONArray.Parse("[1,"));
            Assert.Equal(2, IXBERO.Cloud.Boomlagoon.JSON.JSONArray.Parse("[\"a\",\"b\"]").Length);
        }
    }
}
