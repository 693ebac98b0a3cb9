namespace TELRAVIK.Wia.Toolbox
{
    using System;
    using System.Collections.Generic;    
    using System.Text;

    /// <summary>
    /// Class containing util methods related to <see cref="String"/>s.
    /// </summary>
    public static class MetaStringUtils
    {
        /// <summary>
        /// Converts anything to a String
        /// </summary>
        /// <typeparam name="T">A wildcard type.</typeparam>
        /// <param name="toConvert">An generic object.</param>
        /// <returns>A string of that object.</returns>
        public delegate string ConvertToString<T>(T toConvert);

        #region Convert List to String methods

        /// <summary>
        /// Converts the list of tokens (typically strings) to a delimited string.
        /// </summary>
        /// <typeparam name="T">A wildcard type.</typeparam>
        /// <param name="tokens">The list of tokens.</param>
        /// <param name="delimiter">The token delimiter.</param>
        /// <returns>The concatenated string.</returns>
        public static string ToString<T>(this IEnumerable<T> tokens, string delimiter)
        {
            return ListToString(tokens, delimiter);
        }

        /// <summary>
        /// Converts the list of tokens (typically strings) to a delimited string.
        /// </summary>
        /// <typeparam name="T">A wildcard type.</typeparam>
        /// <param name="tokens">The list of tokens.</param>
        /// <param name="delimiter">The token delimiter.</param>
        /// <param name="convertingFunction">A function or method that converts tokens to strings.</param>
        /// <returns>The concatenated string.</returns>
        public static string ToString<T>(this IEnumerable<T> tokens, string delimiter, ConvertToString<T> convertingFunction)
        {
            return ListToString(tokens, delimiter, convertingFunction);
        }
        
        /// <summary>
        /// Converts the list of tokens (typically strings) to a delimited string.
        /// </summary>
        /// <typeparam name="T">A wildcard type.</typeparam>
        /// <param name="tokens">The list of tokens.</param>
        /// <param name="delimiter">The token delimiter.</param>
        /// <returns>The concatenated string.</returns>
        public static string ListToString<T>(IEnumerable<T> tokens, string delimiter)
        {
            // A null token makes ToString throw a NullReferenceException.
            return ListToString(tokens, delimiter, (token) => token.ToString());
        }

        /// <summary>
        /// Converts the list of tokens (typically strings) to a delimited string.
        /// </summary>
        /// <typeparam name="T">A wildcard type.</typeparam>
        /// <param name="tokens">The list of tokens.</param>
        /// <param name="delimiter">The token delimiter.</param>
        /// <param name="convertingFunction">A function or method that converts tokens to strings.</param>
        /// <returns>The concatenated string.</returns>
        public static string ListToString<T>(IEnumerable<T> tokens, string delimiter, ConvertToString<T> convertingFunction)
        {
            StringBuilder result = new StringBuilder();
            bool isFirstToken = true;
            foreach (T token in tokens)
            {
                // The separator goes between every two tokens, whatever they convert to: ["", "a"]
                // with "," gives ",a".
                if (!isFirstToken)
                {
                    result.Append(delimiter);
                }

                isFirstToken = false;

                result.Append(convertingFunction(token));
            }

            return result.ToString();
        }
        #endregion
    }
}
