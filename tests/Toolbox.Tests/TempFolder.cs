namespace TELRAVIK.Wia.Toolbox.Tests
{
    using System;
    using System.IO;

    /// <summary>
    /// Base of the tests that work on files: a fresh folder under the temp path, deleted afterwards.
    /// </summary>
    public abstract class TempFolder : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TempFolder"/> class.
        /// </summary>
        protected TempFolder()
        {
            this.Root = MetaToolbox.CreateUniqueDirectory(Path.GetTempPath());
        }

        /// <summary>
        /// Gets the folder's full path.
        /// </summary>
        protected string Root { get; }

        /// <summary>
        /// Deletes the folder.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(this.Root, recursive: true);
        }

        /// <summary>
        /// Writes a file under the folder, creating its folders.
        /// </summary>
        /// <param name="relativePath">Path below the folder.</param>
        /// <param name="contents">File contents.</param>
        /// <returns>The file's full path.</returns>
        protected string Write(string relativePath, string contents)
        {
            string fullPath = Path.Combine(this.Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            File.WriteAllText(fullPath, contents);
            return fullPath;
        }
    }
}
