namespace TELRAVIK.Wia.Toolbox
{
    using System;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// Common .Net helper utility methods.
    /// </summary>
    public static class MetaToolbox
    {
        /// <summary>
        /// Object used to lock the CreateUniqueDirectory function.
        /// </summary>
        private static object lockObjectForCreateUniqueDirectoryFunction = new object();

        /// <summary>
        /// The maximum path length.
        /// </summary>
        public const int MaxPath = 256;

        /// <summary>
        /// Recursive Directory.Delete() option result status.
        /// </summary>
        public enum SafeDirectoryDeleteRecursiveResult
        {
            /// <summary>
            /// The key file delete failed.
            /// </summary>
            KeyFileDeleteFailed = -2,

            /// <summary>
            /// The non key file or folder delete failed.
            /// </summary>
            NonKeyFileOrFolderDeleteFailed = -1,

            /// <summary>
            /// The operation succeeded.
            /// </summary>
            Success = 0
        }

        /// <summary>
        /// Checks for and appends the directory separator character (i.e. '\') when not already present at the end of a directory string.
        /// </summary>
        /// <param name="dir">The directory.</param>
        /// <returns>The directory with a [possibly] appended directory separator character.</returns>
        public static string AppendDirectorySeparatorCharIfNotPresent(string dir)
        {
            // Null, empty or whitespace input is returned unchanged, never turned into a bare
            // separator.
            return (string.IsNullOrWhiteSpace(dir) || dir.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase)) ? dir : dir + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Creates a unique directory.
        /// </summary>
        /// <param name="rootDirectory">The root directory for the unique directory.</param>
        /// <returns>The unique directory.</returns>
        public static string CreateUniqueDirectory(string rootDirectory)
        {
            string uniqueDirectory = string.Empty;

            try
            {
                // Normalizes the root to exactly one trailing separator. A null root throws here
                // and is rethrown as ArgumentException.
                rootDirectory = rootDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

                // The lock only prevents races between threads of this process. Another process
                // could still create the same name between the check and the create.
                lock (lockObjectForCreateUniqueDirectoryFunction)
                {
                    do
                    {
                        // GetRandomFileName yields an 8.3-style name, such as "abcdefgh.ijk", used
                        // here as the folder name.
                        uniqueDirectory = Path.Combine(rootDirectory, Path.GetRandomFileName());
                    }
                    while (Directory.Exists(uniqueDirectory));

                    Directory.CreateDirectory(uniqueDirectory);
                }
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Error creating unique directory:" + uniqueDirectory, ex);
            }

            return uniqueDirectory;
        }

        /// <summary>
        /// Deletes the specified file; abiding by any attributes the file had.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <exception cref="System.UnauthorizedAccessException">File deletion failure.</exception>
        public static void DeleteFile(string fileName)
        {
            // Setting Normal clears ReadOnly and other attributes so that Delete does not fail
            // with access denied.
            FileInfo fi = new FileInfo(fileName) { Attributes = FileAttributes.Normal };
            fi.Delete();
        }

        /// <summary>
        /// Directory deletion recursively.
        /// </summary>
        /// <param name="parentDirectoryFullPath">The parent directory full path.</param>
        /// <returns>A value indicating whether the directory recursive delete succeeded.</returns>
        public static bool DirectoryDeleteRecursive(string parentDirectoryFullPath)
        {
            bool deleteSucceeded = true;

            try
            {
                // Delete file...
                foreach (string fileName in Directory.GetFiles(parentDirectoryFullPath))
                {
                    DeleteFile(fileName);
                }

                // Recurse/repeat through directories...
                foreach (string directoryName in Directory.GetDirectories(parentDirectoryFullPath))
                {
                    // A failing subdirectory is not reported directly, but its leftover contents
                    // make the Directory.Delete of this parent fail and return false.
                    DirectoryDeleteRecursive(directoryName);
                }

                // Directory.Delete without recursion succeeds only once the files and subfolders
                // above have all been removed.
                Directory.Delete(parentDirectoryFullPath);
            }
            catch
            {
                deleteSucceeded = false;
            }

            return deleteSucceeded;
        }

        /// <summary>
        /// Determines whether [is file name valid] [the specified file name].
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns>A value indicating whether the file name is valid.</returns>
        public static bool IsFileNameValid(string fileName)
        {
            // MaxPath is 256 and is checked against the name alone, not a full path.
            return !string.IsNullOrWhiteSpace(fileName) &&
                fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 &&
                fileName.Length <= MaxPath;
        }

        /// <summary>
        /// Opens the directory with the specified file selected using windows explorer.
        /// </summary>
        /// <param name="dirAndFileName">
        /// The directory and file name to open and select containing the directory containing the file.
        /// </param>
        public static void OpenExplorerWindowWithSelection(string dirAndFileName)
        {
            try
            {
                // The path is wrapped in quotes so that spaces in it survive the /select argument.
                Process.Start("explorer.exe", "/select,\"" + dirAndFileName + "\"");
            }
            catch
            {
                // Do nothing.
            }
        }

        /// <summary>
        /// Removes the trailing directory separator character (i.e. '\') when present at the end of a directory string.
        /// </summary>
        /// <param name="dir">The directory.</param>
        /// <returns>The directory with a [possibly] removed directory separator character.</returns>
        public static string RemoveTrailingDirectorySeparatorCharIfPresent(string dir)
        {
            return string.IsNullOrWhiteSpace(dir) ? dir : dir.TrimEnd(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Safes the directory delete.
        /// </summary>
        /// <param name="parentDirectoryFullPath">The parent directory full path.</param>
        /// <param name="firstFileToDeleteFullName">The first file to delete full name.</param>
        /// <returns>The safe directory delete result.</returns>
        public static SafeDirectoryDeleteRecursiveResult SafeDirectoryDeleteRecursive(string parentDirectoryFullPath, string firstFileToDeleteFullName)
        {
            try
            {
                // The key file is deleted first, so if it is locked or access is denied, nothing
                // else in the folder is touched.
                DeleteFile(firstFileToDeleteFullName);
            }
            catch
            {
                // It's very important to catch and return any errors from the File.Delete() function, which
                // handles file Access denied and other Windows file system access errors.
                return SafeDirectoryDeleteRecursiveResult.KeyFileDeleteFailed;
            }

            // Once the key file is gone, a later failure leaves a partly deleted folder, reported
            // as NonKeyFileOrFolderDeleteFailed.
            return DirectoryDeleteRecursive(parentDirectoryFullPath) == false
                ? SafeDirectoryDeleteRecursiveResult.NonKeyFileOrFolderDeleteFailed
                : SafeDirectoryDeleteRecursiveResult.Success;
        }
    }
}
