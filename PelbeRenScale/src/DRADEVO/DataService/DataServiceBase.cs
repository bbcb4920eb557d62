/*
 * Base class that the SQL data services build on. Each call opens a fresh connection from the
 * factory, builds one command with the given text and parameters, runs it and disposes the
 * connection. No connection or transaction is shared between calls. Two calls in a row, such as a
 * delete followed by an insert, therefore run on separate connections and are not grouped.
 */
using System;
using System.Data;
using DRADEVO.Base;

namespace DRADEVO.DataService
{
    /// <summary>
    /// Runs one parameterised command on a new local connection. The parameters come in name/value
    /// pairs, for example "@Nombre", nombre; a null value is sent as NULL.
    /// </summary>
    public abstract class DataServiceBase
    {
        private readonly ILocalConnectionFactory connectionFactory;

        protected DataServiceBase(ILocalConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        protected object ExecuteScalar(string sql, params object[] parametros)
        {
            using (IDbConnection connection = this.connectionFactory.GetConnection())
            {
                connection.Open();
                // The scalar is obtained before the using block disposes the connection; when the
                // query returns no row, the provider gives null, which callers test for.
                return CreateCommand(connection, sql, parametros).ExecuteScalar();
            }
        }

        protected void ExecuteNonQuery(string sql, params object[] parametros)
        {
            using (IDbConnection connection = this.connectionFactory.GetConnection())
            {
                connection.Open();
                CreateCommand(connection, sql, parametros).ExecuteNonQuery();
            }
        }

        private static IDbCommand CreateCommand(IDbConnection connection, string sql, object[] parametros)
        {
            IDbCommand command = connection.CreateCommand();
            command.CommandText = sql;

            // Arguments are consumed two at a time, name then value: for ("@Nombre", x,
            // "@Password", y), the loop runs with i = 0 and i = 2. An odd count would make
            // parametros[i + 1] go out of range.
            for (int i = 0; i < parametros.Length; i += 2)
            {
                IDbDataParameter parametro = command.CreateParameter();
                // Each even position must hold a string, or this cast throws.
                parametro.ParameterName = (string)parametros[i];
                // ADO.NET treats a parameter whose Value is null as not supplied, so null is
                // swapped for DBNull.Value.
                parametro.Value = parametros[i + 1] ?? DBNull.Value;
                command.Parameters.Add(parametro);
            }

            return command;
        }
    }
}
