namespace TELRAVIK.Wia.Toolbox
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Class to perform file operations in an atomic manner. Ensures that file operations will not result in partial
    /// file creation/writes or move operations.
    /// </summary>
    public static class MetaAtomicFileOperations
    {
        /// <summary>
        /// Types of helper files used internally during atomic file operations.
        /// </summary>
        private enum AtomicFileType
        {
            /// <summary>
            /// Alternate (.Alt.) file holding the previous target file during a replace.
            /// </summary>
            AltFile,

            /// <summary>
            /// Temp (.Tmp.) file holding newly written data.
            /// </summary>
            TempFile,
        }

        /// <summary>
        /// Constant temp file name tag.
        /// </summary>
        private const string TempFileNameTag = ".Tmp.";

        /// <summary>
        /// Constant alternate file name tag.
        /// </summary>
        private const string AltFileNameTag = ".Alt.";

        /// <summary>
        /// Constant atomic file name extension.
        /// </summary>
        private const string AtmFileNameExtension = ".atm";

        /// <summary>
        /// Constant atomic file name random string length.
        /// </summary>
        private const int AtmFileNameRandomStringLength = 8;

        /// <summary>
        /// Attempt to remove any temporary files, that are used internally during atomic file operations,
        /// for a specified unique file name prefix.
        /// </summary>
        /// <param name="directoryFullPath">Target directory full path containing the temp files.</param>
        /// <param name="uniqueFileNamePrefix">Unique file name prefix to be used for atomic file naming.</param>
        public static void CleanupAtomicTempFiles(string directoryFullPath, string uniqueFileNamePrefix)
        {
            // Delete Temp (.Tmp.) files...
            DeleteAtomicHelperFiles(directoryFullPath, AtomicFileType.TempFile, uniqueFileNamePrefix);
        }

        /// <summary>
        /// Copy the specified file to an atomic temp file.
        /// </summary>
        /// <param name="sourceFileNameFullPath">Source file to copy.</param>
        /// <param name="uniqueFileNamePrefix">
        /// Unique file name prefix used to identify a set of files.
        /// </param>
        /// <returns>File name of the new temp file.</returns>
        public static string CopyFileToAtomicTempFile(string sourceFileNameFullPath, string uniqueFileNamePrefix)
        {
            // The name is fixed before the copy, so the caller gets a name back even when the copy
            // fails and no such file exists.
            string targetFileName = GenerateNewAtomicTempFileName(uniqueFileNamePrefix);
            
            try
            {
                // The copy lands next to the source file, so a later ReplaceFileAtomic call with
                // the same directory finds it by name alone.
                File.Copy(
                    sourceFileName: sourceFileNameFullPath,
                    destFileName: Path.Combine(
                        Path.GetDirectoryName(sourceFileNameFullPath),
                        targetFileName),
                    overwrite: true);
            }
            catch
            {
                // Do nothing.
            }

            // Failures are swallowed, so callers must check that the returned file exists before
            // relying on it.
            return targetFileName;
        }

        /// <summary>
        /// Replaces the file with the specified source and target names atomically.
        /// </summary>
        /// <param name="directoryFullPath">Directory full path.</param>
        /// <param name="sourceFileName">File name of the source file.</param>
        /// <param name="targetFileName">File name of the target file.</param>
        /// <param name="uniqueFileNamePrefix">
        /// Unique file name prefix used to identify a set of files.
        /// </param>
        /// <returns><see langword="true"/> if successful; otherwise, <see langword="false"/>.</returns>
        public static bool ReplaceFileAtomic(
            string directoryFullPath,
            string sourceFileName,
            string targetFileName,
            string uniqueFileNamePrefix)
        {
            // A fresh random alt name keeps this replace from colliding with leftovers that step 2
            // could not delete.
            string altFileName = GenerateNewAtomicAltFileName(uniqueFileNamePrefix);

            try
            {
                // All three paths share one directory, so the moves below are renames within one
                // volume rather than copies.
                string altFileFullPath = Path.Combine(directoryFullPath, altFileName);
                string sourceFileFullPath = Path.Combine(directoryFullPath, sourceFileName);
                string targetFileFullPath = Path.Combine(directoryFullPath, targetFileName);

                // 1. Verify the source file exists.
                if (!File.Exists(path: sourceFileFullPath))
                {
                    // If the source file doesn't exist, we can't do anything.
                    return false;
                }

                // 2. Clean up any existing alternate file.
                DeleteAtomicHelperFiles(directoryFullPath, AtomicFileType.AltFile, uniqueFileNamePrefix);

                // 3. Starting Requirements
                // - Source file exists
                // - Target file MAY exist
                // - There should be no temp files (.Tmp.) because this function does not create nor delete them
                // - There should be no alt files (.Alt.) because they were deleted in step 2 above
                if (File.Exists(path: targetFileFullPath))
                {
                    // Move the existing target file to the alternate file, if the target file exists.
                    File.Move(sourceFileName: targetFileFullPath, destFileName: altFileFullPath);
                }

                // Rename the source file to the existing target file.
                try
                {
                    File.Move(sourceFileName: sourceFileFullPath, destFileName: targetFileFullPath);
                }
                catch when (File.Exists(path: altFileFullPath))
                {
                    // Move the previous target back from the alternate file before failing.
                    File.Move(sourceFileName: altFileFullPath, destFileName: targetFileFullPath);
                    throw;
                }

                // Delete the alternate file, if it exists. The replace has completed, so an alt file
                // that cannot be deleted is left for a later replace or recovery to delete.
                DeleteAtomicHelperFiles(directoryFullPath, AtomicFileType.AltFile, uniqueFileNamePrefix);

                return true;
            }
            catch
            {
                // If we fail for any reason, just return false.
                return false;
            }
        }

        /// <summary>
        /// Generates a new atomic temp file name for a unique prefix, e.g. "Drive1.Tmp.abc12345.atm".
        /// </summary>
        /// <param name="uniqueFileNamePrefix">Unique file name prefix.</param>
        /// <returns>A new atomic temp file name for a unique prefix.</returns>
        private static string GenerateNewAtomicTempFileName(string uniqueFileNamePrefix)
        {
            return uniqueFileNamePrefix + TempFileNameTag + GenerateAtomicFileNameRandomString() + AtmFileNameExtension;
        }

        /// <summary>
        /// Attempt to recover if a crash occurs during ReplaceFileAtomic.
        /// </summary>
        /// <param name="targetFileFullPath">Target file full path.</param>
        /// <param name="uniqueFileNamePrefix">Unique file name prefix used to identify a set of files.</param>
        private static void RecoverFromCrashOnReplaceFileAtomic(string targetFileFullPath, string uniqueFileNamePrefix)
        {
            // Recovery covers the crash window between moving the target to the alt file and
            // moving the source into place. In that window only the alt and temp files hold the
            // data.
            try
            {
                // Helper files are searched only in the target's own directory, the same place
                // ReplaceFileAtomic creates them.
                string directoryFullPath = Path.GetDirectoryName(targetFileFullPath);

                // Does the target file exist?
                if (!File.Exists(targetFileFullPath))
                {
                    // Is there an alt file (presumed it exists)?
                    IEnumerable<string> atomicAltFiles = EnumerateAtomicFilesFullPath(
                        directoryFullPath,
                        AtomicFileType.AltFile,
                        uniqueFileNamePrefix);

                    // Are there any temp files?
                    IEnumerable<string> atomicTempFiles = EnumerateAtomicFilesFullPath(
                        directoryFullPath,
                        AtomicFileType.TempFile,
                        uniqueFileNamePrefix);

                    // We can't proceed if we have more than one temp file.
                    if (atomicTempFiles.Count() > 1)
                    {
                        // With several temp files there is no way to tell which one was being
                        // committed, so recovery stops and leaves every helper file in place.
                        return;
                    }

                    // Is the target file missing, and do we have a single temp file?
                    bool altFilesExist = atomicAltFiles.Count() != 0;
                    // The temp file is promoted only when an alt file also exists. That pairing
                    // shows a replace was under way and not just an abandoned write.
                    bool singleTempFileExists = atomicTempFiles.Count() == 1;
                    // Example: target missing, one Drive1.Alt.*.atm and one Drive1.Tmp.*.atm
                    // present. The temp file becomes the target and both helpers are then deleted.
                    if (altFilesExist && singleTempFileExists)
                    {
                        // Perform remaining operation to complete file replace.
                        File.Move(atomicTempFiles.First(), targetFileFullPath);
                    }
                    else if (altFilesExist)
                    {
                        // No temp file: the replace stopped before the source reached the target, so
                        // restore the previous target from the alt file.
                        File.Move(atomicAltFiles.First(), targetFileFullPath);
                    }
                }

                // Cleanup Alt (.Alt.) files...
                DeleteAtomicHelperFiles(directoryFullPath, AtomicFileType.AltFile, uniqueFileNamePrefix);

                // Cleanup Temp (.Tmp.) files...
                DeleteAtomicHelperFiles(directoryFullPath, AtomicFileType.TempFile, uniqueFileNamePrefix);
            }
            catch
            {
                // If anything fails, do nothing.
            }
        }

        /// <summary>
        /// Generates a new atomic alt file name for a unique prefix, e.g. "Drive1.Alt.abc12345.atm".
        /// </summary>
        /// <param name="uniqueFileNamePrefix">Unique file name prefix.</param>
        /// <returns>A new atomic alt file name for a unique prefix.</returns>
        private static string GenerateNewAtomicAltFileName(string uniqueFileNamePrefix)
        {
            return uniqueFileNamePrefix + AltFileNameTag + GenerateAtomicFileNameRandomString() + AtmFileNameExtension;
        }

        /// <summary>
        /// Generates part of an atomic file name for uniqueness.
        /// </summary>
        /// <returns>Part of an atomic file name for uniqueness.</returns>
        private static string GenerateAtomicFileNameRandomString()
        {
            // Generate a random file name.
            var atomicFileNameRandomString = Path.GetRandomFileName();

            // Truncate to desired length.
            if (atomicFileNameRandomString.Length > AtmFileNameRandomStringLength)
            {
                // GetRandomFileName returns an 8.3 form such as "abcdefgh.ijk". Keeping 8
                // characters drops the dot and extension, which the '?' search pattern relies on.
                atomicFileNameRandomString = atomicFileNameRandomString.Remove(AtmFileNameRandomStringLength);
            }

            return atomicFileNameRandomString;
        }

        /// <summary>
        /// Gets the atomic file type tag.
        /// </summary>
        /// <param name="atomicFileType">Atomic file type enumeration.</param>
        /// <returns>Atomic file type tag.</returns>
        private static string GetAtomicFileTypeTag(AtomicFileType atomicFileType)
        {
            // An enum value outside the two cases yields an empty tag, and the search pattern then
            // matches no helper files.
            string atomicFileTypeTag = string.Empty;

            switch (atomicFileType)
            {
                case AtomicFileType.AltFile:
                    atomicFileTypeTag = AltFileNameTag;
                    break;

                case AtomicFileType.TempFile:
                    atomicFileTypeTag = TempFileNameTag;
                    break;
            }

            return atomicFileTypeTag;
        }

        /// <summary>
        /// Enumerates the files that match the specified file type and prefix.
        /// </summary>
        /// <param name="directoryFullPath">Directory full path.</param>
        /// <param name="atomicFileType">The atomic file type.</param>
        /// <param name="uniqueFileNamePrefix">
        /// Unique file name prefix used to identify a set of files.
        /// </param>
        /// <returns>Files matching the specified file type and prefix.</returns>
        private static IEnumerable<string> EnumerateAtomicFilesFullPath(
            string directoryFullPath,
            AtomicFileType atomicFileType,
            string uniqueFileNamePrefix)
        {
            try
            {
                string fileTypeTag = GetAtomicFileTypeTag(atomicFileType);
                // Example: prefix "Drive1" with TempFile gives "Drive1.Tmp.????????.atm". This
                // matches only names built by the generators above.
                string searchPattern =
                    uniqueFileNamePrefix + fileTypeTag.PadRight(fileTypeTag.Length + AtmFileNameRandomStringLength, '?') +
                    AtmFileNameExtension;

                // Enumeration is lazy, so directory errors can surface while iterating rather than
                // here, and the catch below does not cover them.
                return Directory.EnumerateFiles(directoryFullPath, searchPattern);
            }
            catch
            {
                // An unreadable directory is treated as having no helper files.
                return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Deletes the atomic helper files.
        /// </summary>
        /// <param name="directoryFullPath">Directory full path.</param>
        /// <param name="uniqueFileNamePrefix">
        /// Unique file name prefix used to identify a set of files.
        /// </param>
        /// <param name="atomicFileType">Atomic file type to be deleted.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "We don't care if we partially deleted files...")]
        private static void DeleteAtomicHelperFiles(
            string directoryFullPath,
            AtomicFileType atomicFileType,
            string uniqueFileNamePrefix)
        {
            try
            {
                IEnumerable<string> atomicFiles =
                    EnumerateAtomicFilesFullPath(directoryFullPath, atomicFileType, uniqueFileNamePrefix);

                // Delete failures end the loop early, so some files may remain. Callers tolerate
                // partial cleanup.
                foreach (var atomicFile in atomicFiles)
                {
                    File.Delete(atomicFile);
                }
            }
            catch
            {
                // If anything fails, do nothing.
            }
        }

        /// <summary>
        /// Server individual file durable replacement with write and recover capability for a target data file name.
        /// </summary>
        public class MetaAtomicFileWriteAndRecover
        {
            /// <summary>
            /// Target data file directory full path.
            /// </summary>
            private readonly string targetDataFileDirectoryFullPath;

            /// <summary>
            /// Target data file full path.
            /// </summary>
            private readonly string targetDataFileFullPath;

            /// <summary>
            /// Target data file name derived from the target data file full path.
            /// </summary>
            private readonly string targetDataFileName;

            /// <summary>
            /// Unique file name prefix used to identify a set of files.
            /// </summary>
            private readonly string uniqueFileNamePrefix;

            /// <summary>
            /// Initializes a new instance of the
            /// <see cref="MetaAtomicFileWriteAndRecover" /> class.
            /// </summary>
            /// <param name="targetDataFileFullPath">Target data file full path.</param>
            /// <param name="uniqueFileNamePrefix">
            /// Unique file name prefix used to identify a set of files.
            /// </param>
            public MetaAtomicFileWriteAndRecover(string targetDataFileFullPath, string uniqueFileNamePrefix)
            {
                this.uniqueFileNamePrefix = uniqueFileNamePrefix;
                this.targetDataFileFullPath = targetDataFileFullPath;
                this.targetDataFileDirectoryFullPath = Path.GetDirectoryName(targetDataFileFullPath);
                this.targetDataFileName = Path.GetFileName(targetDataFileFullPath);

                // Recovery runs in the constructor, so a crash left by a previous run is settled
                // before any read or write through this instance.
                RecoverFromCrashOnReplaceFileAtomic(targetDataFileFullPath, uniqueFileNamePrefix);
            }

            /// <summary>
            /// Gets the target data file full path.
            /// </summary>
            public string TargetDataFileFullPath
            {
                get { return this.targetDataFileFullPath; }
            }

            /// <summary>
            /// Generates a new and unique temp file name for writing data to be synchronized.
            /// </summary>
            /// <returns>A new and unique temp file name for writing data to be synchronized.</returns>
            public string GenerateTempFileNameFullPathForWritingData()
            {
                // The temp file sits in the target's directory so that the final replace is a
                // same-directory rename.
                return Path.Combine(
                    this.targetDataFileDirectoryFullPath,
                    GenerateNewAtomicTempFileName(this.uniqueFileNamePrefix));
            }

            /// <summary>
            /// Replaces the target data file atomically with the specified atomic temp file name.
            /// </summary>
            /// <param name="atomicTempFileNameFullPath">
            /// Atomic temp file name full path used to write the target data file.
            /// </param>
            /// <returns><see langword="true"/> if successful; otherwise, <see langword="false"/>.</returns>
            public bool ReplaceDataFileWithAtomicTempFile(string atomicTempFileNameFullPath)
            {
                // Only the file name of the temp path is used, so the temp file must already be in
                // the target's directory.
                return ReplaceFileAtomic(
                    directoryFullPath: this.targetDataFileDirectoryFullPath,
                    sourceFileName: Path.GetFileName(atomicTempFileNameFullPath),
                    targetFileName: this.targetDataFileName,
                    uniqueFileNamePrefix: this.uniqueFileNamePrefix);
            }
        }
    }
}
