using System;
using System.Data;
using System.Data.SqlClient;
using DRADEVO.Base;

namespace Tests.PelbeRenScale
{
    /// <summary>
    /// A new, empty database on the SQL stand-in, and the local connection the program's data
    /// services open on it.
    /// </summary>
    internal class TestDatabase : ILocalConnectionFactory
    {
        private const string Server = "Data Source=127.0.0.1,14330;User ID=sa;Password=ScalePos.2026;Connect Timeout=5;Initial Catalog=";

        private readonly string name;

        public TestDatabase(string prefix)
        {
            this.name = prefix + "_" + Guid.NewGuid().ToString("N");

            using (SqlConnection connection = new SqlConnection(Server + "master"))
            {
                connection.Open();
                new SqlCommand("CREATE DATABASE " + this.name, connection).ExecuteNonQuery();
            }
        }

        public IDbConnection GetConnection()
        {
            return new SqlConnection(Server + this.name);
        }
    }
}
