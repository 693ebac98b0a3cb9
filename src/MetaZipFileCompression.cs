namespace TELRAVIK.Wia.Toolbox
{
    using System.IO;

    /// <summary>
    /// Uncompress a .zip file
    /// </summary>
    public static class MetaZipFileCompression
    {
        /// <summary>
        /// Uncompress an archived .zip file.
        /// </summary>
        /// <param name="file">Zip archive file to uncompress.</param>
        /// <param name="directory">Directory to extract contents of the .zip file.</param>
        /// <returns>File successfully uncompressed.</returns>
        public static bool Uncompress(string file, string directory)
        {
            using (Chilkat.Zip zip = new Chilkat.Zip())
            {
                bool outCome = false;

                zip.UnlockComponent("CHILKAT-UNLOCK-CODE-PLACEHOLDER");

                // Until the component is unlocked, nothing is opened and false is returned.
                if (zip.IsUnlocked())
                {
                    if ((file != null) && File.Exists(file))
                    {
                        if (zip.OpenZip(file))
                        {
                            // An empty archive counts as failure, not as a successful extraction
                            // of nothing.
                            if (zip.FileCount > 0)
                            {
                                outCome = zip.Extract(directory);
                            }
                        }
                    }
                }

                // Clean up next, doing this allows us to use the zip code multiple times in our functions
                zip.CloseZip();

                return outCome;
            }
        }
    }
}
