/*
 * Evaluates a stored formula over the elements picked by a measurement's filter and keeps the
 * numeric result. Calc replaces each bracketed token in Expression with a generated variable whose
 * value comes from the checked elements of the filter's type. It then evaluates those assignments
 * and the rewritten formula in order with the expression engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ILVSLib;
using EvalExp;
using bririzoLib;
using HostServices;
using System.Windows.Forms;
using Extensions;

namespace evtaNor
{
    public class IfcCalc: BaseObject
    {
        public void Calc(IfcMsrmnt msrmnt)
        {
            List<string> exps = new List<string>();
            int vset = 0;
            string exp = this.Expression;
            while (true)
            {
                int i1 = exp.IndexOf("[");
                if (i1 < 0)
                {
                    break;
                }
                int i2 = exp.IndexOf("]", i1);
                if (i2 < 0)
                {
                    break;
                }
                string expListProp = exp.Substring(i1+1, i2-i1-1);
                double iVal = 0;
                // Only elements of the filter's type whose Checked is exactly true count; the
                // null, indeterminate state is left out.
                IEnumerable<IIfcObject> els = msrmnt.Filter.IfcObjects.Where(p => p.IfcType == msrmnt.Filter.ElmntsType && p.Checked == true);
                // A dot after the first character marks a property reference, split at the dot by
                // StrUpToToken. Its value is summed over the elements, with failed conversions
                // adding nothing, and then rounded to DecimalsNo. Any other token except a
                // case-insensitive Count yields 0.
                if (expListProp.IndexOf(".") > 0)
                {
                    string listProp = ILStandardLIB.ilStandardLIB.StrUpToToken(ref expListProp, ".");
                    foreach (IIfcObject el in els)
                    {
                        try
                        {
                            iVal += msrmnt.Model.GetPropValue(el, listProp, expListProp).toDouble(false);
                        }
                        catch { }
                    }
                    iVal = iVal.Rnd(msrmnt.DecimalsNo);
                }
                else if (String.Compare(expListProp, "Count", true) == 0) iVal = els.Count();
                vset++;
                string vset_n= "v" + vset.ToString();
                exps.Add(vset_n+":="+iVal.ToString().Num2Calc());
                // The token and its brackets are swapped for the variable name, so "[Count]*2"
                // with 5 elements becomes an assignment of 5 to v1 followed by the formula "v1*2".
                exp = exp.Remove(i1, i2 - i1 + 1);
                exp = exp.Insert(i1, vset_n);
            }
            exps.Add(exp);
            object result = null;
            for (int i = 0; i < exps.Count; i++)
            {
                Expression expression = new Expression(exps[i], i == 0);
                // Any parse or evaluation error stops Calc and leaves Value unchanged; otherwise
                // Value takes the result of the last line, the rewritten formula.
                if (expression.Errors.Count > 0) return;
                result = expression.Eval();
                if (expression.Errors.Count > 0) return;
            }
            Value = Convert.ToDouble(result);
        }

        string m_Expression;
        public string Expression
        {
            get
            {
                return m_Expression;
            }
            set
            {
                svStr(ref m_Expression, value);
            }
        }
        double m_Value;
        public double Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                svDouble(ref m_Value, value);
            }
        }
        Guid m_WBSItem;
        public Guid WBSItem
        {
            get
            {
                return m_WBSItem;
            }
            set
            {
                svGuid(ref m_WBSItem, value);
            }
        }

    }
}
