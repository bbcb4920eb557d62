// Stand-in for the scale maker's SDK: the results of the scale's commands.
using System;
using System.Globalization;

namespace EPELSA
{
    /// <summary>
    /// The outcome of a scale command. A new result is a success with no error; a command that
    /// fails sets Ok false and its Error.
    /// </summary>
    public class ResultFunction
    {
        public ResultFunction()
        {
            Ok = true;
            Error = TypeScaleError.None;
        }

        public bool Ok { get; set; }
        public TypeScaleError Error { get; set; }

        /// <summary>
        /// The text of Error, from Strings.
        /// </summary>
        public string ErrorMessage
        {
            get { return Strings.Get(Error.ToString()); }
        }
    }

    public class TareResult : ResultFunction
    {
        public TareResult()
        {
        }

        /// <summary>
        /// The tare the scale holds after a successful tare command; zero means none.
        /// </summary>
        public TareResult(decimal tare)
        {
            ExistsTare = tare != 0;
        }

        public bool ExistsTare { get; set; }
        public bool IsFixedTare { get; set; }
        public bool IsNumericTare { get; set; }
    }

    public class PasswordResult : ResultFunction
    {
        public bool IsValidPassword { get; set; }
        public bool IsValidKey { get; set; }
        public string RandomKey { get; set; }
    }

    public class SaleResult : ResultFunction
    {
        public SaleResult(TypeScaleError error)
        {
            Ok = false;
            Error = error;
        }

        public SaleResult(ResultFunction result)
        {
            Ok = result.Ok;
            Error = result.Error;
        }

        public Transaction Transaction { get; set; }
    }

    public class CalibrateInfo : ResultFunction
    {
        public bool IsCalibrated { get; set; }
        public decimal CalibrateWeight { get; set; }
    }

    public class ResultDateTime : ResultFunction
    {
        public ResultDateTime(ResultFunction result)
        {
            Ok = result.Ok;
            Error = result.Error;
        }

        public DateTime DateTime { get; set; }
    }

    /// <summary>
    /// The scale's accumulated totals. Counts, masses (grams) and units are whole numbers; amounts
    /// come as integers in the currency's smallest unit and are scaled by the decimals.
    /// </summary>
    public class GrandTotalResult : ResultFunction
    {
        public int WeightTransactions { get; set; }
        public int NoWeightTransactions { get; set; }
        public int WeightNegativesTransactions { get; set; }
        public int NoWeightNegativesTransactions { get; set; }
        public decimal WeightAmount { get; set; }
        public decimal NoWeightAmount { get; set; }
        public decimal WeightNegativesAmount { get; set; }
        public decimal NoWeightNegativesAmount { get; set; }
        public int Mass { get; set; }
        public int MassNegative { get; set; }
        public int Units { get; set; }
        public int UnitsNegatives { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Reads the scale's "key: value;" text, for example "+We_Amnt.: 12998;" (129.98 with two
        /// decimals) or "Start_Date:12/01/10_:11:35:01;" (day/month/year and time). Unknown keys
        /// are skipped.
        /// </summary>
        public void ParseDataGrandTotal(string data, int decimals)
        {
            decimal scale = (decimal)Math.Pow(10, decimals);

            foreach (string entry in data.Split(';'))
            {
                string field = entry.TrimStart(':');
                int colon = field.IndexOf(':');
                if (colon < 0)
                {
                    continue;
                }
                string key = field.Substring(0, colon).Trim();
                string value = field.Substring(colon + 1).Trim();

                switch (key)
                {
                    case "+We_Tra.": WeightTransactions = ToInt(value); break;
                    case "+NW_Tra.": NoWeightTransactions = ToInt(value); break;
                    case "-We_Tra.": WeightNegativesTransactions = ToInt(value); break;
                    case "-NW_Tra.": NoWeightNegativesTransactions = ToInt(value); break;
                    case "+We_Amnt.": WeightAmount = ToInt(value) / scale; break;
                    case "+NW_Amnt.": NoWeightAmount = ToInt(value) / scale; break;
                    case "-We_Amnt.": WeightNegativesAmount = ToInt(value) / scale; break;
                    case "-NW_Amnt.": NoWeightNegativesAmount = ToInt(value) / scale; break;
                    case "+Mass": Mass = ToInt(value); break;
                    case "-Mass": MassNegative = ToInt(value); break;
                    case "+Units": Units = ToInt(value); break;
                    case "-Units": UnitsNegatives = ToInt(value); break;
                    case "Start_Date": StartDate = ToDate(value); break;
                    case "End_Date": EndDate = ToDate(value); break;
                }
            }
        }

        private static int ToInt(string value)
        {
            return int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        private static DateTime ToDate(string value)
        {
            return DateTime.ParseExact(value, "dd/MM/yy_:HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
