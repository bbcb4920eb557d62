using DrabeDex;
using Xunit;

namespace Tests.Data
{
    /// <summary>The network region's server test when nothing listens at the address.</summary>
    public class ServerTestTests
    {
        [Fact]
        public void UnreachableServerFailsTheTest()
        {
            // Port 1 of this machine: nothing listens there.
            TipoErrorSQL result = new ModelTestConexionSQL().TestServerConnection("127.0.0.1,1", "sa", "ScalePos.2026");

            Assert.NotEqual(TipoErrorSQL.SinError, result);
        }
    }
}
