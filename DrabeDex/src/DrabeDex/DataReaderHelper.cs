/*
 * Reads columns of a data reader's current row as typed values, giving 0, null, false or
 * DateTime.MinValue for a NULL column. It also turns a null string into DBNull for a command
 * parameter.
 */
using System;
using System.Data;

namespace DrabeDex
{
    /// <summary>
    /// Reads a column of the current row. A NULL column gives the type's default value.
    /// </summary>
    public static class DataReaderHelper
    {
        public static int GetInt(IDataReader reader, int index)
        {
            // Convert.ToInt32 accepts any convertible column type, so a decimal 2.5 rounds to even
            // and gives 2, and a string "7" gives 7. A value outside the int range throws
            // OverflowException.
            return reader.IsDBNull(index) ? 0 : Convert.ToInt32(reader.GetValue(index));
        }

        public static long GetLong(IDataReader reader, int index)
        {
            return reader.IsDBNull(index) ? 0L : Convert.ToInt64(reader.GetValue(index));
        }

        public static string GetString(IDataReader reader, int index)
        {
            return reader.IsDBNull(index) ? null : Convert.ToString(reader.GetValue(index));
        }

        public static decimal GetDecimal(IDataReader reader, int index)
        {
            return reader.IsDBNull(index) ? 0M : Convert.ToDecimal(reader.GetValue(index));
        }

        public static bool GetBoolean(IDataReader reader, int index)
        {
            // A NULL column and a stored false both give false, so callers cannot tell them apart.
            return reader.IsDBNull(index) ? false : Convert.ToBoolean(reader.GetValue(index));
        }

        public static DateTime GetDateTime(IDataReader reader, int index)
        {
            return reader.IsDBNull(index) ? DateTime.MinValue : Convert.ToDateTime(reader.GetValue(index));
        }
    }

    public static class ParamsHelper
    {
        /// <summary>
        /// A null string is stored as NULL.
        /// </summary>
        public static object GetStringOrDBNull(string value)
        {
            // The cast to object lets both branches of the conditional share one type. A non-null
            // string, even an empty one, passes through unchanged.
            return value == null ? (object)DBNull.Value : value;
        }
    }
}
