/*
 * Helper string functions that cut text at a separator, split key/value pairs, take substrings
 * without range errors, line up tab-separated columns and expand $(NAME) placeholders. Each method
 * is static and stateless and works only on its arguments, so the methods can be called
 * independently and in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Mivezo.Provis.Knihovny
{
    /// <summary>
    /// Funkce pro práci s řetězci
    /// </summary>
    public static class ZString
    {
        /// <summary>
        /// Označí text k překladu, vrací ho beze změny
        /// </summary>
        public static string NaPreklad(string s)
        {
            return s;
        }

        /// <summary>
        /// Část před prvním výskytem znaku, celý řetězec, když tam znak není
        /// </summary>
        public static string StripFrom(string s, char c)
        {
            return StripFrom(s, new char[] { c });
        }

        public static string StripFrom(string s, char[] c)
        {
            // A null s throws; for example StripFrom("ab;c", new[] { ';' }) finds index 2 and
            // returns "ab".
            int i = s.IndexOfAny(c);
            return i < 0 ? s : s.Substring(0, i);
        }

        public static string StripFrom(string s, string c)
        {
            // The ordinal search keeps culture rules out of the match; an empty c is found at
            // index 0, so the result is "".
            int i = s.IndexOf(c, StringComparison.Ordinal);
            return i < 0 ? s : s.Substring(0, i);
        }

        /// <summary>
        /// Jako StripFrom, ale zdvojený znak neořezává a zůstává zdvojený (";;" v .sup)
        /// </summary>
        public static string StripFrom2(this string s, char c)
        {
            // Trace with c = ';' on "a;;b;c": at i = 1 the pair is skipped by moving i to 2, and
            // the lone ';' at i = 4 cuts the string, giving "a;;b".
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != c)
                    continue;
                if (i + 1 < s.Length && s[i + 1] == c)
                    i++;
                else
                    return s.Substring(0, i);
            }
            return s;
        }

        /// <summary>
        /// Rozdělí řetězec u prvního oddělovače, obě části oříznuté; bez oddělovače jsou obě null
        /// </summary>
        public static void Split2(string s, char sep, out string key, out string val)
        {
            // Only the first separator counts, so "a = b = c" with '=' gives key "a" and val "b =
            // c".
            int i = s.IndexOf(sep);
            if (i < 0)
            {
                key = null;
                val = null;
                return;
            }
            key = s.Substring(0, i).Trim();
            val = s.Substring(i + 1).Trim();
        }

        public static string SafeSubstring(string s, int start)
        {
            // start must not be negative, because Substring throws for it; a start at or past the
            // end gives "".
            if (s == null || start >= s.Length)
                return "";
            return s.Substring(start);
        }

        public static string SafeSubstring(string s, int start, int length)
        {
            if (s == null || start >= s.Length)
                return "";
            // Length is clamped to the characters left: ("abcdef", 4, 10) takes Math.Min(10, 2) =
            // 2 and returns "ef".
            return s.Substring(start, Math.Min(length, s.Length - start));
        }

        public static StringBuilder AppendFormatNl(StringBuilder sb, string format, params object[] args)
        {
            // Appends CRLF on every platform rather than Environment.NewLine.
            return sb.AppendFormat(format, args).Append("\r\n");
        }

        /// <summary>
        /// První písmeno velké
        /// </summary>
        public static string Up1(string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;
            // char.ToUpper uses the current culture, and the rest of the string is left unchanged.
            return char.ToUpper(s[0]) + s.Substring(1);
        }

        public static string StripQuotationMarks(string s)
        {
            return s.Replace("\"", "");
        }

        /// <summary>
        /// Zarovná sloupce oddělené tabulátorem na stejnou šířku
        /// </summary>
        public static string FormatTable(string text)
        {
            // Empty lines are dropped, and rows may have different numbers of cells.
            List<string[]> radky = text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(r => r.Split('\t')).ToList();
            List<int> sirky = new List<int>();
            foreach (string[] r in radky)
                for (int i = 0; i < r.Length; i++)
                {
                    // The list of widths grows to the widest row's cell count, holding each
                    // column's longest cell.
                    if (i == sirky.Count) sirky.Add(0);
                    sirky[i] = Math.Max(sirky[i], r[i].Length);
                }
            StringBuilder sb = new StringBuilder();
            foreach (string[] r in radky)
            {
                for (int i = 0; i < r.Length; i++)
                    sb.Append(i + 1 < r.Length ? r[i].PadRight(sirky[i]) : r[i]);
                sb.Append("\r\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Nahradí každé $(JMENO) hodnotou promenna("JMENO")
        /// </summary>
        public static string ExpandujPromenne(this string s, Func<string, string> promenna)
        {
            // The captured name cannot contain ')', and "$()" calls promenna with "".
            return Regex.Replace(s, @"\$\(([^)]*)\)", m => promenna(m.Groups[1].Value));
        }
    }
}
