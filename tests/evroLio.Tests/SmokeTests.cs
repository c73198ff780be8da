using Xunit;

namespace evroLio.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void JsonValueKeepsPair()
        {
            var v = new evroLio.JsonValue { Pro = "a", String_0 = "b" };
            Assert.Equal("b", v.String_0);
        }
    }
}
