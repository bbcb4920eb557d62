using System;
using System.Data;

namespace DRADEVO.Base
{
    public interface IModule
    {
        void Close(object result);

        event ClosedEventHandler OnClosed;
    }

    public interface IModuleManager
    {
        IModule CurrentModule { get; set; }

        void Start();
    }

    public interface ILocalConnectionFactory
    {
        IDbConnection GetConnection();
    }

    /// <summary>
    /// The module back-office asks for when it closes; None ends the application.
    /// </summary>
    public enum TypeModule
    {
        ConsultaVentas,
        Estadistica,
        Configuracion,
        None
    }
}
