using DRADEVO.Base;

namespace DRADEVO.DataService
{
    /// <summary>
    /// The licence key stored once the licence server has accepted it.
    /// </summary>
    public interface IDataServiceSeguridad
    {
        string GetLicencia();

        void GuardarLicencia(string clave);
    }

    public class DataServiceSeguridad : DataServiceBase, IDataServiceSeguridad
    {
        public DataServiceSeguridad(ILocalConnectionFactory connectionFactory)
            : base(connectionFactory)
        {
        }

        /// <summary>
        /// Null when no licence is stored.
        /// </summary>
        public string GetLicencia()
        {
            return ExecuteScalar("SELECT Clave FROM Licencia") as string;
        }

        public void GuardarLicencia(string clave)
        {
            ExecuteNonQuery("DELETE FROM Licencia");
            ExecuteNonQuery("INSERT INTO Licencia (Clave) VALUES (@Clave)", "@Clave", clave);
        }
    }
}
