using System;
using DRADEVO.DataService;
using DRADEVO.Modules.Licencia;

namespace DRADEVO.Modules.Inicializacion
{
    public enum ResultTestSistema
    {
        Aceptado,
        LicenciaNoValida,
        SistemaNoInstalado,
        DatosEmpresaIncorrectos,
        TerminalNoRegistrado,
        UsuarioSesionNoLogado
    }

    /// <summary>
    /// The system's checks, in order: database installed, company data, this terminal
    /// (Environment.MachineName) registered, stored licence valid. The first that fails gives the
    /// result; Aceptado when all pass (the user's log-on comes after).
    /// </summary>
    public class TestSistema
    {
        private IDataServiceEmpresa dataServiceEmpresa;
        private IDataServiceSeguridad dataServiceSeguridad;

        public TestSistema(IDataServiceEmpresa dataServiceEmpresa, IDataServiceSeguridad dataServiceSeguridad)
        {
            this.dataServiceEmpresa = dataServiceEmpresa;
            this.dataServiceSeguridad = dataServiceSeguridad;
        }

        public ResultTestSistema Ejecutar()
        {
            if (this.dataServiceEmpresa.IsSistemaInstalado() == false)
            {
                return ResultTestSistema.SistemaNoInstalado;
            }

            if (this.dataServiceEmpresa.IsEmpresaCorrecta() == false)
            {
                return ResultTestSistema.DatosEmpresaIncorrectos;
            }

            if (this.dataServiceEmpresa.IsTerminalRegistrado(Environment.MachineName) == false)
            {
                return ResultTestSistema.TerminalNoRegistrado;
            }

            if (ComprobadorLicencia.Comprobar(this.dataServiceSeguridad.GetLicencia()) == false)
            {
                return ResultTestSistema.LicenciaNoValida;
            }

            return ResultTestSistema.Aceptado;
        }
    }
}
