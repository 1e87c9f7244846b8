using System.Text;
using System.Text.RegularExpressions;

namespace RenreVex
{
    /// <summary>
    /// Turns the texts of plain and wildcard rules into the regular expressions the rules match
    /// and replace with.
    /// </summary>
    public class Pattern
    {
        /// <summary>
        /// Plain text matches itself literally.
        /// </summary>
        public static void PlainToRegex(string text, out string regex)
        {
            regex = Regex.Escape(text);
        }

        /// <summary>
        /// '*' any run of characters, '?' one character, '#' one digit, '[...]' one of the set,
        /// '[!...]' one not in the set, '\x' the character x itself, '(' and ')' a tagged group
        /// for $1..$9; every other character is literal. A '[' without a closing ']' or with an
        /// empty set is literal.
        /// </summary>
        public static void WildcardToRegex(string text, out string regex)
        {
            StringBuilder sb = new StringBuilder(text.Length * 2);
            for (int i = 0; i < text.Length; ++i)
            {
                char ch = text[i];
                switch (ch)
                {
                    case '*': sb.Append(".*"); break;
                    case '?': sb.Append('.'); break;
                    case '#': sb.Append("[0-9]"); break;
                    case '(':
                    case ')': sb.Append(ch); break;
                    case '\\':
                        // A trailing backslash stands for itself.
                        if (i + 1 < text.Length)
                            ++i;
                        sb.Append(Regex.Escape(text[i].ToString()));
                        break;
                    case '[':
                        int end = SetEnd(text, i);
                        if (end < 0)
                        {
                            sb.Append(@"\[");
                            break;
                        }
                        int first = i + 1;
                        sb.Append('[');
                        if (text[first] == '!')
                        {
                            sb.Append('^');
                            ++first;
                        }
                        for (int j = first; j < end; ++j)
                        {
                            if (text[j] == '\\' && j + 1 < end)
                                ++j;
                            // '-' stays a range mark; the characters special in a class are escaped.
                            if (text[j] == '\\' || text[j] == '^' || text[j] == '[' || text[j] == ']')
                                sb.Append('\\');
                            sb.Append(text[j]);
                        }
                        sb.Append(']');
                        i = end;
                        break;
                    default:
                        sb.Append(Regex.Escape(ch.ToString()));
                        break;
                }
            }
            regex = sb.ToString();
        }

        /// <summary>
        /// Index of the ']' closing the set opened at start, or -1 when there is none or the set is
        /// empty. A ']' after a backslash is a member, not the end.
        /// </summary>
        static int SetEnd(string text, int start)
        {
            int first = start + 1;
            if (first < text.Length && text[first] == '!')
                ++first;
            for (int j = first; j < text.Length; ++j)
            {
                if (text[j] == '\\')
                    ++j;
                else if (text[j] == ']')
                    return j == first ? -1 : j;
            }
            return -1;
        }

        /// <summary>
        /// Plain replacement text inserts itself literally: each '$' is doubled.
        /// </summary>
        public static void ReplacementToRegex(string text, out string regex)
        {
            regex = text.Replace("$", "$$");
        }
    }
}
