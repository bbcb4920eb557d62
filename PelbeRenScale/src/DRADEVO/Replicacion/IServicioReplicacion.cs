using System.ServiceModel;
using DrabeDex;

namespace DRADEVO.Replicacion
{
    /// <summary>
    /// What a sales terminal sends to the back-office's listener: one closed document with its
    /// lines, as the scale program's DocumentService reads and writes it.
    /// </summary>
    [ServiceContract]
    public interface IServicioReplicacion
    {
        [OperationContract]
        void GuardarDocumento(Document documento);
    }
}
