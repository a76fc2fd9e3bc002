//
// STAND-IN: part of the Jet/Access engine stand-in on SQLite (see JetConnection.cs).  It turns the
// Jet SQL that the suite sends into SQLite SQL, translating only what SQLite lacks.
//
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Jet
{
    /// <summary>
    /// Translates Jet SQL into SQLite SQL
    /// </summary>
    internal static class JetSql
    {
        /// <summary>
        /// Translate the tokens of a Jet statement: "..." strings, #date# literals (OLE Automation
        /// numbers, the form Jet keeps dates in), the &amp; operator, TRUE/FALSE (-1/0), @@IDENTITY and
        /// parameters (? or @name, bound by position as Jet does) which become @j0, @j1, ...
        /// </summary>
        /// <param name="sql">The Jet statement</param>
        /// <param name="parameterCount">Returns the number of distinct parameters</param>
        /// <returns>The translated tokens</returns>
        public static string TranslateTokens(string sql, out int parameterCount)
        {
            StringBuilder result = new StringBuilder(sql.Length + 16);
            List<string> names = new List<string>();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (c == '\'' || c == '"' || c == '[' || c == '#')
                {
                    char close = (c == '[') ? ']' : c;
                    int end = i + 1;
                    StringBuilder text = new StringBuilder();
                    while (end < sql.Length)
                    {
                        if (sql[end] == close)
                        {
                            if (close != ']' && end + 1 < sql.Length && sql[end + 1] == close)
                            {
                                text.Append(close);
                                end += 2;
                                continue;
                            }
                            break;
                        }
                        text.Append(sql[end++]);
                    }
                    if (c == '"')
                    {
                        result.Append('\'').Append(text.ToString().Replace("'", "''")).Append('\'');
                    }
                    else if (c == '#')
                    {
                        result.Append(DateTime.Parse(text.ToString(), CultureInfo.InvariantCulture).ToOADate().ToString("R", CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        result.Append(sql, i, Math.Min(end + 1, sql.Length) - i);
                    }
                    i = end + 1;
                }
                else if (c == '&')
                {
                    result.Append("||");
                    i++;
                }
                else if (c == '?' || (c == '@' && i + 1 < sql.Length && sql[i + 1] != '@'))
                {
                    int end = i + 1;
                    while (c == '@' && end < sql.Length && (char.IsLetterOrDigit(sql[end]) || sql[end] == '_')) end++;
                    string name = (c == '?') ? null : sql.Substring(i, end - i).ToLowerInvariant();
                    int index = (name == null) ? -1 : names.IndexOf(name);
                    if (index < 0)
                    {
                        index = names.Count;
                        names.Add(name);
                    }
                    result.Append("@j").Append(index);
                    i = end;
                }
                else if (char.IsLetter(c) || c == '_' || c == '@')
                {
                    int end = i + 1;
                    while (end < sql.Length && (char.IsLetterOrDigit(sql[end]) || sql[end] == '_' || sql[end] == '@')) end++;
                    string word = sql.Substring(i, end - i);
                    switch (word.ToUpperInvariant())
                    {
                        case "TRUE": result.Append("-1"); break;
                        case "FALSE": result.Append("0"); break;
                        case "@@IDENTITY": result.Append("last_insert_rowid()"); break;
                        default: result.Append(word); break;
                    }
                    i = end;
                }
                else
                {
                    result.Append(c);
                    i++;
                }
            }
            parameterCount = names.Count;
            return result.ToString();
        }

        private static readonly Regex _identity = new Regex(@"\b(?:INT|INTEGER|LONG)?\s*\b(?:IDENTITY|COUNTER)\b(?:\s*\(\s*\d+\s*,\s*\d+\s*\))?", RegexOptions.IgnoreCase);
        private static readonly Regex _primaryKey = new Regex(@"\bPRIMARY\s+KEY\b", RegexOptions.IgnoreCase);
        private static readonly Regex _text = new Regex(@"^\s*(?:\[[^\]]+\]|""[^""]+""|\w+)\s+(?:N?VARCHAR|N?CHAR|N?TEXT|MEMO|LONGTEXT|CHARACTER)\b(?!.*\bCOLLATE\b)", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Translate one column definition: Jet's identity columns become SQLite's
        /// INTEGER PRIMARY KEY AUTOINCREMENT (a SQLite identity must be the primary key), and text
        /// columns compare without regard to case as in Jet (COLLATE NOCASE, see NoCaseCollation)
        /// </summary>
        public static string ColumnDefinition(string definition)
        {
            if (_text.IsMatch(definition)) return definition + " COLLATE NOCASE";
            if (!_identity.IsMatch(definition)) return definition;
            definition = _identity.Replace(definition, " INTEGER");
            if (_primaryKey.IsMatch(definition))
            {
                return _primaryKey.Replace(definition, "PRIMARY KEY AUTOINCREMENT");
            }
            return definition + " PRIMARY KEY AUTOINCREMENT";
        }

        /// <summary>
        /// Return true if the item of a CREATE TABLE is a table constraint rather than a column
        /// </summary>
        public static bool IsConstraint(string item)
        {
            return Regex.IsMatch(item, @"^\s*(CONSTRAINT|PRIMARY\s+KEY|FOREIGN\s+KEY|UNIQUE|CHECK)\b", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// The name of a column or named constraint item of a CREATE TABLE
        /// </summary>
        public static string ItemName(string item)
        {
            Match m = Regex.Match(item, @"^\s*(?:CONSTRAINT\s+)?(?:\[([^\]]+)\]|""([^""]+)""|(\w+))", RegexOptions.IgnoreCase);
            return m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value;
        }

        /// <summary>
        /// Split a text at the commas that are not inside parentheses or quotes
        /// </summary>
        public static List<string> SplitItems(string text)
        {
            List<string> items = new List<string>();
            int depth = 0, start = 0;
            char quote = '\0';
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                }
                else if (c == '\'' || c == '"') quote = c;
                else if (c == '[') quote = ']';
                else if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (c == ',' && depth == 0)
                {
                    items.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            items.Add(text.Substring(start).Trim());
            return items;
        }

        /// <summary>
        /// Split a CREATE TABLE statement into its head (up to the opening parenthesis) and items
        /// </summary>
        public static List<string> SplitCreateTable(string sql, out string head)
        {
            int open = sql.IndexOf('(');
            int close = sql.LastIndexOf(')');
            head = sql.Substring(0, open);
            return SplitItems(sql.Substring(open + 1, close - open - 1));
        }

        /// <summary>
        /// Build a CREATE TABLE statement with the columns first and the table constraints last,
        /// as SQLite requires (Jet allows them between columns)
        /// </summary>
        public static string JoinCreateTable(string head, List<string> items)
        {
            List<string> columns = new List<string>();
            List<string> constraints = new List<string>();
            foreach (string item in items)
            {
                if (IsConstraint(item))
                {
                    constraints.Add(item);
                }
                else
                {
                    columns.Add(ColumnDefinition(item));
                }
            }
            columns.AddRange(constraints);
            return head.TrimEnd() + " (" + string.Join(", ", columns.ToArray()) + ")";
        }
    }
}
