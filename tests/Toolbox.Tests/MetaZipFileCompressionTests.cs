namespace TELRAVIK.Wia.Toolbox.Tests
{
    using System.IO;
    using System.IO.Compression;
    using Xunit;

    /// <summary>
    /// Tests of zip uncompression.
    /// </summary>
    public class MetaZipFileCompressionTests : TempFolder
    {
        /// <summary>
        /// The zip component stays locked, so a real archive is not extracted.
        /// </summary>
        [Fact]
        public void UncompressStopsBehindLicenceCheck()
        {
            this.Write(Path.Combine("content", "a.txt"), "a");
            string zip = Path.Combine(this.Root, "a.zip");
            ZipFile.CreateFromDirectory(Path.Combine(this.Root, "content"), zip);
            string output = Path.Combine(this.Root, "output");

            Assert.False(MetaZipFileCompression.Uncompress(zip, output));
            Assert.False(Directory.Exists(output));
        }
    }
}
