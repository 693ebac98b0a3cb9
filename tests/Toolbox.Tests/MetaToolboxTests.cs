/*
 * Exercises MetaToolbox's path, directory, deletion, file-name and Explorer helpers, each test
 * working inside the fresh folder that TempFolder creates under the temp path and deletes
 * afterwards. The tests share no files. The Explorer test also changes the process environment: it
 * puts the stubs folder at the front of PATH and sets EXPLORER_LOG, and these changes stay in
 * place for later tests in the same process.
 */
namespace TELRAVIK.Wia.Toolbox.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Xunit;

    /// <summary>
    /// Tests of the directory and file helpers.
    /// </summary>
    public class MetaToolboxTests : TempFolder
    {
        /// <summary>
        /// A trailing separator is added once and removed.
        /// </summary>
        [Fact]
        public void TrailingDirectorySeparatorIsAddedAndRemoved()
        {
            string dir = Path.Combine("a", "b");
            string withSeparator = dir + Path.DirectorySeparatorChar;

            Assert.Equal(withSeparator, MetaToolbox.AppendDirectorySeparatorCharIfNotPresent(dir));
            Assert.Equal(withSeparator, MetaToolbox.AppendDirectorySeparatorCharIfNotPresent(withSeparator));
            Assert.Equal(dir, MetaToolbox.RemoveTrailingDirectorySeparatorCharIfPresent(withSeparator));
            // A blank string comes back unchanged, with no separator added.
            Assert.Equal(" ", MetaToolbox.AppendDirectorySeparatorCharIfNotPresent(" "));
        }

        /// <summary>
        /// Each call creates a new directory under the root.
        /// </summary>
        [Fact]
        public void CreateUniqueDirectoryCreatesNewDirectories()
        {
            string first = MetaToolbox.CreateUniqueDirectory(this.Root);
            // The root is given here with a trailing separator, so both path forms are checked to
            // create a directory under the same root.
            string second = MetaToolbox.CreateUniqueDirectory(this.Root + Path.DirectorySeparatorChar);

            Assert.NotEqual(first, second);
            // Sorting both sides compares them without relying on the order GetDirectories
            // returns, and the equality shows no other directory was created.
            Assert.Equal(new[] { first, second }.OrderBy(d => d), Directory.GetDirectories(this.Root).OrderBy(d => d));
        }

        /// <summary>
        /// Files, read-only ones too, and folder trees are deleted, the key file first.
        /// </summary>
        [Fact]
        public void DeleteFilesAndFolderTrees()
        {
            string readOnlyFile = this.Write("readonly.txt", "x");
            // Marking the file read-only means the next assertion shows DeleteFile removes such
            // files as well.
            File.SetAttributes(readOnlyFile, FileAttributes.ReadOnly);
            MetaToolbox.DeleteFile(readOnlyFile);
            Assert.False(File.Exists(readOnlyFile));

            string tree = Path.Combine(this.Root, "tree");
            // The read-only file sits two levels below the tree, so one call covers both recursion
            // and read-only removal.
            File.SetAttributes(this.Write(Path.Combine("tree", "sub", "b.txt"), "b"), FileAttributes.ReadOnly);
            Assert.True(MetaToolbox.DirectoryDeleteRecursive(tree));
            Assert.False(Directory.Exists(tree));
            // Deleting a tree that no longer exists returns false.
            Assert.False(MetaToolbox.DirectoryDeleteRecursive(tree));

            string key = this.Write(Path.Combine("volume", "key.txt"), "key");
            this.Write(Path.Combine("volume", "sub", "c.txt"), "c");
            // The folder holds key.txt and a subfolder, and Success is expected together with the
            // whole folder gone.
            Assert.Equal(
                MetaToolbox.SafeDirectoryDeleteRecursiveResult.Success,
                MetaToolbox.SafeDirectoryDeleteRecursive(Path.GetDirectoryName(key), key));
            Assert.False(Directory.Exists(Path.GetDirectoryName(key)));
        }

        /// <summary>
        /// When the key file can't be deleted, nothing else is.
        /// </summary>
        [Fact]
        public void SafeDirectoryDeleteRecursiveStopsWhenKeyFileDeleteFails()
        {
            string other = this.Write(Path.Combine("volume", "other.txt"), "x");

            // The key file does not exist, so deleting it fails and the call must return before it
            // removes other.txt.
            Assert.Equal(
                MetaToolbox.SafeDirectoryDeleteRecursiveResult.KeyFileDeleteFailed,
                MetaToolbox.SafeDirectoryDeleteRecursive(Path.GetDirectoryName(other), Path.Combine(this.Root, "volume", "missing.txt")));
            Assert.True(File.Exists(other));
        }

        /// <summary>
        /// A file name is valid when it is not blank, has no invalid character and is not too long.
        /// </summary>
        [Fact]
        public void IsFileNameValidChecksNames()
        {
            Assert.True(MetaToolbox.IsFileNameValid("report 1.txt"));
            Assert.False(MetaToolbox.IsFileNameValid(" "));
            Assert.False(MetaToolbox.IsFileNameValid("a" + Path.GetInvalidFileNameChars()[0] + "b"));
            // MaxPath + 1 characters is one past the allowed length.
            Assert.False(MetaToolbox.IsFileNameValid(new string('a', MetaToolbox.MaxPath + 1)));
        }

        /// <summary>
        /// Explorer, here its stand-in found through PATH, is started with the path selected.
        /// </summary>
        [Fact]
        public void OpenExplorerWindowWithSelectionStartsExplorer()
        {
            string stubs = AppContext.BaseDirectory;
            // Walks up from the test binary's folder until it reaches a folder that holds
            // stubs/explorer.exe.
            while (!File.Exists(Path.Combine(stubs, "stubs", "explorer.exe")))
            {
                stubs = Path.GetDirectoryName(stubs);
            }

            string log = Path.Combine(this.Root, "explorer.log");
            string selected = Path.Combine(this.Root, "my file.txt");
            // Putting the stubs folder first in PATH means a search through PATH finds the stub
            // explorer.exe before any other.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(stubs, "stubs") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            // The started process inherits this environment variable, which carries the path of
            // the log file that the assertions below read.
            Environment.SetEnvironmentVariable("EXPLORER_LOG", log);

            MetaToolbox.OpenExplorerWindowWithSelection(selected);

            var stopwatch = Stopwatch.StartNew();
            // Explorer is started without waiting for it. This loop polls every 50 ms, for at most
            // 10 seconds, until the log exists and ends with a newline, which shows that a whole
            // line was written.
            while (!(File.Exists(log) && File.ReadAllText(log).EndsWith("\n")) && stopwatch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(50);
            }

            // Exactly one argument is expected: "/select," followed by the path, which stays a
            // single argument even though it contains a space.
            Assert.Equal(new[] { "/select," + selected }, File.ReadAllLines(log));
        }
    }
}
