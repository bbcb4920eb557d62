using System;
using DRADEVO.Base;
using DRADEVO.DataService;

namespace DRADEVO.Modules.ControlPresencia
{
    public interface IDataServiceControlPresencia
    {
        bool Fichar(string usuario, DateTime momento);
    }

    /// <summary>
    /// The users' clock-ins and clock-outs (table ControlPresencia). A user with no open entry
    /// clocks in, which opens one; a user with an open entry clocks out, which closes it.
    /// </summary>
    public class DataServiceControlPresencia : DataServiceBase, IDataServiceControlPresencia
    {
        public DataServiceControlPresencia(ILocalConnectionFactory connectionFactory)
            : base(connectionFactory)
        {
        }

        /// <summary>
        /// True when the user clocked in, false when the user clocked out.
        /// </summary>
        public bool Fichar(string usuario, DateTime momento)
        {
            object abierta = ExecuteScalar("SELECT MAX(IdControlPresencia) FROM ControlPresencia WHERE Usuario = @Usuario AND Salida IS NULL", "@Usuario", usuario);

            if ((abierta == null) || (abierta == DBNull.Value))
            {
                ExecuteNonQuery("INSERT INTO ControlPresencia (Usuario, Entrada) VALUES (@Usuario, @Entrada)", "@Usuario", usuario, "@Entrada", momento);
                return true;
            }

            ExecuteNonQuery("UPDATE ControlPresencia SET Salida = @Salida WHERE IdControlPresencia = @IdControlPresencia", "@Salida", momento, "@IdControlPresencia", abierta);
            return false;
        }
    }
}
