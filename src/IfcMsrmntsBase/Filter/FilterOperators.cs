/*
 * Builds lists of filter operators from an enum and maps a .NET type to the value family the
 * filter uses.
 */
using System;
using System.Collections.Generic;

namespace evtaNor
{
    public static class FilterOperators
    {
        public static List<FilterOperator> GetOperators<T>(FilterValueTypes filterOps)
        {
            int iFilterOps = (int)filterOps;
            List<FilterOperator> operators = new List<FilterOperator>();
            var enumValues = Enum.GetValues(typeof(T));
            foreach (var enumValue in enumValues)
            {
                // The (int) unboxing needs T to be an enum whose underlying type is int.
                int iFilterOp = (int)enumValue;
                // Values below 100 always appear. Other values appear only when filterOps is 0 or
                // when they lie strictly between filterOps and filterOps+100, so filterOps 100
                // admits 101 to 199.
                if(iFilterOps == 0 || iFilterOp < 100 || (iFilterOp > iFilterOps && iFilterOp < iFilterOps + 100)) operators.Add(new FilterOperator() { Id = iFilterOp, Name = enumValue.ToString() });
            }
            return operators;
        }
        public static FilterValueTypes GetFilterOpType(Type type)
        {
            if (type == Type.GetType("System.String")) return FilterValueTypes.fvString;
            else return FilterValueTypes.fvNumeric;
        }
    }
}
