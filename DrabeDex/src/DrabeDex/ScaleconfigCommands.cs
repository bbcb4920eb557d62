/*
 * Supplies the option lists for scale configuration settings as a ListaComandos of Comando
 * entries. SetCommands picks a setting type, clears the list and refills it with that setting's
 * options, each pairing an integer id with display text; some texts come from the localized
 * Strings table. The ids are constants grouped per setting, and the groups reuse the same small
 * values, so an id only has meaning together with CurrentType. The list is rebuilt on every call,
 * so options never carry over between calls.
 */
using EPELSA;

namespace DrabeDex
{
    public class ScaleconfigCommands : ListaComandos
    {
        /// <summary>
        /// Starts empty; the list holds nothing until SetCommands is called.
        /// </summary>
        public ScaleconfigCommands()
            : base()
        { }

        /// <summary>
        /// The setting type of the current list contents, recorded before the list is filled.
        /// </summary>
        public ConfigCommandsType CurrentType { get; set; }

        public void SetCommands(ConfigCommandsType cmdType)
        {
            CurrentType = cmdType;
            // Clearing first keeps options of the previous type from mixing with the new ones.
            this.Clear();
            // A type with no case, or a value outside the enum, leaves the list empty while
            // CurrentType still changes.
            switch (cmdType)
            {
                case ConfigCommandsType.Decimals:
                    SetDecimalCommands();
                    break;

                case ConfigCommandsType.CellGain:
                    SetCellGainCommands();
                    break;

                case ConfigCommandsType.Capacity:
                    SetCapacityCommands();
                    break;

                case ConfigCommandsType.Model:
                    SetModelCommands();
                    break;

                // Both zero settings offer the same 2 % and 10 % choices.
                case ConfigCommandsType.InitialZero:
                case ConfigCommandsType.KeyZero:
                    SetZeroCommands();
                    break;

                case ConfigCommandsType.Currency:
                    SetCurrencyCommands();
                    break;

                case ConfigCommandsType.SoldMode:
                    SetSoldModeCommands();
                    break;

                case ConfigCommandsType.CellSampleRate:
                    SetCellSampleRateCommands();
                    break;
                case ConfigCommandsType.FollowingZeroDivisions:
                    SetFollowingZeroDivisionsCommands();
                    break;

                case ConfigCommandsType.TimeZeroFollow:
                    SetTimeZeroFollowCommands();
                    break;

                case ConfigCommandsType.StabilityDivisions:
                    SetStabilityDivisionsCommands();
                    break;
            }
        }

        #region Strings Comandos

        #region Decimals
	    /// <summary>
	    /// Decimal ids equal the digit count, so id 2 means two decimals and also matches its list
	    /// position.
	    /// </summary>
	    public const int CMD_DECIMALS_ZERO = 0;
        public const int CMD_DECIMALS_ONE = 1;
        public const int CMD_DECIMALS_TWO = 2;
        public const int CMD_DECIMALS_THREE = 3;

        /// <summary>
        /// Each Set*Commands method only adds; SetCommands does the clearing, so calling one
        /// directly appends to whatever is already listed.
        /// </summary>
        private void SetDecimalCommands()
        {
            Add(new Comando(CMD_DECIMALS_ZERO, "0 decimals"));
            Add(new Comando(CMD_DECIMALS_ONE,"1 decimal"));
            Add(new Comando(CMD_DECIMALS_TWO, "2 decimals"));
            Add(new Comando(CMD_DECIMALS_THREE, "3 decimals"));
        }

        #endregion

        #region CellGain
        /// <summary>
        /// Gain ids 0 to 2 map to the factors 0.75, 1.00 and 1.50 shown in the texts.
        /// </summary>
        public const int CMD_CELLGAIN_075 = 0;
        public const int CMD_CELLGAIN_100 = 1;
        public const int CMD_CELLGAIN_150 = 2;

        private void SetCellGainCommands()
        {
            Add(new Comando(CMD_CELLGAIN_075, "0.75"));
            Add(new Comando(CMD_CELLGAIN_100, "1.00"));
            Add(new Comando(CMD_CELLGAIN_150, "1.50"));
        }

        #endregion

        #region Capacity
        /// <summary>
        /// Capacity ids 0 to 9 are listed in id order; each text gives a load and a step, with
        /// dash-separated pairs in ids 3, 4 and 9.
        /// </summary>
        public const int CMD_CAPACITY_0 = 0;
        public const int CMD_CAPACITY_1 = 1;
        public const int CMD_CAPACITY_2 = 2;
        public const int CMD_CAPACITY_3 = 3;
        public const int CMD_CAPACITY_4 = 4;
        public const int CMD_CAPACITY_5 = 5;
        public const int CMD_CAPACITY_6 = 6;
        public const int CMD_CAPACITY_7 = 7;
        public const int CMD_CAPACITY_8 = 8;
        public const int CMD_CAPACITY_9 = 9;

        private void SetCapacityCommands()
        {
            Add(new Comando(CMD_CAPACITY_0, "6 kg / 2 g"));
            Add(new Comando(CMD_CAPACITY_1, "15 kg / 5 g"));
            Add(new Comando(CMD_CAPACITY_2, "30 kg / 10 g"));
            Add(new Comando(CMD_CAPACITY_3, "6-15 kg / 2-5 g"));
            Add(new Comando(CMD_CAPACITY_4, "15-30 kg / 5-10 g"));
            Add(new Comando(CMD_CAPACITY_5, "12 kg / 2 g"));
            Add(new Comando(CMD_CAPACITY_6, "30 kg / 5 g"));
            Add(new Comando(CMD_CAPACITY_7, "3 kg / 1 g"));
            Add(new Comando(CMD_CAPACITY_8, "6 kg / 1 g"));
            Add(new Comando(CMD_CAPACITY_9, "3-6 kg / 1-2 g"));
        }

        #endregion

        #region Model
        public const int CMD_MODEL_HUNGING = 0;
        public const int CMD_MODEL_STAND = 1;

        /// <summary>
        /// Bench (id 1) is added before hanging (id 0), so for this setting a list position does
        /// not equal the id.
        /// </summary>
        private void SetModelCommands()
        {
            Add(new Comando(CMD_MODEL_STAND, EPELSA.Strings.Get("sBench")));
            Add(new Comando(CMD_MODEL_HUNGING, EPELSA.Strings.Get("sHanging")));
        }

        #endregion

        #region Zero

        /// <summary>
        /// Ids 0 and 1 stand for 2 % and 10 %.
        /// </summary>
        public const int CMD_ZERO_2 = 0;
        public const int CMD_ZERO_10 = 1;

        private void SetZeroCommands()
        {
            Add(new Comando(CMD_ZERO_2, "2 %"));
            Add(new Comando(CMD_ZERO_10, "10 %"));
        }

        #endregion

        #region Currency

        /// <summary>
        /// Currency ids start at 1, one above their list position; "Others" (7) is the last entry.
        /// </summary>
        public const int CMD_CURRENCY_EURO = 1;
        public const int CMD_CURRENCY_DOLLAR = 2;
        public const int CMD_CURRENCY_POUND = 3;
        public const int CMD_CURRENCY_WON = 4;
        public const int CMD_CURRENCY_YEN = 5;
        public const int CMD_CURRENCY_ZLOTY = 6;
        public const int CMD_CURRENCY_OTHERS = 7;

        /// <summary>
        /// Labels carry the currency sign plus its name; the Yen entry also covers Yuan.
        /// </summary>
        private void SetCurrencyCommands()
        {
            Add(new Comando(CMD_CURRENCY_EURO, "€  (Euro)"));
            Add(new Comando(CMD_CURRENCY_DOLLAR, "$ (Dollar)"));
            Add(new Comando(CMD_CURRENCY_POUND, "£ (Pound)"));
            Add(new Comando(CMD_CURRENCY_WON, "₩ (Won)"));
            Add(new Comando(CMD_CURRENCY_YEN, "¥ (Yen , Yuan)"));
            Add(new Comando(CMD_CURRENCY_ZLOTY, "zł (złoty)"));
            Add(new Comando(CMD_CURRENCY_OTHERS, "Others"));
        }

        #endregion

        #region SoldMode

        /// <summary>
        /// Ids 0 to 3 stand for 0, 0.5, 1 and 1.5 seconds, that is id × 0.5 s.
        /// </summary>
        public const int CMD_MODESOLD_0MS = 0;
        public const int CMD_MODESOLD_500MS = 1;
        public const int CMD_MODESOLD_1000MS = 2;
        public const int CMD_MODESOLD_1500MS = 3;


        private void SetSoldModeCommands()
        {
            // The 0 seconds option keeps id 0 and the first list position but has IsVisible set to
            // false.
            Comando cmd = new Comando(CMD_MODESOLD_0MS, string.Format("0 {0}",  Strings.Get("sSegundos")));
            cmd.IsVisible = false;
            Add(cmd);                    
            Add(new Comando(CMD_MODESOLD_500MS, string.Format("0.5 {0}", Strings.Get("sSegundos"))));
            // This entry uses the singular string key; the other three use the plural.
            Add(new Comando(CMD_MODESOLD_1000MS, string.Format("1 {0}", Strings.Get("sSegundo"))));
            Add(new Comando(CMD_MODESOLD_1500MS, string.Format("1.5 {0}", Strings.Get("sSegundos"))));
        }
        #endregion

        #region CellSampleRate

        /// <summary>
        /// Each text pairs a rate in c/s with a second figure; ids 1 and 2 share 10c/s and differ
        /// only in that figure.
        /// </summary>
        public const int CMD_CELL_SAMPLE_RATE_20 = 0;
        public const int CMD_CELL_SAMPLE_RATE_10_200 = 1;
        public const int CMD_CELL_SAMPLE_RATE_10_100 = 2;
        public const int CMD_CELL_SAMPLE_RATE_5 = 3;

        private void SetCellSampleRateCommands()
        {
            Add(new Comando(CMD_CELL_SAMPLE_RATE_20, "20c/s - 100"));
            Add(new Comando(CMD_CELL_SAMPLE_RATE_10_200, "10c/s - 200"));
            Add(new Comando(CMD_CELL_SAMPLE_RATE_10_100, "10c/s - 100"));
            Add(new Comando(CMD_CELL_SAMPLE_RATE_5, "5c/s - 200"));
        }


        #endregion

        #region StabilityDivisions

        /// <summary>
        /// Ids 0 to 5 stand for 0.5 to 3.0 in 0.5 steps: value = (id + 1) × 0.5, so id 3 is 2.0.
        /// </summary>
        public const int CMD_STABILITY_DIVISION_05 = 0;
        public const int CMD_STABILITY_DIVISION_10 = 1;
        public const int CMD_STABILITY_DIVISION_15 = 2;
        public const int CMD_STABILITY_DIVISION_20 = 3;
        public const int CMD_STABILITY_DIVISION_25 = 4;
        public const int CMD_STABILITY_DIVISION_30 = 5;
        
        private void SetStabilityDivisionsCommands()
        {
            Add(new Comando(CMD_STABILITY_DIVISION_05, "0.5"));
            Add(new Comando(CMD_STABILITY_DIVISION_10, "1.0"));
            Add(new Comando(CMD_STABILITY_DIVISION_15, "1.5"));
            Add(new Comando(CMD_STABILITY_DIVISION_20, "2.0"));
            Add(new Comando(CMD_STABILITY_DIVISION_25, "2.5"));
            Add(new Comando(CMD_STABILITY_DIVISION_30, "3.0"));
        }
        #endregion

        #region TimeZeroFollow

        /// <summary>
        /// Same id-to-value rule as the stability divisions: id 4 gives 2.5.
        /// </summary>
        public const int CMD_TIME_ZERO_05 = 0;
        public const int CMD_TIME_ZERO_10 = 1;
        public const int CMD_TIME_ZERO_15 = 2;
        public const int CMD_TIME_ZERO_20 = 3;
        public const int CMD_TIME_ZERO_25 = 4;
        public const int CMD_TIME_ZERO_30 = 5;

        private void SetTimeZeroFollowCommands()
        {
            Add(new Comando(CMD_TIME_ZERO_05, "0.5"));
            Add(new Comando(CMD_TIME_ZERO_10, "1.0"));
            Add(new Comando(CMD_TIME_ZERO_15, "1.5"));
            Add(new Comando(CMD_TIME_ZERO_20, "2.0"));
            Add(new Comando(CMD_TIME_ZERO_25, "2.5"));
            Add(new Comando(CMD_TIME_ZERO_30, "3.0"));
        }
  
        #endregion

        #region FollowingZeroDivisions

        /// <summary>
        /// Also (id + 1) × 0.5, so id 0 is 0.5 and id 5 is 3.0.
        /// </summary>
        public const int CMD_ZERO_DIVISION_05 = 0;
        public const int CMD_ZERO_DIVISION_10 = 1;
        public const int CMD_ZERO_DIVISION_15 = 2;
        public const int CMD_ZERO_DIVISION_20 = 3;
        public const int CMD_ZERO_DIVISION_25 = 4;
        public const int CMD_ZERO_DIVISION_30 = 5;

        private void SetFollowingZeroDivisionsCommands()
        {
            Add(new Comando(CMD_ZERO_DIVISION_05, "0.5"));
            Add(new Comando(CMD_ZERO_DIVISION_10, "1.0"));
            Add(new Comando(CMD_ZERO_DIVISION_15, "1.5"));
            Add(new Comando(CMD_ZERO_DIVISION_20, "2.0"));
            Add(new Comando(CMD_ZERO_DIVISION_25, "2.5"));
            Add(new Comando(CMD_ZERO_DIVISION_30, "3.0"));
        }
        #endregion
        #endregion
    }
}
