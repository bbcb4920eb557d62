/*
 * Declares the contracts shared by the reporting code: devices with tests and configuration,
 * currency formatting, scrolling, report data sources, default field templates and report viewers.
 * A report source combines data with a filter and a field-name mapping, and a viewer holds an
 * Informe that it can show or refresh.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Informes
{
    public interface IDispositivo
    {
        long Id { get; set; }
        string Name { get; set; }
        /// <summary>
        /// Tipo and Interfaz are declared as int, so any enum value stored in them needs an
        /// explicit cast.
        /// </summary>
        int Tipo { get; set; }
        long IdModelo { get; set; }
        BitmapImage Imagen { get; }
        bool IsInitialized { get; }
        int Interfaz { get; set; }
        /// <summary>
        /// Parameters are keyed by int and held as object, so readers must cast each value to its
        /// expected type.
        /// </summary>
        Dictionary<int, object> Parametros { get; set; }
        void IniciarTest();
        void DetenerTest();
        void Configurar();
        /// <summary>
        /// Devices report failures and test completion through these events, since IniciarTest and
        /// DetenerTest return nothing.
        /// </summary>
        event ErrorDispositivoEventHandler OnError;
        event TestFinalizadoEventHandler OnTestFinalizado;
    }

    public interface IMappingCamposInforme
    {
        string GetNombreCampo(string key);
    }

    public interface IMoneda
    {
        bool InicialesDelante { get; set; }
        short Decimales { get; set; }
        string Iniciales { get; set; }
        string GetMascara();
        string GetMascara(bool mostrarSeparadorMiles);
        string FormatearImporte(decimal importe, bool mostrarSeparadorMiles, bool mostrarInicialesMoneda);
    }

    public interface IScrollControl
    {
        double IncrementoScroll { get; set; }
        void ScrollArriba();
        void ScrollAbajo();
        void ScrollTop();
    }

    public interface ISourceInforme
    {
        IEnumerable<object> Data { get; set; }
        IFiltroInforme Filtro { get; set; }
        IMappingCamposInforme Mappings { get; set; }
    }

    public interface ITemplatesCamposDefecto
    {
        ControlTemplate GetHeaderTemplate(FormatoCampo formatoCampo);
        ControlTemplate GetFooterTemplate(FormatoCampo formatoCampo);
        ControlTemplate GetTemplateCampoString { get; }
        ControlTemplate GetTemplateCampoFecha { get; }
        ControlTemplate GetTemplateCampoDecimal { get; }
        ControlTemplate GetTemplateCampoEntero { get; }
        ControlTemplate GetTemplateCampoCurrency { get; }
        ControlTemplate GetTemplateCampoBarraPorcentaje { get; }
        ControlTemplate GetTemplateCampoAcumulado { get; }
    }

    public interface IVisualizadorInforme
    {
        Informe Informe { get; set; }
        void Visualizar(Informe informeTexto);
        void Refrescar();
    }
}
