/*
 * Declares handler delegates for data entry, device errors and finished tests; IDispositivo raises
 * the latter two.
 */
namespace Informes
{
    public delegate void EntradaDatosEventHandler(object sender, EntradaDatosEventArgs e);

    public delegate void ErrorDispositivoEventHandler(object sender, ErrorDispositivoEventArgs e);

    public delegate void TestFinalizadoEventHandler(object sender, TestFinalizadoEventArgs e);
}
