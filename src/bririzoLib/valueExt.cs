/*
 * Numeric checks for loosely typed values.
 */
using System;
using System.Globalization;
using exnLib;

namespace bririzoLib
{
    public static class valueExt
    {
        public static bool IsNumber(this object value)
        {
            // A null value gives TypeCode.Empty, and Char and Boolean fall outside the SByte to
            // Decimal range, so all three are false.
            TypeCode typeCode = Convert.GetTypeCode(value);
            double d;
            return (typeCode >= TypeCode.SByte && typeCode <= TypeCode.Decimal)
                || double.TryParse(value as string, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d);
        }

        public static bool IsNumeric(this string text)
        {
            // Unlike IsNumber, this tries the current culture first and then the invariant
            // culture.
            return ilLIB.IsNumeric(text);
        }
    }
}
