/*
 * Declares the value sets for barcode kinds, port state and activity, printer activity, device
 * interfaces and types, image scaling, band kinds, field styles and formatting, row and footer
 * layouts, and report kinds. Only enumTipoDispositivo sets explicit values; the others number from
 * 0 in declaration order.
 */
namespace Informes
{
    public enum TipoCodigoBarras
    {
        EAN13,
        CODE39,
        CODE128,
        /// <summary>
        /// NONE is last, so it is not the default; an unassigned value of this type is EAN13.
        /// </summary>
        NONE
    }

    public enum enumEstadoPuerto
    {
        Cerrado,
        Abierto
    }

    public enum enumEstiloCampo
    {
        Normal,
        Titulo,
        Subtitulo,
        Grande,
        Resaltado,
        Subrayado,
        Pequeno,
        PequenoResaltado
    }

    public enum enumInterfazDispositivo
    {
        NoAsignado,
        Serie,
        Paralelo,
        Usb,
        Teclado,
        Telefonico,
        Red,
        WinSpool,
        Memoria,
        Software
    }

    public enum enumProcesoImpresora
    {
        Esperando,
        EnviandoLogo,
        ComprobandoEstado
    }

    public enum enumProcesoPuerto
    {
        Esperando,
        Leyendo,
        Escribiendo
    }

    public enum enumSizeImagen
    {
        Normal,
        DoubleWidth,
        DoubleHeight,
        Quadruple
    }

    public enum enumTipoBanda
    {
        Fija,
        Detalle
    }

    /// <summary>
    /// The non-zero members carry explicit values, so casting to int yields those numbers rather
    /// than positions, and NoDefinido is the type's default.
    /// </summary>
    public enum enumTipoDispositivo
    {
        NoDefinido = 0,
        ImpresoraTiquets = 451,
        Display = 452,
        Scanner = 453,
        Cajon = 454,
        Tef = 455,
        PinPad = 456,
        FiscalPrinter = 457,
        ImpresoraFacturas = 458
    }

    public enum enumTipoFormateo
    {
        None,
        Importe,
        Porcentaje,
        Unidades
    }

    public enum enumTipoFormatoCampo
    {
        Etiqueta,
        Campo
    }

    public enum enumTipoFormatoFila
    {
        Normal,
        EnBlanco,
        Separacion,
        Imagen,
        SeparacionGuiones
    }

    public enum enumTipoInformeTexto
    {
        Tiquet,
        Abono,
        Factura,
        Z
    }

    public enum enumTipoPieCampo
    {
        SinPie,
        Etiqueta,
        EtiquetaSinFondo,
        Sumatorio
    }
}
