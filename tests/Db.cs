using System;
using System.Configuration;
using System.Data.SqlClient;

namespace dorreVex.DB.Tests
{
    /// <summary>Puts a test's own rows in the database, through the same connection string.</summary>
    static class Db
    {
        static int counter;

        /// <summary>A value no other test uses, for names and keys.</summary>
        public static string Unique(string prefix)
        {
            return prefix + DateTime.Now.Ticks.ToString("x") + (++counter);
        }

        /// <summary>Runs a parameterised statement (@p0, @p1, ...) and returns LAST_INSERT_ID().</summary>
        public static long Insert(string sql, params object[] values)
        {
            return Convert.ToInt64(Scalar(sql + "; SELECT LAST_INSERT_ID()", values));
        }

        public static object Scalar(string sql, params object[] values)
        {
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["dorrevexlayer"].ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                connection.Open();
                return command.ExecuteScalar();
            }
        }
    }
}
