namespace TELRAVIK.Wia.Toolbox.Tests
{
    using System;
    using System.Collections.Generic;
    using Xunit;

    /// <summary>
    /// Tests of the string and collection helpers.
    /// </summary>
    public class MetaUtilsTests
    {
        /// <summary>
        /// Tokens are joined with a delimiter between every two, empty ones too.
        /// </summary>
        [Fact]
        public void TokensAreJoinedWithDelimiters()
        {
            Assert.Equal("1;2;3", MetaStringUtils.ListToString(new[] { 1, 2, 3 }, ";"));
            Assert.Equal("<1>,<2>", MetaStringUtils.ListToString(new[] { 1, 2 }, ",", token => "<" + token + ">"));
            Assert.Equal(",a", new[] { "", "a" }.ToString(","));
            Assert.Equal("a,", new[] { "a", "" }.ToString(","));
            Assert.Equal(",A", new[] { "", "a" }.ToString(",", token => token.ToUpperInvariant()));
            Assert.Equal("A,", new[] { "a", "" }.ToString(",", token => token.ToUpperInvariant()));
        }

        /// <summary>
        /// Items are added, the last one read, and a missing key gives null.
        /// </summary>
        [Fact]
        public void CollectionHelpers()
        {
            var items = new List<object> { "first" };
            items.AddMultiple(new[] { "second", "third" });
            var values = new Dictionary<int, string> { { 1, "one" } };

            Assert.Equal(new object[] { "first", "second", "third" }, items);
            Assert.Equal("third", items.Last());
            Assert.Equal("one", values.GetValueOrNull(1));
            Assert.Null(values.GetValueOrNull(2));
            Assert.Throws<InvalidOperationException>(() => new List<int>().Last());
        }
    }
}
