namespace TELRAVIK.Wia.Toolbox.Tests
{
    using System;
    using System.IO;
    using Xunit;

    /// <summary>
    /// Tests of the XPath queries on XML files.
    /// </summary>
    public class MetaXmlReaderTests : TempFolder
    {
        /// <summary>
        /// A file with a default namespace.
        /// </summary>
        private const string NamespacedXml =
            "<root xmlns='urn:toolbox'><name>Toolbox</name><size>5000000000</size><count>42</count>" +
            "<item key='a'>1</item><item key='b'>2</item><item>x</item>" +
            "<version> 9 </version><fullVersion>2.4</fullVersion><flag>True</flag></root>";

        /// <summary>
        /// Values of every kind are read through the caller's prefix for the default namespace.
        /// </summary>
        [Fact]
        public void QueriesReadValues()
        {
            var reader = new MetaXmlReader(this.Write("a.xml", NamespacedXml), "t");

            Assert.Equal("Toolbox", reader.GetInnerText("/t:root/t:name"));
            Assert.Equal(new[] { "1", "2", "x" }, reader.GetMultipleInnerText("//t:item"));
            Assert.Equal(new[] { 1, 2 }, reader.GetMultipleInnerTextIntegers("//t:item"));
            Assert.Equal(new[] { Tuple.Create("a", "1"), Tuple.Create("b", "2") }, reader.GetMultipleInnerTextAndAttribute("//t:item", "key"));
            Assert.Equal(Tuple.Create("-", "x"), reader.GetMultipleInnerTextAndAttribute("//t:item", "key", "-")[2]);
            Assert.Equal(42, reader.GetInnerTextInteger("//t:count"));
            Assert.Null(reader.GetInnerTextInteger("//t:size"));
            Assert.Equal(5000000000L, reader.GetInnerTextLong("//t:size"));
            Assert.Equal(new Version(2, 4), reader.GetInnerTextVersion("//t:fullVersion"));
            Assert.Equal(true, reader.GetInnerTextBoolean("//t:flag"));
            Assert.Null(reader.GetInnerTextBoolean("//t:count"));
        }

        /// <summary>
        /// A bare major number becomes a four-part version, and text that is no version gives 0.0.
        /// </summary>
        [Fact]
        public void GetInnerTextVersionFallsBack()
        {
            var reader = new MetaXmlReader(this.Write("a.xml", NamespacedXml), "t");

            Assert.Equal(new Version(9, 0, 0, 0), reader.GetInnerTextVersion("//t:version"));
            Assert.Equal(new Version(), reader.GetInnerTextVersion("//t:name"));
        }

        /// <summary>
        /// The default namespace prefix must be given exactly when the file has a default namespace,
        /// and the file must load.
        /// </summary>
        [Fact]
        public void ConstructorRejectsWrongPrefixAndMissingFile()
        {
            Assert.Throws<ArgumentException>(() => new MetaXmlReader(this.Write("a.xml", NamespacedXml)));
            Assert.Throws<ArgumentException>(() => new MetaXmlReader(this.Write("b.xml", "<root/>"), "t"));
            Assert.Throws<ArgumentException>(() => new MetaXmlReader(Path.Combine(this.Root, "missing.xml")));
        }

        /// <summary>
        /// An invalid XPath gives empty results.
        /// </summary>
        [Fact]
        public void InvalidXPathGivesEmptyResults()
        {
            var reader = new MetaXmlReader(this.Write("a.xml", "<root><item key='a'>1</item></root>"));

            Assert.Equal(string.Empty, reader.GetInnerText("//["));
            Assert.Empty(reader.GetMultipleInnerText("//["));
            Assert.Empty(reader.GetMultipleInnerTextAndAttribute("//[", "key"));
            Assert.Empty(reader.GetMultipleInnerTextAndAttribute("//[", "key", "-"));
        }
    }
}
