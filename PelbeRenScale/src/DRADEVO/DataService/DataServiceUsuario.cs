/*
 * Reads and writes the Usuario table through the base class's single-command helpers.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.DataService
{
    /// <summary>
    /// The users who may log on.
    /// </summary>
    public interface IDataServiceUsuario
    {
        bool ExisteUsuario(string nombre, string password);

        void GuardarUsuario(string nombre, string password);
    }

    public class DataServiceUsuario : DataServiceBase, IDataServiceUsuario
    {
        public DataServiceUsuario(ILocalConnectionFactory connectionFactory)
            : base(connectionFactory)
        {
        }

        public bool ExisteUsuario(string nombre, string password)
        {
            // COUNT(*) comes back as an object and Convert.ToInt32 makes it an int; any count
            // above zero, including 2 from duplicate rows, means the credentials match.
            return Convert.ToInt32(ExecuteScalar("SELECT COUNT(*) FROM Usuario WHERE Nombre = @Nombre AND Password = @Password", "@Nombre", nombre, "@Password", password)) > 0;
        }

        /// <summary>
        /// A user of the same name is replaced.
        /// </summary>
        public void GuardarUsuario(string nombre, string password)
        {
            // The delete must come first so the insert leaves exactly one row for the name; the
            // two statements run on separate connections.
            ExecuteNonQuery("DELETE FROM Usuario WHERE Nombre = @Nombre", "@Nombre", nombre);
            ExecuteNonQuery("INSERT INTO Usuario (Nombre, Password) VALUES (@Nombre, @Password)", "@Nombre", nombre, "@Password", password);
        }
    }
}
