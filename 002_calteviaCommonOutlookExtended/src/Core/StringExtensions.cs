/*
 * Lets a format string be filled in by calling String.Format on itself.
 */
using System;

namespace caltevia.Common.Core
{
    public static class StringExtensions
    {
        public static string FormatWith(this string format, params object[] args)
        {
            return String.Format(format, args);
        }
    }
}
