namespace Informes
{
    /// <summary>
    /// Filter of a report source. It declares no members; each source defines its own.
    /// </summary>
    public interface IFiltroInforme
    {
    }
}
