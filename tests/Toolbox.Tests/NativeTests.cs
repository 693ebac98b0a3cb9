namespace TELRAVIK.Wia.Toolbox.Tests
{
    using System;
    using System.IO;
    using Xunit;

    /// <summary>
    /// Tests of the calls into native code: the library's own MetaToolbox and the kernel32 stand-in.
    /// </summary>
    public class NativeTests : TempFolder
    {
        /// <summary>
        /// A tree is copied whole, and each file is logged.
        /// </summary>
        [Fact]
        public void CopyDistributionVolumeCopiesTree()
        {
            this.Write(Path.Combine("source", "a.txt"), "a");
            this.Write(Path.Combine("source", "sub", "b.txt"), "b");
            string target = Path.Combine(this.Root, "target");
            string log = Path.Combine(this.Root, "copy.log");

            Assert.Equal(0, MetaToolboxUnmanaged.CopyDistributionVolume(Path.Combine(this.Root, "source"), target, log));

            Assert.Equal("a", File.ReadAllText(Path.Combine(target, "a.txt")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
            Assert.Equal(2, File.ReadAllLines(log).Length);
        }

        /// <summary>
        /// A missing source root gives a non-zero status.
        /// </summary>
        [Fact]
        public void CopyDistributionVolumeFailsForMissingSource()
        {
            Assert.NotEqual(
                0,
                MetaToolboxUnmanaged.CopyDistributionVolume(
                    Path.Combine(this.Root, "missing"),
                    Path.Combine(this.Root, "target"),
                    Path.Combine(this.Root, "copy.log")));
        }

        /// <summary>
        /// AutoPlay is suppressed, unsuppressed and released; without a message window the calls fail.
        /// </summary>
        [Fact]
        public void AutoPlayIsSuppressedAndReleased()
        {
            Assert.True(MetaToolboxUnmanaged.SuppressAutoPlay());
            Assert.True(MetaToolboxUnmanaged.UnsuppressAutoPlay());
            Assert.True(MetaToolboxUnmanaged.ReleaseAutoPlay());
            Assert.False(MetaToolboxUnmanaged.ReleaseAutoPlay());
            Assert.False(MetaToolboxUnmanaged.UnsuppressAutoPlay());
        }

        /// <summary>
        /// INI values are read by section and key, as strings and integers, long ones whole.
        /// </summary>
        [Fact]
        public void IniFileReaderReadsValues()
        {
            string longValue = new string('v', 600);
            var reader = new MetaIniFileReader(this.Write(
                "a.ini",
                "[General]\nName = Toolbox\nCount=42\n\n[Other]\ncount = 7\nText=abc\nLong=" + longValue + "\n"));

            Assert.Equal("Toolbox", reader.GetStringValue("general", "NAME"));
            Assert.Equal(42, reader.GetIntegerValue("General", "Count", -1));
            Assert.Equal(7, reader.GetIntegerValue("Other", "Count", -1));
            Assert.Equal(longValue, reader.GetStringValue("Other", "Long"));
        }

        /// <summary>
        /// A missing key or a non-numeric value gives an empty string or the default, and a missing file throws.
        /// </summary>
        [Fact]
        public void IniFileReaderFallsBack()
        {
            var reader = new MetaIniFileReader(this.Write("a.ini", "[General]\nText=abc\n"));

            Assert.Equal(string.Empty, reader.GetStringValue("General", "Missing"));
            Assert.Equal(-1, reader.GetIntegerValue("General", "Missing", -1));
            Assert.Equal(-1, reader.GetIntegerValue("General", "Text", -1));
            Assert.Throws<ArgumentException>(() => new MetaIniFileReader(Path.Combine(this.Root, "missing.ini")));
        }
    }
}
