using System.Data;
using System.Data.SqlClient;
using System.IO;
using DRADEVO.Base;

namespace Tests.PelbeRenScale
{
    /// <summary>
    /// A new database on the SQL stand-in (TestDatabase) with the shipped schemas of both
    /// programs, on a MARS connection as RegionNetwork writes it: a terminal's or the
    /// back-office's local database.
    /// </summary>
    internal class BaseDatosPrueba : ILocalConnectionFactory
    {
        public BaseDatosPrueba()
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(new TestDatabase("Prueba").GetConnection().ConnectionString);
            builder.MultipleActiveResultSets = true;
            this.ConnectionString = builder.ConnectionString;

            Consultar(File.ReadAllText(Raiz("DrabeDex/src/DrabeDex/Schema.sql")));
            Consultar(File.ReadAllText(Raiz("PelbeRenScale/src/Schema.sql")));
        }

        public string ConnectionString { get; private set; }

        public IDbConnection GetConnection()
        {
            return new SqlConnection(this.ConnectionString);
        }

        public object Consultar(string sql, params object[] parametros)
        {
            using (SqlConnection connection = new SqlConnection(this.ConnectionString))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(sql, connection);
                for (int i = 0; i < parametros.Length; i += 2)
                {
                    command.Parameters.AddWithValue((string)parametros[i], parametros[i + 1]);
                }
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// A file of the repository, found upwards from the test assembly.
        /// </summary>
        private static string Raiz(string ruta)
        {
            DirectoryInfo carpeta = new FileInfo(typeof(BaseDatosPrueba).Assembly.Location).Directory;
            while (File.Exists(Path.Combine(carpeta.FullName, ruta)) == false)
            {
                carpeta = carpeta.Parent;
            }
            return Path.Combine(carpeta.FullName, ruta);
        }
    }
}
