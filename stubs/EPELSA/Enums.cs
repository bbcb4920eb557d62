// Stand-in for the scale maker's SDK: the enumerations its callers use.
namespace EPELSA
{
    /// <summary>
    /// Errors a scale command reports. ResultFunction.ErrorMessage gives the text of each.
    /// </summary>
    public enum TypeScaleError
    {
        None,
        Comunicacion_Desactivada,
        Clave_Incorrecta,
        Clave_Errónea,
        Tara_Ya_Existe,
        No_Se_Puede_Quitar_Tara_No_Existe,
        No_Se_Puede_Quitar_Tara_Peso_Mayor_0,
        Tara_Fija,
        ErrorComunicacionServidor,
        ErrorTransactionServidor,
        PesoMenorQueMinimoPesoVenta,
        PrecioNoFijado,
        Peso_Obligatorio,
        ErrorPasswordNoCoincidente,
        ErrorPasswordNoCalibracion,
        ErrPersistenciaNoActivada
    }

    /// <summary>
    /// How an item is sold. The catalogue writes PesoFijo for weighed items and Unidad for unit
    /// items, and the sale model compares with UnitsSale: each is another name of the same value.
    /// </summary>
    public enum SaleType
    {
        Weighed = 0,
        PesoFijo = Weighed,
        NoWeighed = 1,
        UnitsSale = NoWeighed,
        Unidad = NoWeighed,
        NotWeighedWeight = 2
    }

    /// <summary>
    /// Parts of the display a click or a selection refers to.
    /// </summary>
    public enum DisplayPart
    {
        None,
        Price,
        Weight,
        Total,
        Description,
        Items
    }

    public enum TypeBeep
    {
        Short,
        Long
    }

    public enum TypeMemoryRemove
    {
        Items,
        Transactions
    }
}
