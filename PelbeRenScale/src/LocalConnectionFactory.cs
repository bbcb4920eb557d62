/*
 * Gives callers a new SqlConnection, not yet opened, built on every call from the LocalConnection
 * connection string in the application configuration.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;

using DRADEVO.Base;

namespace PelbeRenScale
{
    public class LocalConnectionFactory : ILocalConnectionFactory
    {
        public IDbConnection GetConnection()
        {
            String connectionString = ConfigurationManager.ConnectionStrings["LocalConnection"].ConnectionString;
            return new SqlConnection(connectionString);
        }
    }
}
