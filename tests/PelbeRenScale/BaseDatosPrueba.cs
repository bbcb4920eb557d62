using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using DRADEVO.Base;

namespace Tests.PelbeRenScale
{
    /// <summary>
    /// A new database on the SQL stand-in that tests/run.sh starts, with the shipped schemas of
    /// both programs; it stands for a terminal's (or the back-office's) local database.
    /// </summary>
    internal class BaseDatosPrueba : ILocalConnectionFactory
    {
        private const string Servidor = "Data Source=127.0.0.1,14330;User ID=sa;Password=ScalePos.2026;Connect Timeout=5;MultipleActiveResultSets=True";

        public BaseDatosPrueba()
        {
            string nombre = "Prueba" + Guid.NewGuid().ToString("N");

            Ejecutar(Servidor + ";Initial Catalog=master", "CREATE DATABASE [" + nombre + "]");
            this.ConnectionString = Servidor + ";Initial Catalog=" + nombre;
            Ejecutar(this.ConnectionString, File.ReadAllText(Raiz("002_DrabeDex/src/DrabeDex/Schema.sql")));
            Ejecutar(this.ConnectionString, File.ReadAllText(Raiz("001_PelbeRenScale/src/Schema.sql")));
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

        private static void Ejecutar(string connectionString, string sql)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                new SqlCommand(sql, connection).ExecuteNonQuery();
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
