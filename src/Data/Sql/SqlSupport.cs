/*
 * Runs SQL Server queries and turns values into SQL literal text. GetList opens its own connection
 * from a connection string, binds any named parameters, executes the query and builds a DataList
 * from the reader. MakeParameters builds those parameters from a flat sequence of alternating
 * names and values, so its result can go straight into GetList. SqlToDotNet maps a SQL Server type
 * name to a CLR type. SqlValue renders one value as a literal, using one shared StringBuilder that
 * is created once and guarded by a lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml;
using Melriria.WPF.Data.List;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
#nullable disable
namespace Melriria.WPF.Data.Sql
{
    /// <summary>
    /// Has only static members, so no state is kept per instance; the shared state is the pair of
    /// fields below.
    /// </summary>
    [StandardModule]
    public sealed class SqlSupport
    {
        /// <summary>
        /// Shared buffer reused by every SqlValue call and created on the first call.
        /// </summary>
        [SpecialName]

        private static StringBuilder sqlValueBuilder;
        /// <summary>
        /// Guards the one-time creation of sqlValueBuilder and is also the lock object for building
        /// each literal; State 0 means not created, 2 means creation under way and 1 means done.
        /// </summary>
        [SpecialName]

        private static StaticLocalInitFlag sqlValueBuilderInit;

        /// <summary>
        /// The connection and command are opened and disposed inside this call, so the DataList is
        /// constructed from the reader while it is still open, before the using blocks close it.
        /// With null parameters the command runs with none bound.
        /// </summary>
        public static DataList GetList(string sql, string connectionString, IEnumerable<Parameter> parameters = null)
        {
            IEnumerator<Parameter> en;
            DataList dl;
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                con.Open();
                using (SqlCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = sql;
                    if (parameters != null)
                    {
                        // The enumerator is walked by hand and disposed in the finally block, so
                        // it is released even if adding a parameter throws.
                        en = parameters.GetEnumerator();
                        try
                        {
                            while (en.MoveNext())
                            {
                                Parameter p = en.Current;
                                // Each parameter's type is inferred from its value by
                                // AddWithValue; a null value is sent as SQL NULL.
                                cmd.Parameters.AddWithValue(p.Name, RuntimeHelpers.GetObjectValue(p.Value) ?? DBNull.Value);
                            }
                        }
                        finally
                        {
                            if (en != null)
                                en.Dispose();
                        }
                    }
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        dl = new DataList(dr);
                    }
                }
            }
            return dl;
        }
        /// <summary>
        /// The name is lowercased first, so matching ignores case; for example ("INT", false) gives
        /// int? and ("int", true) gives int. A name not listed returns null, so callers must check
        /// for it.
        /// </summary>
        public static Type SqlToDotNet(string sqlTypeName, bool required)
        {
            Type result;
            string fn = Strings.LCase(sqlTypeName);
            switch (fn)
            {
                case "bigint":
                    {
                        result = required ? typeof(long) : typeof(long?);
                        break;
                    }

                case "binary":
                case "image":
                case "varbinary":
                    {
                        result = required ? typeof(byte[]) : typeof(byte?[]);
                        break;
                    }

                case "bit":
                    {
                        result = required ? typeof(bool) : typeof(bool?);
                        break;
                    }

                case "char":
                case "nchar":
                case "ntext":
                case "nvarchar":
                case "sysname":
                case "varchar":
                case "text":
                    {
                        // String types give string whatever required is, since string already
                        // accepts null.
                        result = typeof(string);
                        break;
                    }

                case "date":
                case "datetime":
                case "datetime2":
                case "smalldatetime":
                    {
                        result = required ? typeof(DateTime) : typeof(DateTime?);
                        break;
                    }

                case "datetimeoffset":
                    {
                        result = required ? typeof(DateTimeOffset) : typeof(DateTimeOffset?);
                        break;
                    }

                case "decimal":
                case "money":
                case "numeric":
                case "smallmoney":
                    {
                        result = required ? typeof(decimal) : typeof(decimal?);
                        break;
                    }

                case "float":
                case "real":
                    {
                        result = required ? typeof(double) : typeof(double?);
                        break;
                    }

                case "int":
                    {
                        result = required ? typeof(int) : typeof(int?);
                        break;
                    }

                case "smallint":
                    {
                        result = required ? typeof(short) : typeof(short?);
                        break;
                    }

                case "time":
                    {
                        result = required ? typeof(TimeSpan) : typeof(TimeSpan?);
                        break;
                    }

                case "timestamp":
                    {
                        // timestamp gives byte[] whatever required is.
                        result = typeof(byte[]);
                        break;
                    }

                case "tinyint":
                    {
                        result = required ? typeof(byte) : typeof(byte?);
                        break;
                    }

                case "uniqueidentifier":
                    {
                        result = required ? typeof(Guid) : typeof(Guid?);
                        break;
                    }

                case "xml":
                    {
                        // xml also ignores required and maps to XmlDocument.
                        result = typeof(XmlDocument);
                        break;
                    }

                default:
                    {
                        result = null;
                        break;
                    } // Unsupported type.
            }
            return result;
        }
        // this is much easier to read in VB.NET, and got its start life that way
        public static string SqlValue(object v)
        {
            // Creates the lock object once; CompareExchange keeps a single instance if two threads
            // reach this point together.
            if (sqlValueBuilderInit is null)
            {
                Interlocked.CompareExchange(ref sqlValueBuilderInit, new StaticLocalInitFlag(), null);
            }

            bool flag = false;
            try
            {
                Monitor.Enter(sqlValueBuilderInit, ref flag);
                // Only the first caller to hold the lock finds State 0 and creates the builder;
                // finding State 2 here raises IncompleteInitialization.
                if (sqlValueBuilderInit.State == 0)
                {
                    sqlValueBuilderInit.State = 2;
                    sqlValueBuilder = new StringBuilder();
                }
                else if (sqlValueBuilderInit.State == 2)
                {
                    throw new IncompleteInitialization();
                }
            }
            finally
            {
                // Marks creation as done so later calls skip straight to the lock below.
                sqlValueBuilderInit.State = 1;
                if (flag)
                {
                    Monitor.Exit(sqlValueBuilderInit);
                }
            }

            // Every call reuses one static builder, so the lock keeps calls from two threads
            // apart; clearing the length here drops the previous call's text.
            lock (sqlValueBuilderInit)
            {
                sqlValueBuilder.Length = 0;
                // A byte array becomes a hex literal with two lowercase digits per byte, e.g. {10,
                // 255} gives 0x0aff; an empty array gives just 0x.
                if (v is byte[] && Information.IsArray(RuntimeHelpers.GetObjectValue(v)))
                {
                    sqlValueBuilder.Append("0x");
                    for (int i = 0, loopTo = ((byte[])v).Length - 1; i <= loopTo; i++)
                        {
                        byte b = ((byte[])v)[i];
                        sqlValueBuilder.Append($"{b:x2}");
                    }
                }
                else if (v is byte || v is int || v is long || v is float || v is double || v is decimal)
                {
                    // Numbers use the invariant culture so the decimal separator is always a dot,
                    // e.g. 1.5m gives 1.5 and not 1,5; types not listed, such as short, fall
                    // through to the quoted branch below.
                    sqlValueBuilder.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
                }
                else if (v is DateTime)
                {
                    sqlValueBuilder.Append("'");
                    // Written with a 24-hour clock and to whole seconds, so fractional seconds are
                    // dropped.
                    sqlValueBuilder.Append(((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                    sqlValueBuilder.Append("'");
                }
                else
                {
                    sqlValueBuilder.Append("'");
                    // Any other value is turned into text and each single quote is doubled, e.g.
                    // it's gives 'it''s'; null concatenates to an empty string and gives ''.
                    sqlValueBuilder.Append(Strings.Replace(Conversions.ToString(Operators.ConcatenateObject("", v)), "'", "''"));
                    sqlValueBuilder.Append("'");
                }

                // ToString copies the text out while the lock is still held, so the next call's
                // clearing of the builder cannot change the returned string.
                return sqlValueBuilder.ToString();
            }
        }
        public static IEnumerable<Parameter> MakeParameters(IEnumerable values)
        {
            var ps = new List<Parameter>();
            var en = values.GetEnumerator();
            while (en.MoveNext())
            {
                string nm = Conversions.ToString(Operators.ConcatenateObject("", en.Current));
                // A trailing name with no value after it is dropped and ends the loop.
                if (!en.MoveNext())
                {
                    break;
                }

                object val = RuntimeHelpers.GetObjectValue(en.Current);
                ps.Add(new Parameter(nm, RuntimeHelpers.GetObjectValue(val)));
            }

            return ps;
        }
    }
}
