/*
 * String helpers that cut text at the first or last occurrence of a separator, and that capitalize
 * the first letter.
 */
using UnityEngine;

namespace GameUtils
{
    public static class StringExtensions
    {
        /// <summary>
        /// Returns the text before the first separator: "key=a=b" with "=" gives "key", or "key="
        /// when includeSeparator is true. Null or empty input, a missing separator, or a separator
        /// at the start gives empty.
        /// </summary>
        public static string FormerPart(this string str, string separator, bool includeSeparator = false)
        {
            if (string.IsNullOrEmpty(separator) || string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            var index = str.IndexOf(separator);
            if (index == 0 || index == -1)
            {
                return string.Empty;
            }
            if (includeSeparator)
            {
                index += separator.Length;
            }
            return str.Substring(0, index);
        }
        /// <summary>
        /// Returns the text after the last separator: "a/b/c" with "/" gives "c", or "/c" when
        /// includeSeparator is true. If the last separator is at the start, as in "/c", the result
        /// is empty.
        /// </summary>
        public static string LatterPart(this string str, string separator, bool includeSeparator= false)
        {
            if (string.IsNullOrEmpty(separator) || string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            var index = str.LastIndexOf(separator);
            if (index == 0 || index == -1)
            {
                return string.Empty;
            }
            if (!includeSeparator)
            {
                index += separator.Length;
            }
            return str.Substring(index, str.Length - index);
        }
        public static string FirstCharToUpper(this string input)
        {
            if (string.IsNullOrEmpty(input)) { return input ; }
            // ToUpper uses the current culture; null or empty input is returned as is.
            return input[0].ToString().ToUpper() + input.Substring(1);
        }


    }

}
