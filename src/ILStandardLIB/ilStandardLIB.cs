/*
 * Provides string-cutting and string-resource helpers.
 */
using System;
using System.Resources;

namespace ILStandardLIB
{
    public static class ilStandardLIB
    {
        public static string StrUpToToken(ref string text, string token)
        {
            // Cuts at the first ordinal match. With text "a;b;c" and token ";", it returns "a" and
            // leaves text as "b;c". If the token is absent, it returns the whole text and leaves
            // text empty.
            int i = text.IndexOf(token, StringComparison.Ordinal);
            if (i < 0)
            {
                string all = text;
                text = String.Empty;
                return all;
            }
            string head = text.Substring(0, i);
            text = text.Substring(i + token.Length);
            return head;
        }

        public static class RsrcMngr
        {
            /// <summary>
            /// Reads the "evtaNor.Strings" resources from this assembly. GetString returns null for
            /// a name that is not present.
            /// </summary>
            static readonly ResourceManager m_Resources = new ResourceManager("evtaNor.Strings", typeof(RsrcMngr).Assembly);

            public static string GetStrRsrc(string name)
            {
                return m_Resources.GetString(name);
            }
        }
    }
}
