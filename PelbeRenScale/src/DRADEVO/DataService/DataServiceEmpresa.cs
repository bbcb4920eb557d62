using System;
using System.Data.Common;
using DRADEVO.Base;

namespace DRADEVO.DataService
{
    /// <summary>
    /// The company and the terminals registered in this installation.
    /// </summary>
    public interface IDataServiceEmpresa
    {
        bool IsSistemaInstalado();

        bool IsEmpresaCorrecta();

        bool IsTerminalRegistrado(string terminal);

        void CrearEsquema(string script);

        void GuardarEmpresa(string nombre, string cif);

        void RegistrarTerminal(string terminal);
    }

    public class DataServiceEmpresa : DataServiceBase, IDataServiceEmpresa
    {
        public DataServiceEmpresa(ILocalConnectionFactory connectionFactory)
            : base(connectionFactory)
        {
        }

        /// <summary>
        /// Installed means the company table can be read; a missing table or database gives false.
        /// </summary>
        public bool IsSistemaInstalado()
        {
            try
            {
                ExecuteScalar("SELECT COUNT(*) FROM Empresa");
                return true;
            }
            catch (DbException)
            {
                return false;
            }
        }

        /// <summary>
        /// The company data is right when a company with a name and a tax id is stored.
        /// </summary>
        public bool IsEmpresaCorrecta()
        {
            return Convert.ToInt32(ExecuteScalar("SELECT COUNT(*) FROM Empresa WHERE Nombre <> '' AND Cif <> ''")) > 0;
        }

        public bool IsTerminalRegistrado(string terminal)
        {
            return Convert.ToInt32(ExecuteScalar("SELECT COUNT(*) FROM Terminal WHERE Nombre = @Nombre", "@Nombre", terminal)) > 0;
        }

        public void CrearEsquema(string script)
        {
            ExecuteNonQuery(script);
        }

        /// <summary>
        /// Keeps a single company: the stored one is replaced.
        /// </summary>
        public void GuardarEmpresa(string nombre, string cif)
        {
            ExecuteNonQuery("DELETE FROM Empresa");
            ExecuteNonQuery("INSERT INTO Empresa (Nombre, Cif) VALUES (@Nombre, @Cif)", "@Nombre", nombre, "@Cif", cif);
        }

        public void RegistrarTerminal(string terminal)
        {
            ExecuteNonQuery("INSERT INTO Terminal (Nombre) VALUES (@Nombre)", "@Nombre", terminal);
        }
    }
}
