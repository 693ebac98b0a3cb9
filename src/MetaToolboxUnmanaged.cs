namespace TELRAVIK.Wia.Toolbox
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// .Net methods that call unmanaged toolbox methods
    /// </summary>
    public static class MetaToolboxUnmanaged
    {
        /// <summary>
        /// Resolved at run time by the loader, so the native DLL must be deployable beside the
        /// assembly or on the search path.
        /// </summary>
        private const string DllName = "MetaToolbox.dll";

        /// <summary>
        /// Copies the distribution volume.
        /// </summary>
        /// <param name="sourceDistRootFullPath">The source distribution root full path.</param>
        /// <param name="targetDistRootFullPath">The target distribution root full path.</param>
        /// <param name="logFileFullPath">The log file full path.</param>
        /// <returns>The copy operation return status.</returns>
        public static int CopyDistributionVolume(
                string sourceDistRootFullPath,
                string targetDistRootFullPath,
                string logFileFullPath)
        {
            // The integer status comes straight from the native code. This wrapper neither
            // interprets it nor checks it.
            return NativeMethods.CopyDistributionVolume(sourceDistRootFullPath, targetDistRootFullPath, logFileFullPath);
        }

        /// <summary>
        /// Sets the flag to suppress the AutoPlay dialog for new or already attached removable media.
        /// </summary>
        /// <returns>A value indicating whether the suppressing was successful.</returns>
        public static bool SuppressAutoPlay()
        {
            // The bool is marshalled as a single byte, U1, to match a native one-byte bool rather
            // than the 4-byte Win32 BOOL.
            return NativeMethods.SuppressAutoPlay();
        }

        /// <summary>
        /// Sets the flag to unsuppress the AutoPlay dialog for new or already attached removable media.
        /// </summary>
        /// <returns>A value indicating whether the suppressing was successful.</returns>
        public static bool UnsuppressAutoPlay()
        {
            // Returns the native result as is. It reports whether unsuppressing succeeded.
            return NativeMethods.UnsuppressAutoPlay();
        }

        /// <summary>
        /// Release the AutoPlay message window.
        /// </summary>
        /// <returns>A value indicating whether the release succeeded.</returns>
        public static bool ReleaseAutoPlay()
        {
            // Returns the native result as is. It reports whether releasing the AutoPlay message
            // window succeeded.
            return NativeMethods.ReleaseAutoPlay();
        }

        /// <summary>
        /// Unmanaged platform invocation methods.
        /// </summary>
        internal static class NativeMethods
        {
            /// <summary>
            /// Copies the distribution volume.
            /// </summary>
            /// <param name="sourceDistRoot">The source distribution root.</param>
            /// <param name="targetDistRoot">The target distribution root.</param>
            /// <param name="logFilePath">The log file path.</param>
            /// <returns>The copy operation return status.</returns>
            [DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            internal static extern int CopyDistributionVolume(string sourceDistRoot, string targetDistRoot, string logFilePath);

            /// <summary>
            /// Sets the flag to suppress the AutoPlay dialog for new or already attached removable media.
            /// </summary>
            /// <returns>A value indicating whether the suppressing was successful.</returns>
            [DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            internal static extern bool SuppressAutoPlay();

            /// <summary>
            /// Sets the flag to unsuppress the AutoPlay dialog for new or already attached removable media.
            /// </summary>
            /// <returns>A value indicating whether the suppressing was successful.</returns>
            [DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            internal static extern bool UnsuppressAutoPlay();

            /// <summary>
            /// Release the AutoPlay message window.
            /// </summary>
            /// <returns>A value indicating whether the release succeeded.</returns>
            [DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            internal static extern bool ReleaseAutoPlay();
        }
    }
}
