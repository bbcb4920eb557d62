using System;
using System.Data;
using System.Data.SqlClient;
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
    public interface IDataServiceCopiaSeguridad
    {
        void Restaurar(string fichero);
    }

    /// <summary>
    /// Restores the local database (the catalog of the local connection) from a backup file. The
    /// RESTORE runs from the server's master database, since a database cannot be restored while
    /// connected to it, and the pooled connections to it are dropped before and after.
    /// </summary>
    public class DataServiceCopiaSeguridad : IDataServiceCopiaSeguridad
    {
        private readonly ILocalConnectionFactory connectionFactory;

        public DataServiceCopiaSeguridad(ILocalConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        public void Restaurar(string fichero)
        {
            SqlConnectionStringBuilder builder;

            using (IDbConnection connection = this.connectionFactory.GetConnection())
            {
                builder = new SqlConnectionStringBuilder(connection.ConnectionString);
            }

            string baseDatos = builder.InitialCatalog;
            builder.InitialCatalog = "master";

            SqlConnection.ClearAllPools();

            using (SqlConnection connection = new SqlConnection(builder.ConnectionString))
            {
                connection.Open();

                SqlCommand command = new SqlCommand("RESTORE DATABASE [" + baseDatos.Replace("]", "]]") + "] FROM DISK = @Fichero WITH REPLACE", connection);
                command.Parameters.AddWithValue("@Fichero", fichero);
                command.ExecuteNonQuery();
            }

            SqlConnection.ClearAllPools();
        }
    }
}
