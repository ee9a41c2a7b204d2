/*
 * Extension-method shortcuts over Math.Round, ilLIB's culture-tolerant parsing and DataTable row
 * deletion.
 */
using System;
using System.Data;
using System.Linq;
using exnLib;

namespace Extensions
{
    public static class numericExt
    {
        public static double Rnd(this double value, int decimals)
        {
            // Midpoints round away from zero: 2.5.Rnd(0) gives 3, not the default banker's 2.
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        public static double toDouble(this string text, bool throwOnError = true)
        {
            double value = 0;
            // With throwOnError false, unparsable text returns 0.
            if (!ilLIB.ToDoubleEx(text, ref value) && throwOnError)
                throw new FormatException(text);
            return value;
        }

        public static string Num2Calc(this string number)
        {
            return ilLIB.Num2Calc(number);
        }

        public static void DeleteRows(this DataTable table)
        {
            // Works on a copied list because deleting Added rows removes them from Rows, which
            // would break a direct enumeration.
            foreach (DataRow row in table.Rows.Cast<DataRow>().ToList())
                row.Delete();
        }
    }
}
