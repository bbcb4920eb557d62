/*
 * Presents a scale's settings to a view as bindable properties and converts them to and from the
 * numeric codes stored in ScaleConfiguration and IConfiguration. SetConfiguration reads those
 * codes and fills the properties through the private XToString helpers. RetrieveConfiguration
 * parses the properties back through the matching StringToX helpers and writes the codes out. Most
 * settings travel as display text, so a round trip only works when the text matches exactly what
 * the ToString side produced. Text that is not recognised falls back to code 0, or to one step for
 * the division settings.
 */
using EPELSA;
using System;

namespace DrabeDex
{
    /// <summary>
    /// Class to set and get the properties needed by the view
    /// </summary>
    public class ConfigVisualization : NotifyPropertyClass
    {        
        /// <summary>
        /// Each backing field pairs with a public property. Its setter stores the value and then
        /// calls SendPropertyChanged with the property's name, so a bound view sees every
        /// assignment, including those made by SetConfiguration. DecimalPoints and the two currency
        /// settings are copied across unchanged. The string properties hold the display text made
        /// by the converters below.
        /// </summary>
        private int decimalPoints;

        public int DecimalPoints
        {
            get { return decimalPoints; }
            set { decimalPoints = value; SendPropertyChanged("DecimalPoints"); }
        }

        private string currencyInitials;

        public string CurrencyInitials
        {
            get { return currencyInitials; }
            set { currencyInitials = value; SendPropertyChanged("CurrencyInitials"); }
        }

        private bool currencyInitialsBefore;

        public bool CurrencyInitialsBefore
        {
            get { return currencyInitialsBefore; }
            set { currencyInitialsBefore = value; SendPropertyChanged("CurrencyInitialsBefore"); }
        }
        
        /// <summary>
        /// Holds one of the three texts from CellGainToString. RetrieveConfiguration parses it back
        /// by exact text match, so any other text is written out as code 0.
        /// </summary>
        private string cellGain;

        public string CellGain
        {
            get { return cellGain; }
            set { cellGain = value; SendPropertyChanged("CellGain"); }
        }

        private string capacity;

        public string Capacity
        {
            get { return capacity; }
            set { capacity = value; SendPropertyChanged("Capacity"); }
        }

        private string model;

        public string Model
        {
            get { return model; }
            set { model = value; SendPropertyChanged("Model"); }
        }

        /// <summary>
        /// InitialZero and KeyZero hold a whole number followed by "%"; for example, code 15 is
        /// shown as "15%". StringToZero must be able to parse what is left once the sign is
        /// removed.
        /// </summary>
        private string initialZero;

        public string InitialZero
        {
            get { return initialZero; }
            set { initialZero = value; SendPropertyChanged("InitialZero"); }
        }

        private string keyZero;

        public string KeyZero
        {
            get { return keyZero; }
            set { keyZero = value; SendPropertyChanged("KeyZero"); }
        }

        /// <summary>
        /// FollowingZeroDivisions and StabilityDivisions are converted with factor 5, and
        /// FollowingZeroTime with factor 20, in DivsToString and StringToDivs.
        /// </summary>
        private string followingZeroDivisions;

        public string FollowingZeroDivisions
        {
            get { return followingZeroDivisions; }
            set { followingZeroDivisions = value; SendPropertyChanged("FollowingZeroDivisions"); }
        }
        private string followingZeroTime;
        public string FollowingZeroTime
        {
            get { return followingZeroTime; }
            set { followingZeroTime = value; SendPropertyChanged("FollowingZeroTime"); }
        }

        private string stabilityDivisions;

        public string StabilityDivisions
        {
            get { return stabilityDivisions; }
            set { stabilityDivisions = value; SendPropertyChanged("StabilityDivisions"); }
        }

        /// <summary>
        /// Holds the text from ModeSoldToString. IsModeSoldActivated below ties this text to an
        /// on/off switch.
        /// </summary>
        private string modeSold;

        public string ModeSold
        {
            get { return modeSold; }
            set { modeSold = value; SendPropertyChanged("ModeSold"); }
        }

        private string cellSampleRate;

        public string CellSampleRate
        {
            get { return cellSampleRate; }
            set { cellSampleRate = value; SendPropertyChanged("CellSampleRate"); }
        }

        /// <summary>
        /// These four flags come from ScaleConfiguration codes in which only exactly 1 means true.
        /// They are written back as 1 or 0, so a stored code of 2 comes back as 0 after a round
        /// trip.
        /// </summary>
        private bool isCurrencyRoundTo5;

        public bool IsCurrencyRoundTo5
        {
            get { return isCurrencyRoundTo5; }
            set { isCurrencyRoundTo5 = value; SendPropertyChanged("IsCurrencyRoundTo5"); }
        }

        private bool isBeepAfeterSaleActivated;

        public bool IsBeepAfeterSaleActivated
        {
            get { return isBeepAfeterSaleActivated; }
            set { isBeepAfeterSaleActivated = value; SendPropertyChanged("IsBeepAfeterSaleActivated"); }
        }

        private bool canDeleteItemAfterSale;

        public bool CanDeleteItemAfterSale
        {
            get { return canDeleteItemAfterSale; }
            set { canDeleteItemAfterSale = value; SendPropertyChanged("CanDeleteItemAfterSale"); }
        }

        private bool isModeSoldActivated;

        public bool IsModeSoldActivated
        {
            get { return isModeSoldActivated; }
            set 
            { 
                // Turning the switch off resets ModeSold to the code-0 text before the switch's
                // own change is announced, so RetrieveConfiguration then writes code 0. Turning
                // the switch on leaves ModeSold as it was.
                isModeSoldActivated = value;
                if (!value)
                    this.ModeSold = this.ModeSoldToString(0);
                SendPropertyChanged("IsModeSoldActivated"); 
            }
        }
        
        /// <summary>
        /// Maps a capacity code from 0 to 9 to its display text. Any other code gets the same text
        /// as code 0, so it is written back as 0.
        /// </summary>
        private string CapacityToString(int index)
        {
            switch (index)
            {
                case 0:
                    return "6 kg / 2 g";
                case 1:
                    return "15 kg / 5 g";
                case 2:
                    return "30 kg / 10 g";
                case 3:
                    return "6-15 kg / 2-5 g";
                case 4:
                    return "15-30 kg / 5-10 g";
                case 5:
                    return "12 kg / 2 g";
                case 6:
                    return "30 kg / 5 g";
                case 7:
                    return "3 kg / 1 g";
                case 8:
                    return "6 kg / 1 g";
                case 9:
                    return "3-6 kg / 1-2 g";
                default:
                    return "6 kg / 2 g";
            }
        }

        /// <summary>
        /// Inverse of CapacityToString, by exact, case-sensitive text match. Any other text,
        /// including null, returns 0.
        /// </summary>
        private int StringToCapacity(string capacity)
        {
            switch (capacity)
            {
                case "6 kg / 2 g":
                    return 0;
                case "15 kg / 5 g":
                    return 1;
                case "30 kg / 10 g":
                    return 2;
                case "6-15 kg / 2-5 g":
                    return 3;
                case "15-30 kg / 5-10 g":
                    return 4;
                case "12 kg / 2 g":
                    return 5;
                case "30 kg / 5 g":
                    return 6;
                case "3 kg / 1 g":
                    return 7;
                case "6 kg / 1 g":
                    return 8;
                case "3-6 kg / 1-2 g":
                    return 9;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Maps gain codes 0 to 2 to fixed text. Unknown codes show the code-0 text.
        /// </summary>
        private string CellGainToString(int index)
        {
            switch (index)
            {
                case 0:
                    return "0.75";
                case 1:
                    return "1.00";
                case 2:
                    return "1.50";
                default:
                    return "0.75";
            }
        }

        private int StringToCellGain(string cellGain)
        {
            switch (cellGain)
            {
                case "0.75":
                    return 0;
                case "1.00":
                    return 1;
                case "1.50":
                    return 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The model text comes from Strings.Get, so StringToModel compares against the same
        /// lookup. Any text other than the "sHanging" result, including the bench text, maps to 0.
        /// </summary>
        private string ModelToString(int index)
        {
            switch (index)
            {
                case 0:
                    return Strings.Get("sBench");
                case 1:
                    return Strings.Get("sHanging");
                default:
                    return Strings.Get("sBench");
            }
        }

        private int StringToModel(string model)
        {
            if(model == Strings.Get("sHanging"))
                return 1;
            return 0;
        }

        /// <summary>
        /// Codes 0 to 3 become a number plus the text from Strings.Get; code 2 uses the "sSegundo"
        /// key and the others use "sSegundos". Codes outside 0 to 3 give an empty string, which
        /// StringToModeSold reads back as 0.
        /// </summary>
        private string ModeSoldToString(int index)
        {
            switch (index)
            {
                case 0: 
                    return string.Format("0 {0}"  , EPELSA.Strings.Get("sSegundos"));
                case 1:
                    return string.Format("0.5 {0}", EPELSA.Strings.Get("sSegundos"));
                case 2:
                    return string.Format("1 {0}", EPELSA.Strings.Get("sSegundo"));
                case 3:
                    return string.Format("1.5 {0}", EPELSA.Strings.Get("sSegundos"));
                default: 
                    return "";
            }
        }

        private int StringToModeSold(string modeSold)
        {
            // modeSold is dereferenced directly, so it must not be null here. Each comparison
            // rebuilds its text the same way ModeSoldToString does, so the two methods must change
            // together.
            if (modeSold.Equals(string.Format("0 {0}", Strings.Get("sSegundos"))))
                return 0;
            if (modeSold.Equals(string.Format("0.5 {0}", Strings.Get("sSegundos"))))
                return 1;
            if (modeSold.Equals(string.Format("1 {0}", Strings.Get("sSegundo"))))
                return 2;
            if (modeSold.Equals(string.Format("1.5 {0}", Strings.Get("sSegundos"))))
                return 3;
           return 0;
        }

        private string ZeroToString(int index)
        {
            return index.ToString()+ "%";
        }

        private int StringToZero(string zero)
        {
            // Strips the sign and surrounding spaces; for example, "15 %" becomes "15" and then
            // 15. int.Parse throws if what remains is not an integer, such as an empty string.
            string value = zero.Replace("%", "").Trim();
            return int.Parse(value);
        }

        /// <summary>
        /// Codes 0 to 3 map to fixed text. Any other code gives "", which StringToCellSampleRate
        /// reads back as 0.
        /// </summary>
        private string CellSampleRateToString(int index)
        {
            switch (index)
            {
                case 0:
                    return "20c/s - 100";
                case 1 :
                    return "10c/s - 200";
                case 2 :
                    return "10c/s - 100";
                case 3:
                    return "5c/s - 200";
                default :
                    return "";
            }
        }

        private int StringToCellSampleRate(string cellSampleRate)
        {
            switch (cellSampleRate)
            {
                case "20c/s - 100":
                    return 0;
                case "10c/s - 200":
                    return 1;
                case "10c/s - 100":
                    return 2;
                case "5c/s - 200":
                    return 3;
                default:
                    return 0;
            }
        }

        private string DivsToString(int divisions, int factor)
        {
            // Uses integer division. For example, 15 / 5 = 3 gives "1.5", and 40 / 20 = 2 gives
            // "1.0". A non-multiple loses its remainder: 17 / 5 = 3 also gives "1.5" and is
            // written back as 15. Zero steps, negative steps or more than six steps give "".
            int steps = divisions / factor;
            switch (steps)
            {
                case 1:
                    return ("0.5");
                case 2:
                    return ("1.0");
                case 3:
                    return ("1.5");
                case 4:
                    return ("2.0");
                case 5:
                    return ("2.5");
                case 6:
                    return ("3.0");
                default:
                    return "";                
            }
        }

        private int StringToDivs(string divisions, int factor)
        {
            // Multiplies the step number by factor; for example, "1.5" with factor 5 gives 15.
            // Unknown or empty text gives one step, so a "" from DivsToString comes back as
            // factor.
            switch (divisions)
            {
                case "0.5":
                    return factor;
                case "1.0":
                    return 2*factor;
                case "1.5":
                    return 3*factor;
                case "2.0":
                    return 4*factor;
                case "2.5":
                    return 5*factor;
                case "3.0":
                    return 6*factor;
                default:
                    return factor;
            }
        }

        /// <summary>
        /// Fills every property from the stored codes, and each assignment raises its change
        /// notification. A ModeSold code of 0 leaves the switch off. Codes 1 to 3 turn it on with
        /// that code's text. A code above 3 turns it on with empty text. A negative code leaves it
        /// off, and its setter then replaces the empty text with the code-0 text.
        /// </summary>
        public void SetConfiguration(ScaleConfiguration scaleConfig, IConfiguration commonConfig)
        {
            this.DecimalPoints = scaleConfig.DecimalPoint;
            this.CurrencyInitials = commonConfig.CurrencyInitials;
            this.CurrencyInitialsBefore = commonConfig.CurrencyInitialsBefore;
            this.CellGain = CellGainToString(scaleConfig.CellGain);
            this.Capacity = CapacityToString(scaleConfig.Capacity);
            this.Model = ModelToString(scaleConfig.Model);
            this.InitialZero = ZeroToString(scaleConfig.InitialZero);
            this.KeyZero = ZeroToString(scaleConfig.KeyZero);
            this.FollowingZeroDivisions = DivsToString(scaleConfig.DivsZFollow, 5);
            this.FollowingZeroTime = DivsToString(scaleConfig.TimeZeroFollow, 20);
            this.StabilityDivisions = DivsToString(scaleConfig.DivsStability, 5);
            this.IsCurrencyRoundTo5 = (scaleConfig.CurrencyRounding == 1);
            this.IsBeepAfeterSaleActivated = (scaleConfig.BeepWhenSelling == 1);
            this.CanDeleteItemAfterSale = (scaleConfig.ClearAfterSell == 1);
            this.ModeSold = ModeSoldToString(scaleConfig.ModeSold);
            this.IsModeSoldActivated = scaleConfig.ModeSold >= 1;
            this.CellSampleRate = CellSampleRateToString(scaleConfig.CellSampleRate);
        }

        /// <summary>
        /// Writes every property back as codes. Capacity is stored in both objects. CurrencyScale
        /// has no property of its own and is derived from CurrencyInitials. ModeSold is parsed from
        /// its text, which is the code-0 text whenever the switch was turned off.
        /// </summary>
        public void RetrieveConfiguration(ScaleConfiguration scaleConfig, IConfiguration commonConfig)
        {
            scaleConfig.DecimalPoint = this.DecimalPoints;
            commonConfig.CurrencyInitials = this.CurrencyInitials;
            commonConfig.CurrencyInitialsBefore = this.CurrencyInitialsBefore;
            commonConfig.Capacity = StringToCapacity(this.Capacity);
            scaleConfig.CellGain = StringToCellGain(this.CellGain);
            scaleConfig.Capacity = StringToCapacity(this.Capacity);
            scaleConfig.CurrencyScale = GetCurrencyScale(this.CurrencyInitials);
            scaleConfig.Model = StringToModel(this.Model);
            scaleConfig.InitialZero = StringToZero(this.InitialZero);        
            scaleConfig.KeyZero = StringToZero(this.KeyZero);
            scaleConfig.DivsZFollow = StringToDivs(this.FollowingZeroDivisions, 5);
            scaleConfig.TimeZeroFollow = StringToDivs(this.FollowingZeroTime, 20);
            scaleConfig.DivsStability = StringToDivs(this.StabilityDivisions, 5);
            scaleConfig.CellSampleRate = StringToCellSampleRate(this.CellSampleRate);
            scaleConfig.CurrencyRounding = (this.IsCurrencyRoundTo5) ? 1 : 0;
            scaleConfig.BeepWhenSelling = (this.IsBeepAfeterSaleActivated) ? 1 : 0;
            scaleConfig.ClearAfterSell = (this.CanDeleteItemAfterSale) ? 1 : 0;
            scaleConfig.ModeSold = StringToModeSold(this.ModeSold);             
        }

        /// <summary>
        /// Returns 0 only when the lowercased initials equal "€". Anything else, including null or
        /// empty initials, returns 1.
        /// </summary>
        private int GetCurrencyScale(string initials)
        {
            int currencyScale = 0;
            if (!string.IsNullOrEmpty(initials) && initials.ToLower().Equals("€"))
            {
                currencyScale = 0;
            }
            else
            {
                currencyScale = 1;
            }
            return currencyScale;
        }
    }
}
