// Stand-in for the scale maker's SDK: the texts of its screens and errors.
using System.Collections.Generic;

namespace EPELSA
{
    public static class Strings
    {
        /// <summary>
        /// In the program's language, English, like the texts around them. Error texts are keyed
        /// by the TypeScaleError name.
        /// </summary>
        private static readonly Dictionary<string, string> texts = new Dictionary<string, string>
        {
            { "sAccessCount", "Access count" },
            { "sAdjustmentTemporalDelete", "Delete temporary adjustment" },
            { "sApplyChanges", "Apply changes" },
            { "sBeepAfterSale", "Beep after sale" },
            { "sBench", "Bench" },
            { "sCellSampleRate", "Cell sample rate" },
            { "sConfiguration", "Configuration" },
            { "sCurrencyRound5", "Round amounts to 5" },
            { "sDelete", "Delete" },
            { "sDeleteGrandTotal", "Delete grand total" },
            { "sDeleteItemAfterSale", "Clear item after sale" },
            { "sDeleteTransactionsOlderThan", "Delete transactions older than" },
            { "sDisable", "Disable" },
            { "sEnable", "Enable" },
            { "sFirmwareVersion", "Firmware version" },
            { "sHanging", "Hanging" },
            { "sHightResolution", "High resolution" },
            { "sLastAccessDate", "Last access date" },
            { "sLoginFailed", "Login failed" },
            { "sModeSold", "Sale delay" },
            { "sMonths", "months" },
            { "sNoSeHaPodidoConectarConServidor", "Could not connect to the server" },
            { "sPasswordId", "Password id" },
            { "sPesoCero", "The weight is zero" },
            { "sPrecioOrImporteErroneo", "Wrong price or amount" },
            { "sReset", "Reset" },
            { "sSegundo", "second" },
            { "sSegundos", "seconds" },
            { "sServerNotFound", "Server not found" },
            { "sSpecialOptions", "Special options" },
            { "sVersionDate", "Version date" },
            { "sZeroKey", "Zero key" },

            { "None", "The operation could not be completed" },
            { "Comunicacion_Desactivada", "No communication with the scale" },
            { "Clave_Incorrecta", "Wrong password" },
            { "Clave_Errónea", "Wrong key" },
            { "Tara_Ya_Existe", "A tare already exists" },
            { "No_Se_Puede_Quitar_Tara_No_Existe", "There is no tare to remove" },
            { "No_Se_Puede_Quitar_Tara_Peso_Mayor_0", "Remove the load before removing the tare" },
            { "Tara_Fija", "The tare is fixed" },
            { "ErrorComunicacionServidor", "No connection with the server" },
            { "ErrorTransactionServidor", "The sale could not be recorded" },
            { "PesoMenorQueMinimoPesoVenta", "The weight is below the minimum for a sale" },
            { "PrecioNoFijado", "No price set" },
            { "Peso_Obligatorio", "Weight or units required" },
            { "ErrorPasswordNoCoincidente", "Wrong password" },
            { "ErrorPasswordNoCalibracion", "The password does not allow calibration" },
            { "ErrPersistenciaNoActivada", "Settings cannot be stored in the scale" }
        };

        /// <summary>
        /// The text of a key; an unknown key is returned as it is.
        /// </summary>
        public static string Get(string key)
        {
            string text;
            return key != null && texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
