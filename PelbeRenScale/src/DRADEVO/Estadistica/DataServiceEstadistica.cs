/*
 * Reads the sold lines for the statistics screen straight from the Document and DocumentLine
 * tables. It uses one parameterised query over a local connection. Each row becomes a DocumentLine
 * in which only Units, Import and IsWeight are filled. The caller passes an upper bound that is
 * excluded, as the controller does by adding a day.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DRADEVO.Base;
using DrabeDex;

namespace DRADEVO.Modules.Estadistica
{
    public interface IDataServiceEstadistica
    {
        List<DocumentLine> GetLineasVendidas(DateTime desde, DateTime hasta);
    }

    /// <summary>
    /// The lines of the closed sales documents that the scale program wrote in the local database,
    /// dated from desde up to, not including, hasta. Labels (series "SLab01", "LLab01") are not
    /// sales and are left out.
    /// </summary>
    public class DataServiceEstadistica : IDataServiceEstadistica
    {
        private readonly ILocalConnectionFactory connectionFactory;

        public DataServiceEstadistica(ILocalConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        public List<DocumentLine> GetLineasVendidas(DateTime desde, DateTime hasta)
        {
            List<DocumentLine> lineas = new List<DocumentLine>();

            // The cast requires the factory to return a SqlConnection, which the SqlCommand below
            // needs.
            using (SqlConnection connection = (SqlConnection)this.connectionFactory.GetConnection())
            {
                connection.Open();

                // NOT LIKE '%Lab%' drops any series containing Lab, which covers the label series;
                // the strict < on @Hasta keeps the end of the range out.
                SqlCommand command = new SqlCommand(
                    "SELECT l.Units, l.Import, l.IsWeight FROM DocumentLine l INNER JOIN Document d ON d.IdDocument = l.IdDocument " +
                    "WHERE d.IsClosed = 1 AND d.Serie NOT LIKE '%Lab%' AND d.Date >= @Desde AND d.Date < @Hasta", connection);
                command.Parameters.AddWithValue("@Desde", desde);
                command.Parameters.AddWithValue("@Hasta", hasta);

                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        DocumentLine linea = new DocumentLine();
                        // Columns are read by position, so indexes 0, 1 and 2 must stay in step
                        // with the order Units, Import, IsWeight in the SELECT.
                        linea.Units = DataReaderHelper.GetDecimal(reader, 0);
                        linea.Import = DataReaderHelper.GetDecimal(reader, 1);
                        linea.IsWeight = DataReaderHelper.GetBoolean(reader, 2);

                        lineas.Add(linea);
                    }
                }
            }

            // When no closed sale falls in the range, the list comes back empty rather than null.
            return lineas;
        }
    }
}
