/*
 * Helpers that treat null and DBNull alike, and number parsing that accepts either the current
 * culture or the invariant culture.
 */
using System;
using System.Globalization;

namespace exnLib
{
    public static class ilLIB
    {
        public static void ThrowExceptionSNH(string message)
        {
            // Throws InvalidOperationException on every call.
            throw new InvalidOperationException(message);
        }

        public static bool IsNull(object value)
        {
            return value == null || value is DBNull;
        }

        public static int o2i(object value)
        {
            // Null and DBNull give 0. Convert.ToInt32 rounds half to even, so 2.5 gives 2 and 3.5
            // gives 4, and non-numeric text throws FormatException.
            return IsNull(value) ? 0 : Convert.ToInt32(value);
        }

        public static string o2s(object value)
        {
            return IsNull(value) ? String.Empty : value.ToString();
        }

        public static Guid o2g(object value)
        {
            // Null and DBNull give Guid.Empty. Any other value is parsed from its text, so text
            // that is not a Guid throws FormatException.
            return IsNull(value) ? Guid.Empty : new Guid(value.ToString());
        }

        public static string Num2Str(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string Num2Calc(string number)
        {
            // Only the decimal separator is swapped: in a culture using ",", "1,5" becomes "1.5",
            // but group separators are left in place.
            return number.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");
        }

        public static bool IsInteger(string text)
        {
            long value;
            // Invariant culture; leading and trailing white space and a sign are allowed.
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        public static bool IsNumeric(string text)
        {
            double value = 0;
            return ToDoubleEx(text, ref value);
        }

        public static bool ToDoubleEx(string text, ref double value)
        {
            // In a culture with a "," decimal separator, "1.5" fails the first parse, because
            // Float does not allow group separators, and then succeeds invariantly as 1.5.
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        public static bool IsGroupRow(this string objType)
        {
            // Exact, case-sensitive match: only "G" counts as a group row, as used in
            // Program.Start.
            return objType == "G";
        }
    }
}
