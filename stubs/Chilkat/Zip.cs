// Stand-in for the Chilkat zip component, which no package registry here serves. It holds only the
// members that MetaZipFileCompression calls. The unlock is a licence check: every code is refused and
// the component stays locked. The other members do their work with System.IO.Compression.
namespace Chilkat
{
    using System;
    using System.IO.Compression;
    using System.Linq;

    /// <summary>
    /// Zip archive reader.
    /// </summary>
    public class Zip : IDisposable
    {
        /// <summary>
        /// The open archive, or null when none is open.
        /// </summary>
        private ZipArchive archive;

        /// <summary>
        /// Gets the number of file entries in the open archive.
        /// </summary>
        public int FileCount
        {
            get { return this.archive == null ? 0 : this.archive.Entries.Count(entry => entry.Name.Length > 0); }
        }

        /// <summary>
        /// Tries to unlock the component; no code unlocks this stand-in.
        /// </summary>
        /// <param name="unlockCode">The unlock code.</param>
        /// <returns>Always <see langword="false"/>.</returns>
        public bool UnlockComponent(string unlockCode)
        {
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the component is unlocked.
        /// </summary>
        /// <returns>Always <see langword="false"/>.</returns>
        public bool IsUnlocked()
        {
            return false;
        }

        /// <summary>
        /// Opens a zip archive.
        /// </summary>
        /// <param name="zipPath">The zip archive path.</param>
        /// <returns><see langword="true"/> if the archive was opened; otherwise, <see langword="false"/>.</returns>
        public bool OpenZip(string zipPath)
        {
            this.CloseZip();

            try
            {
                this.archive = ZipFile.OpenRead(zipPath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Extracts the open archive into a directory, overwriting files that are there.
        /// </summary>
        /// <param name="dirPath">The directory to extract into.</param>
        /// <returns><see langword="true"/> if every entry was extracted; otherwise, <see langword="false"/>.</returns>
        public bool Extract(string dirPath)
        {
            try
            {
                this.archive.ExtractToDirectory(dirPath, overwriteFiles: true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Closes the open archive, if any.
        /// </summary>
        public void CloseZip()
        {
            this.archive?.Dispose();
            this.archive = null;
        }

        /// <summary>
        /// Closes the open archive, if any.
        /// </summary>
        public void Dispose()
        {
            this.CloseZip();
        }
    }
}
