/*
 * String helpers for a null-or-empty test, a conversion that gives the target type's default on
 * null input or on any conversion failure, and a routine that cuts or right-pads a string to an
 * exact length.
 */
using System;

namespace Sparrow.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string source)
        {
            if (source == null)
            {
                return true;
            }

            return source.Length == 0;
        }

        public static T As<T>(this string source)
        {
            if (source == null)
            {
                return default(T);
            }

            try
            {
                return (T)Convert.ChangeType(source, typeof(T));
            }
            catch
            {
                // Any exception from ChangeType lands here, so "abc".As<int>() returns 0, the same
                // as "0".As<int>().
                return default(T);
            }
        }

        public static string Fix(this string source, int length, char separator = '0')
        {
            // A null source throws here because Length is read first.
            var sourceLength = source.Length;
            if (sourceLength > length)
            {
                return source.Substring(0, length);
            }
            else if (sourceLength == length)
            {
                return source;
            }
            else
            {
                // Example: "12".Fix(4) gives "1200", and "12".Fix(4, ' ') gives "12  ".
                return source.PadRight(length, separator);
            }
        }
    }
}
