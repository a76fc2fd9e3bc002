//
// STAND-IN: part of the Jet/Access engine stand-in on SQLite (see JetConnection.cs).  The Jet
// functions that the suite's SQL calls, registered as SQLite functions.
//
using System;
using System.Globalization;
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
}
