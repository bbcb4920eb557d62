using System;
using System.IO;
using DRADEVO.DataService;

namespace DRADEVO.Modules.Instalacion
{
    /// <summary>
    /// Sets up what the system test checks: the database (the shipped Schema.sql, when not yet
    /// installed), the company, this terminal (Environment.MachineName) and the user who logs on.
    /// </summary>
    public class Instalador
    {
        private IDataServiceEmpresa dataServiceEmpresa;
        private IDataServiceUsuario dataServiceUsuario;

        public Instalador(IDataServiceEmpresa dataServiceEmpresa, IDataServiceUsuario dataServiceUsuario)
        {
            this.dataServiceEmpresa = dataServiceEmpresa;
            this.dataServiceUsuario = dataServiceUsuario;
        }

        public void Instalar(string nombreEmpresa, string cif, string usuario, string password)
        {
            if (this.dataServiceEmpresa.IsSistemaInstalado() == false)
            {
                this.dataServiceEmpresa.CrearEsquema(File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(Instalador).Assembly.Location), "Schema.sql")));
            }

            this.dataServiceEmpresa.GuardarEmpresa(nombreEmpresa, cif);

            if (this.dataServiceEmpresa.IsTerminalRegistrado(Environment.MachineName) == false)
            {
                this.dataServiceEmpresa.RegistrarTerminal(Environment.MachineName);
            }

            this.dataServiceUsuario.GuardarUsuario(usuario, password);
        }
    }
}
