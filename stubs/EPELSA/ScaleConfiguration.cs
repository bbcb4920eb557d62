// Stand-in for the scale maker's SDK: the parameters stored in the scale.
namespace EPELSA
{
    public class ScaleConfiguration
    {
        /// <summary>
        /// The smallest division, in grams, of each capacity index (the same order as the
        /// capacities the configuration screen lists: 6 kg / 2 g, 15 kg / 5 g, ...).
        /// </summary>
        private static readonly int[] Divisions = { 2, 5, 10, 2, 5, 2, 5, 1, 1, 1 };

        private string bauds = "";

        public ScaleConfiguration()
        {
            DecimalPoint = 2;
        }

        public int BeepWhenSelling { get; set; }
        public int Capacity { get; set; }
        public int CellGain { get; set; }
        public int CellSampleRate { get; set; }
        public int ClearAfterSell { get; set; }
        public int CurrencyPosition { get; set; }
        public int CurrencyRounding { get; set; }
        public int CurrencyScale { get; set; }
        public int DecimalPoint { get; set; }
        public int DivsStability { get; set; }
        public int DivsZFollow { get; set; }
        public int InitialZero { get; set; }
        public int KeyZero { get; set; }
        public int ModeSold { get; set; }
        public int Model { get; set; }
        public int SpecIndicOffOn { get; set; }
        public int TimeZeroFollow { get; set; }
        public uint IPAdress { get; set; }
        public string MACAdress { get; set; }

        public string GetBauds()
        {
            return bauds;
        }

        public void SetBauds(string value)
        {
            bauds = value ?? "";
        }

        /// <summary>
        /// The least weight, in grams, that may be sold: 20 divisions of the capacity's smallest
        /// division (an unknown capacity uses the first).
        /// </summary>
        public int GetMinimumWeight()
        {
            int index = Capacity >= 0 && Capacity < Divisions.Length ? Capacity : 0;
            return 20 * Divisions[index];
        }

        public ScaleConfiguration Clone()
        {
            return (ScaleConfiguration)MemberwiseClone();
        }
    }
}
