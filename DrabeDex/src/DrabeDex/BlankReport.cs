namespace DrabeDex
{
    /// <summary>
    /// An empty report: printing it feeds one blank label on the packing printer. It is the
    /// printer library's test report under the name MainWindow uses.
    /// </summary>
    public class BlankReport : Informes.InformeTest
    {
    }
}
