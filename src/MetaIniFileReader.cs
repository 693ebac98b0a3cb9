namespace TELRAVIK.Wia.Toolbox
{
    using System;
    using System.IO;
    using System.Text;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Perform read operations on INI file content.
    /// </summary>
    public class MetaIniFileReader
    {
        /// <summary>
        /// INI file full path.
        /// </summary>
        private readonly string iniFileFullPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="MetaIniFileReader"/> class.
        /// </summary>
        /// <param name="iniFileFullPath">INI file full path.</param>
        public MetaIniFileReader(string iniFileFullPath)
        {
            // The existence check happens once here. If the file is removed later, GetStringValue
            // returns empty strings instead of failing.
            if (!File.Exists(iniFileFullPath))
            {
                throw new ArgumentException("The file does not exist.");
            }

            this.iniFileFullPath = iniFileFullPath;
        }
        
        /// <summary>
        /// Gets the string value in the file based on the specified section and key.
        /// </summary>
        /// <param name="section">Section name.</param>
        /// <param name="key">Key name.</param>
        /// <returns>The string value in the file based on the specified section and key.</returns>
        public string GetStringValue(string section, string key)
        {
            uint returnValueStorageOrRequiredSize;
            // With doubling, the first call uses a buffer of 256 characters, then 512, 1024 and so
            // on.
            uint returnValueCapacity = 128; // Doubled before the first call.
            StringBuilder returnValue;
            
            do
            {
                // Double the buffer capacity on each attempt.
                returnValueCapacity *= 2;

                returnValue = new StringBuilder((int)returnValueCapacity);

                // A null default makes a missing key or section return an empty string.
                returnValueStorageOrRequiredSize = NativeMethods.GetPrivateProfileString(
                        section,
                        key,
                        null,
                        returnValue,
                        returnValueCapacity,
                        this.iniFileFullPath);
            }
            while (returnValueStorageOrRequiredSize >= returnValueCapacity - 2);

            return returnValue.ToString();
        }

        /// <summary>
        /// Gets the integer value in the file based on the specified section and key.
        /// </summary>
        /// <param name="section">Section name.</param>
        /// <param name="key">Key name.</param>
        /// <param name="defaultValue">Default value to return if the the action fails.</param>
        /// <returns>Integer value in the file based on the specified section and key, </returns>
        public long GetIntegerValue(string section, string key, long defaultValue)
        {
            long returnValue;

            // Missing, empty or non-numeric values, and values outside the long range, all fall
            // back to defaultValue.
            if (long.TryParse(this.GetStringValue(section, key), out returnValue))
            {
                return returnValue;
            }

            return defaultValue;
        }
        
        /// <summary>
        /// Native methods exposed by this class.
        /// </summary>
        internal static class NativeMethods
        {
            /// <summary>
            /// Kernel32 GetPrivateProfileString method.
            /// </summary>
            /// <param name="section">The section.</param>
            /// <param name="key">The key.</param>
            /// <param name="def">The default value.</param>
            /// <param name="returnValue">The return value.</param>
            /// <param name="size">The maximum size of the return value string buffer.</param>
            /// <param name="filePath">The file path.</param>
            /// <returns>
            /// The number of characters copied to the buffer, not including the terminating null character.
            /// </returns>
            [DllImport("kernel32", CharSet = CharSet.Unicode)]
            internal static extern uint GetPrivateProfileString(
                    string section,
                    string key,
                    string def,
                    StringBuilder returnValue,
                    uint size,
                    string filePath);
        }
    }
}
