namespace TELRAVIK.Wia.Toolbox.Tests
{
    using System.Collections.Generic;
    using System.IO;
    using Xunit;

    /// <summary>
    /// Tests of the atomic file operations and the XML configuration file built on them.
    /// </summary>
    public class MetaAtomicFileOperationsTests : TempFolder
    {
        /// <summary>
        /// A replace moves the source over the target and leaves no helper file.
        /// </summary>
        [Fact]
        public void ReplaceFileAtomicMovesSourceOverTarget()
        {
            this.Write("new.xml", "new");
            string target = this.Write("data.xml", "old");

            Assert.True(MetaAtomicFileOperations.ReplaceFileAtomic(this.Root, "new.xml", "data.xml", "Data"));

            Assert.Equal("new", File.ReadAllText(target));
            Assert.Equal(new[] { target }, Directory.GetFiles(this.Root));
        }

        /// <summary>
        /// A replace with a missing source, or whose source move fails, fails and leaves the target as it was.
        /// </summary>
        [Fact]
        public void ReplaceFileAtomicWithMissingSourceLeavesTarget()
        {
            string target = this.Write("data.xml", "old");

            Assert.False(MetaAtomicFileOperations.ReplaceFileAtomic(this.Root, "missing.xml", "data.xml", "Data"));

            Assert.Equal("old", File.ReadAllText(target));

            Assert.False(MetaAtomicFileOperations.ReplaceFileAtomic(this.Root, "data.xml", "data.xml", "Data"));

            Assert.Equal("old", File.ReadAllText(target));
            Assert.Equal(new[] { target }, Directory.GetFiles(this.Root));
        }

        /// <summary>
        /// A copy lands beside its source under a temp name, and cleanup deletes only that prefix's temp files.
        /// </summary>
        [Fact]
        public void CopyFileToAtomicTempFileAndCleanupAtomicTempFiles()
        {
            string source = this.Write("data.xml", "data");
            string other = this.Write("Other.Tmp.abcdefgh.atm", "other");
            string alt = this.Write("Data.Alt.abcdefgh.atm", "alt");

            string tempFileName = MetaAtomicFileOperations.CopyFileToAtomicTempFile(source, "Data");

            Assert.Matches(@"^Data\.Tmp\.[^.]{8}\.atm$", tempFileName);
            Assert.Equal("data", File.ReadAllText(Path.Combine(this.Root, tempFileName)));

            MetaAtomicFileOperations.CleanupAtomicTempFiles(this.Root, "Data");

            Assert.False(File.Exists(Path.Combine(this.Root, tempFileName)));
            Assert.True(File.Exists(source) && File.Exists(other) && File.Exists(alt));
        }

        /// <summary>
        /// Data written to a generated temp file replaces the target.
        /// </summary>
        [Fact]
        public void WriteAndRecoverReplacesTargetWithTempFile()
        {
            string target = this.Write("data.xml", "old");
            var writeAndRecover = new MetaAtomicFileOperations.MetaAtomicFileWriteAndRecover(target, "Data");

            string tempFile = writeAndRecover.GenerateTempFileNameFullPathForWritingData();
            File.WriteAllText(tempFile, "new");

            Assert.Equal(this.Root, Path.GetDirectoryName(tempFile));
            Assert.True(writeAndRecover.ReplaceDataFileWithAtomicTempFile(tempFile));
            Assert.Equal("new", File.ReadAllText(target));
            Assert.False(File.Exists(tempFile));
        }

        /// <summary>
        /// With the target missing, an alt file and one temp file, recovery promotes the temp file;
        /// with an alt file alone it restores the alt file; with two temp files it leaves every helper file.
        /// </summary>
        [Fact]
        public void WriteAndRecoverConstructorRecoversFromCrash()
        {
            string target = Path.Combine(this.Root, "data.xml");
            this.Write("Data.Alt.abcdefgh.atm", "old");
            this.Write("Data.Tmp.abcdefgh.atm", "new");

            new MetaAtomicFileOperations.MetaAtomicFileWriteAndRecover(target, "Data");

            Assert.Equal("new", File.ReadAllText(target));
            Assert.Equal(new[] { target }, Directory.GetFiles(this.Root));

            File.Delete(target);
            this.Write("Data.Alt.abcdefgh.atm", "old");

            new MetaAtomicFileOperations.MetaAtomicFileWriteAndRecover(target, "Data");

            Assert.Equal("old", File.ReadAllText(target));
            Assert.Equal(new[] { target }, Directory.GetFiles(this.Root));

            File.Delete(target);
            this.Write("Data.Alt.abcdefgh.atm", "old");
            this.Write("Data.Tmp.abcdefgh.atm", "new");
            this.Write("Data.Tmp.ijklmnop.atm", "newer");

            new MetaAtomicFileOperations.MetaAtomicFileWriteAndRecover(target, "Data");

            Assert.False(File.Exists(target));
            Assert.Equal(3, Directory.GetFiles(this.Root).Length);
        }

        /// <summary>
        /// An object saved as XML atomically loads back equal.
        /// </summary>
        [Fact]
        public void XmlConfigurationFileSavesAndLoads()
        {
            var writeAndRecover = new MetaAtomicFileOperations.MetaAtomicFileWriteAndRecover(
                Path.Combine(this.Root, "settings.xml"),
                "Settings");
            var settings = new List<string> { "first", "second" };

            Assert.True(settings.AtomicWriteToDataContractSerializedXml(writeAndRecover));

            Assert.Equal(
                settings,
                MetaXmlConfigurationFile.ConstructObjectFromDataContractSerializedXml<List<string>>(writeAndRecover));
        }
    }
}
