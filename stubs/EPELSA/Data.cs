// Stand-in for the scale maker's SDK: the data the scale reports and records.
using System;

namespace EPELSA
{
    /// <summary>
    /// One reading of the scale's display. A reading is enabled and connected unless the scale
    /// says otherwise.
    /// </summary>
    public class DisplayInfo
    {
        public DisplayInfo()
        {
            Flags = new DisplayFlags();
            Description = "";
            IsEnabled = true;
            IsConnected = true;
        }

        public DisplayFlags Flags { get; set; }
        public decimal Price { get; set; }
        public decimal Import { get; set; }
        public decimal Weight { get; set; }
        public decimal Units { get; set; }
        public decimal Tara { get; set; }
        public string Description { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsInService { get; set; }
        public bool IsItemFixed { get; set; }
        public bool IsConnected { get; set; }
    }

    public class DisplayFlags
    {
        public bool HayAccionEnProgreso { get; set; }
        public bool HayPesoCero { get; set; }
        public bool HayPesoEstable { get; set; }
        public bool HayTara { get; set; }
        public bool IsModoAltaResolucion { get; set; }
        public bool IsProductoNoPesado { get; set; }
        public bool IsTaraFija { get; set; }
        public bool IsTaraNumerica { get; set; }
    }

    /// <summary>
    /// The item set on the scale. IdItem -1 means no item, and 0 is the free-price line that the
    /// sale model sends as "Others", so only a catalogue item (IdItem above 0) counts as assigned.
    /// </summary>
    public class ItemScale
    {
        public ItemScale()
        {
            Clear();
        }

        public int IdItem { get; set; }
        public string Description { get; set; }
        public bool IsPrice100g { get; set; }
        public int Price { get; set; }
        public int Units { get; set; }
        public SaleType SaleType { get; set; }

        public bool IsAssigned
        {
            get { return IdItem > 0; }
        }

        public void Clear()
        {
            IdItem = -1;
            Description = "";
            IsPrice100g = false;
            Price = 0;
            Units = 0;
            SaleType = SaleType.Weighed;
        }
    }

    public class FirmwareInfo
    {
        public string FirmwareVersion { get; set; }
        public DateTime FirmwareDate { get; set; }
        public string LastAccessPassword { get; set; }
        public DateTime LastAccessDate { get; set; }
        public int AccessCount { get; set; }
    }

    /// <summary>
    /// One sale recorded by the scale. TransactionService stores it in the ScaleTransaction table.
    /// </summary>
    public class Transaction
    {
        public long IdTransaction { get; set; }
        public int IdItem { get; set; }
        public int IdSeller { get; set; }
        public DateTime Date { get; set; }
        public decimal Price { get; set; }
        public decimal Units { get; set; }
        public decimal Weight { get; set; }
        public decimal Tare { get; set; }
        public decimal Import { get; set; }
        public bool IsReturn { get; set; }
    }
}
