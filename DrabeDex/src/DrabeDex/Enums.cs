/*
 * Declares the value sets for configuration commands, data-service and SQL error kinds, document
 * and sale message kinds, password-entry states, keyboard input kinds, arrow positions, screen
 * regions, text-box content kinds and list layouts. No member has an explicit value, so each
 * member's number is its position starting at 0, and the first member is the default of its type.
 */
using System;

namespace DrabeDex
{
    public enum ConfigCommandsType
    {
        none,
        Decimals,
        Currency,
        CellGain,
        Capacity,
        Model,
        InitialZero,
        KeyZero,
        SoldMode,
        CellSampleRate,
        FollowingZeroDivisions,
        TimeZeroFollow,
        StabilityDivisions
    }

    public enum DataServiceExceptionType
    {
        ConnectionNotAvailable,
        InsertFailed,
        GenericException
    }

    public enum DocumentMessageType
    {
        ConnectionOffLine,
        PrinterNotConfigured,
        PrinterOffLine,
        PrinterOutOfPaper,
        PrinterOK,
        Error
    }

    /// <summary>
    /// RegionPassword moves through WaitingPassword, then WaitingKey on a good password, then
    /// UnLocked on a good key, with OnError during failures; None is the starting value, and
    /// Canceled is only sent in notifications, never assigned to Estado.
    /// </summary>
    public enum EstadoEntradaPassword
    {
        None,
        WaitingPassword,
        WaitingKey,
        OnError,
        UnLocked,
        Canceled
    }

    /// <summary>
    /// RegionPassword receives these through HandleKeyboardInput and only reacts to three of them.
    /// </summary>
    public enum KeyboardInputType
    {
        TextChanged,
        Intro,
        Delete,
        Escape,
        Plus,
        Minus,
        Clear,
        Price,
        Fix
    }

    public enum PosicionFlecha
    {
        None,
        ArribaIzda,
        ArribaCentro,
        ArribaDcha,
        IzdaArriba,
        IzdaCentro,
        IzdaAbajo,
        AbajoIzda,
        AbajoCentro,
        AbajoDcha,
        DchaArriba,
        DchaCentro,
        DchaAbajo
    }

    public enum RegionType
    {
        MainMenu,
        Configuration,
        NetworkConfig,
        SpecialOptions,
        Documents,
        PopupPassword,
        Sale,
        Packing
    }

    public enum SaleMessageType
    {
        OnlyLocalConnection,
        ServerConnection,
        ConnectionLost,
        ConnectionAvailable,
        SellerNotSelected,
        DocumentWithoutLines,
        Error
    }

    /// <summary>
    /// SinError is first, so a variable of this type that was never assigned reads as no error.
    /// </summary>
    public enum TipoErrorSQL
    {
        SinError,
        ErrorConexion,
        NombreBaseDatosNoValido,
        LaBaseDatosYaExiste,
        NoHayPermisoCreacion,
        NoExistePathFicheroDatos,
        NombreFicheroDatosYaExiste,
        NombreFicheroDatosNoValido,
        ErrorIdentificacionBaseDatos,
        NoHayPermisoAccesoFicheroDatos,
        PrimaryKeyDuplicada,
        PoolConexionesSobrepasado,
        BaseDatosNoExiste,
        LoginAsignadoOtroUsuario,
        ServidorIncompatible,
        ServidorLocalNoEncontrado,
        ErrorNoDefinido
    }

    public enum enumTipoContenidoLabeledTextBox
    {
        Alfanumerico,
        Password,
        Entero,
        EnteroConSigno,
        Decimal,
        DecimalConSigno
    }

    public enum enumTipoListBoxViewer
    {
        WrapPanel,
        StackPanelHorizontal,
        StackPanelVertical
    }
}
