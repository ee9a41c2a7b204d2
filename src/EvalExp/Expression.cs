/*
 * Evaluates arithmetic text with a DataTable computed column. Each variable assigned so far
 * becomes a double column, so later expressions can use it. A leading "name :=" stores the result
 * in a static variable table shared by every instance, and passing newVariables true starts a
 * fresh table. Failures are caught: Eval returns null and adds the message to Errors.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace EvalExp
{
    public class Expression
    {
        /// <summary>
        /// Static, so variables persist across instances until an Expression is created with
        /// newVariables true.
        /// </summary>
        static Dictionary<string, double> m_Variables = new Dictionary<string, double>();

        string m_Variable;
        string m_Text;

        public List<string> Errors { get; private set; }

        public Expression(string text, bool newVariables)
        {
            Errors = new List<string>();
            if (newVariables)
                m_Variables = new Dictionary<string, double>();
            // For "a := 2*3", m_Variable becomes "a" and the text becomes " 2*3". Text without
            // ":=" is kept whole.
            Match assignment = Regex.Match(text, @"^\s*([A-Za-z_]\w*)\s*:=(.*)$");
            if (assignment.Success)
            {
                m_Variable = assignment.Groups[1].Value;
                text = assignment.Groups[2].Value;
            }
            m_Text = text;
        }

        public object Eval()
        {
            try
            {
                DataTable table = new DataTable();
                foreach (string name in m_Variables.Keys)
                    table.Columns.Add(name, typeof(double));
                // Keys and Values enumerate a Dictionary in matching order, so each value lands in
                // its own variable's column.
                DataRow row = table.Rows.Add(m_Variables.Values.Cast<object>().ToArray());
                // The ":=" name cannot clash with a variable, because the regex only accepts
                // identifiers as variable names.
                table.Columns.Add(":=", typeof(double), m_Text);
                double value = row.Field<double>(":=");
                if (m_Variable != null)
                    m_Variables[m_Variable] = value;
                return value;
            }
            catch (Exception e)
            {
                Errors.Add(e.Message);
                return null;
            }
        }
    }
}
