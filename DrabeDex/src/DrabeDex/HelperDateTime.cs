/*
 * Static date and time helpers: elapsed milliseconds between two DateTime values, a compact
 * duration text built from those milliseconds, date-only and time-only projections, and whole-day
 * differences.
 */
#region 
using System;
#endregion

namespace DrabeDex
{
    public static class HelperDateTime
    {
        /// <summary>
        /// Splits the value into hours, minutes, seconds and milliseconds and appends only non-zero
        /// parts; e.g. 3,723,004 gives "1h 2min 3s 4ms" and 61,000 gives " 1min 1s" with a leading
        /// space. Zero or negative input yields an empty string.
        /// </summary>
        public static string GetDuration(long milisegundos)
        {
            string duracion = "";

            int horas = (int)(milisegundos / 3600000);
            milisegundos = (milisegundos % 3600000);
            int minutos = (int)(milisegundos / 60000);
            milisegundos = (milisegundos % 60000);
            int segundos = (int)(milisegundos / 1000);
            milisegundos = (milisegundos % 1000);

            if (horas >= 1)
            {
                duracion += horas.ToString() + "h";
            }
            if (minutos >= 1)
            {
                duracion += " " + minutos.ToString() + "min";
            }
            if (segundos >= 1)
            {
                duracion += " " + segundos.ToString() + "s";
            }
            if (milisegundos >= 1)
            {
                duracion += " " + milisegundos.ToString() + "ms";
            }

            return duracion;
        }

        public static string GetDuration(DateTime start, DateTime end)
        {
            long milisegundos = GetMilliseconds(start, end);

            return GetDuration(milisegundos);
        }

        /// <summary>
        /// Tick difference divided by ticks per millisecond, truncated toward zero; negative when
        /// end precedes start, and very large when one side is DateTime.MinValue.
        /// </summary>
        public static long GetMilliseconds(DateTime start, DateTime end)
        {
            return (end.Ticks - start.Ticks) / TimeSpan.TicksPerMillisecond;
        }

        /// <summary>
        /// Configura la hora a las cero horas
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static DateTime GetFecha(DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
        }

        /// <summary>
        /// Keeps hour, minute and second on the date of DateTime.MinValue and drops milliseconds,
        /// so times taken on different days compare directly.
        /// </summary>
        public static DateTime GetHora(DateTime dateTime)
        {
            return new DateTime(DateTime.MinValue.Year, DateTime.MinValue.Month, DateTime.MinValue.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
        }

        public static DateTime GetHora(int hora, int minuto, int segundo)
        {
            return new DateTime(DateTime.MinValue.Year, DateTime.MinValue.Month, DateTime.MinValue.Day, hora, minuto, segundo);
        }

        /// <summary>
        /// Whole days from dateTime2 to dateTime1, truncated toward zero; e.g. 36 hours apart gives
        /// 1, and an earlier dateTime1 gives a negative count.
        /// </summary>
        public static int GetDays(DateTime dateTime1, DateTime dateTime2)
        {
            long days = (dateTime1.Ticks - dateTime2.Ticks) / TimeSpan.TicksPerDay; 
            return (int)days;
        }
    }
}
