using System.IO;
using DRADEVO.DataService;
using DRADEVO.Modules.Inicializacion;
using DRADEVO.Modules.Instalacion;
using Xunit;

namespace Tests.PelbeRenScale
{
    /// <summary>
    /// The system test that every start runs, and the installation that makes its checks pass.
    /// </summary>
    public class SystemTestTests
    {
        [Fact]
        public void EachMissingPieceGivesItsResultInOrder()
        {
            TestDatabase database = new TestDatabase("Pelbe_Test1");
            DataServiceEmpresa empresa = new DataServiceEmpresa(database);
            TestSistema test = new TestSistema(empresa, new DataServiceSeguridad(database));

            Assert.Equal(ResultTestSistema.SistemaNoInstalado, test.Ejecutar());

            empresa.CrearEsquema(File.ReadAllText("Schema.sql"));
            Assert.Equal(ResultTestSistema.DatosEmpresaIncorrectos, test.Ejecutar());

            // A company without a name is not right either.
            empresa.GuardarEmpresa("", "B12345678");
            Assert.Equal(ResultTestSistema.DatosEmpresaIncorrectos, test.Ejecutar());

            // Only this machine's registration counts.
            empresa.GuardarEmpresa("Fruteria Pelbe", "B12345678");
            empresa.RegistrarTerminal("OTRO-TERMINAL");
            Assert.Equal(ResultTestSistema.TerminalNoRegistrado, test.Ejecutar());
        }

        [Fact]
        public void InstallationPassesEveryCheckButTheLicence()
        {
            TestDatabase database = new TestDatabase("Pelbe_Test2");
            DataServiceEmpresa empresa = new DataServiceEmpresa(database);
            DataServiceUsuario usuarios = new DataServiceUsuario(database);
            DataServiceSeguridad seguridad = new DataServiceSeguridad(database);
            TestSistema test = new TestSistema(empresa, seguridad);
            Instalador instalador = new Instalador(empresa, usuarios);

            instalador.Instalar("Fruteria Pelbe", "B12345678", "ana", "1234");
            Assert.Equal(ResultTestSistema.LicenciaNoValida, test.Ejecutar());
            Assert.True(usuarios.ExisteUsuario("ana", "1234"));
            Assert.False(usuarios.ExisteUsuario("ana", "4321"));

            // Installing again over an installed database (company data corrected) keeps it.
            instalador.Instalar("Fruteria Pelbe", "B12345678", "ana", "9999");
            Assert.False(usuarios.ExisteUsuario("ana", "1234"));
            Assert.True(usuarios.ExisteUsuario("ana", "9999"));

            // A stored licence goes through the same licence server, which refuses it.
            seguridad.GuardarLicencia("PELBE-0001");
            Assert.Equal(ResultTestSistema.LicenciaNoValida, test.Ejecutar());
        }
    }
}
