//
// STAND-IN: part of the Jet/Access engine stand-in on SQLite (see JetConnection.cs).  The Jet
// functions that the suite's SQL calls, and Jet's comparison of text without regard to case (a
// NOCASE collation and LIKE), registered as SQLite functions.
//
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Jet
{
    /// <summary>
    /// Registers the Jet functions with SQLite
    /// </summary>
    internal static class JetFunctions
    {
        /// <summary>
        /// The connection whose statement runs now (the domain functions query it)
        /// </summary>
        [ThreadStatic]
        internal static JetConnection Current;

        /// <summary>
        /// Register the functions for every connection opened after this
        /// </summary>
        public static void Register()
        {
            SqliteFunction.RegisterFunction(typeof(DateAddFunction));
            SqliteFunction.RegisterFunction(typeof(DCountFunction));
            SqliteFunction.RegisterFunction(typeof(DMinFunction));
            SqliteFunction.RegisterFunction(typeof(DMaxFunction));
            SqliteFunction.RegisterFunction(typeof(NoCaseCollation));
            SqliteFunction.RegisterFunction(typeof(LikeFunction));
        }

        /// <summary>
        /// Convert a stored date (an OLE Automation number, or text) to a DateTime
        /// </summary>
        public static DateTime ToDateTime(object value)
        {
            if (value is string)
            {
                return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
            }
            return DateTime.FromOADate(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Run a domain aggregate: SELECT aggregate(expression) FROM domain WHERE criteria
        /// </summary>
        public static object Domain(string aggregate, object[] args)
        {
            string sql = string.Format("SELECT {0}({1}) FROM {2}", aggregate, args[0], args[1]);
            if (args.Length > 2 && args[2] != null && !(args[2] is DBNull))
            {
                sql += " WHERE " + args[2];
            }
            int count;
            using (SqliteCommand cmd = new SqliteCommand(JetSql.TranslateTokens(sql, out count), Current.Sqlite))
            {
                return cmd.ExecuteScalar();
            }
        }
    }

    /// <summary>
    /// DateAdd(interval, number, date): the date moved by a number of intervals
    /// </summary>
    [SqliteFunction(Name = "DateAdd", Arguments = 3, FuncType = FunctionType.Scalar)]
    internal class DateAddFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[2] == null || args[2] is DBNull)
            {
                return DBNull.Value;
            }
            DateTime date = JetFunctions.ToDateTime(args[2]);
            double number = Convert.ToDouble(args[1], CultureInfo.InvariantCulture);
            switch (Convert.ToString(args[0]).Trim('\'').ToLowerInvariant())
            {
                case "yyyy": date = date.AddYears((int)number); break;
                case "q": date = date.AddMonths(3 * (int)number); break;
                case "m": date = date.AddMonths((int)number); break;
                case "y":
                case "d":
                case "w": date = date.AddDays(number); break;
                case "ww": date = date.AddDays(7 * number); break;
                case "h": date = date.AddHours(number); break;
                case "n": date = date.AddMinutes(number); break;
                case "s": date = date.AddSeconds(number); break;
                default: throw new ArgumentException("Invalid procedure call or argument: DateAdd");
            }
            return date.ToOADate();
        }
    }

    /// <summary>
    /// DCount(expression, domain[, criteria])
    /// </summary>
    [SqliteFunction(Name = "DCount", Arguments = -1, FuncType = FunctionType.Scalar)]
    internal class DCountFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return JetFunctions.Domain("Count", args);
        }
    }

    /// <summary>
    /// DMin(expression, domain[, criteria])
    /// </summary>
    [SqliteFunction(Name = "DMin", Arguments = -1, FuncType = FunctionType.Scalar)]
    internal class DMinFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return JetFunctions.Domain("Min", args);
        }
    }

    /// <summary>
    /// DMax(expression, domain[, criteria])
    /// </summary>
    [SqliteFunction(Name = "DMax", Arguments = -1, FuncType = FunctionType.Scalar)]
    internal class DMaxFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return JetFunctions.Domain("Max", args);
        }
    }

    /// <summary>
    /// The NOCASE collation of the text columns (JetSql.ColumnDefinition), which Jet compares and
    /// sorts without regard to case: SQLite's own folds ASCII letters only, this one all letters
    /// (lower case and ordinal, so ASCII text keeps SQLite's order and its indexes stay valid)
    /// </summary>
    [SqliteFunction(Name = "NOCASE", FuncType = FunctionType.Collation)]
    internal class NoCaseCollation : SqliteFunction
    {
        public override int Compare(string x, string y)
        {
            return string.CompareOrdinal(x.ToLowerInvariant(), y.ToLowerInvariant());
        }
    }

    /// <summary>
    /// x LIKE pattern with the wild cards % and _, without regard to case for all letters as in Jet
    /// (SQLite's own LIKE folds ASCII letters only)
    /// </summary>
    [SqliteFunction(Name = "like", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal class LikeFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] is DBNull || args[1] is DBNull)
            {
                return DBNull.Value;
            }
            string pattern = "^" + Regex.Escape(Convert.ToString(args[0], CultureInfo.InvariantCulture)).Replace("%", ".*").Replace("_", ".") + "$";
            return Regex.IsMatch(Convert.ToString(args[1], CultureInfo.InvariantCulture), pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline) ? 1 : 0;
        }
    }
}
