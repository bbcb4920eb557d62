/*
 * Checks that DataServiceCopiaSeguridad.Restaurar returns the test database to the state it had
 * when the backup was taken. The test inserts a user, backs the database up from master, deletes
 * the user, restores, and expects the user back. It also expects a path with no file behind it to
 * throw SqlException.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using DRADEVO.Modules.Configuracion;
using Xunit;

namespace Tests.PelbeRenScale
{
    public class ConfiguracionTests
    {
        [Fact]
        public void RestoringABackupBringsTheLocalDatabaseBack()
        {
            BaseDatosPrueba baseDatos = new BaseDatosPrueba();
            SqlConnectionStringBuilder master = new SqlConnectionStringBuilder(baseDatos.ConnectionString);
            string nombre = master.InitialCatalog;
            // Only the catalog changes, so the backup runs with the same server credentials as the
            // test database.
            master.InitialCatalog = "master";
            string copia = Path.Combine(Path.GetTempPath(), nombre + ".bak");

            baseDatos.Consultar("INSERT INTO Usuario (Nombre, Password) VALUES ('ana', '1')");
            using (SqlConnection connection = new SqlConnection(master.ConnectionString))
            {
                connection.Open();
                SqlCommand backup = new SqlCommand("BACKUP DATABASE [" + nombre + "] TO DISK = @Fichero", connection);
                backup.Parameters.AddWithValue("@Fichero", copia);
                backup.ExecuteNonQuery();
            }
            // The row is deleted after the backup, so a count of one after restoring can only come
            // from the file.
            baseDatos.Consultar("DELETE FROM Usuario");

            try
            {
                new DataServiceCopiaSeguridad(baseDatos).Restaurar(copia);

                Assert.Equal(1, Convert.ToInt32(baseDatos.Consultar("SELECT COUNT(*) FROM Usuario WHERE Nombre = 'ana'")));
                // A file that is not there is refused with the server's error, which the view shows.
                Assert.Throws<SqlException>(() => new DataServiceCopiaSeguridad(baseDatos).Restaurar(copia + ".x"));
            }
            finally
            {
                File.Delete(copia);
            }
        }
    }
}
