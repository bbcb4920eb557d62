// Stand-in for the scale maker's SDK: the scale's transactions in the local database (Schema.sql).
using System;
using System.Data;
using System.Data.SqlClient;

namespace EPELSA
{
    /// <summary>
    /// The ScaleTransaction table of the database that Configuration.GetLocalConnection names.
    /// </summary>
    public class TransactionService
    {
        private readonly string connectionString;

        public TransactionService()
        {
            Configuration configuration = new Configuration();
            configuration.Load();
            connectionString = configuration.GetLocalConnection();
        }

        /// <summary>
        /// True when the local database can be opened.
        /// </summary>
        public bool TestConnection()
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return false;
            }
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    return true;
                }
            }
            catch (SqlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the transaction and gives it the id the database assigned.
        /// </summary>
        public bool InsertTransaction(Transaction transaction)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand command = connection.CreateCommand())
            {
                command.CommandText =
                    "INSERT INTO ScaleTransaction (IdItem, IdSeller, Date, Price, Units, Weight, Tare, Import, IsReturn)\r\n" +
                    "VALUES (@IdItem, @IdSeller, @Date, @Price, @Units, @Weight, @Tare, @Import, @IsReturn)\r\n" +
                    "SELECT @@IDENTITY";
                command.Parameters.Add("@IdItem", SqlDbType.Int).Value = transaction.IdItem;
                command.Parameters.Add("@IdSeller", SqlDbType.Int).Value = transaction.IdSeller;
                command.Parameters.Add("@Date", SqlDbType.DateTime).Value = transaction.Date;
                command.Parameters.Add("@Price", SqlDbType.Decimal).Value = transaction.Price;
                command.Parameters.Add("@Units", SqlDbType.Decimal).Value = transaction.Units;
                command.Parameters.Add("@Weight", SqlDbType.Decimal).Value = transaction.Weight;
                command.Parameters.Add("@Tare", SqlDbType.Decimal).Value = transaction.Tare;
                command.Parameters.Add("@Import", SqlDbType.Decimal).Value = transaction.Import;
                command.Parameters.Add("@IsReturn", SqlDbType.Bit).Value = transaction.IsReturn;

                connection.Open();
                object id = command.ExecuteScalar();
                if (id == null || id == DBNull.Value)
                {
                    return false;
                }
                transaction.IdTransaction = Convert.ToInt64(id);
                return true;
            }
        }

        public void DeleteTransaction(long idTransaction)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand command = connection.CreateCommand())
            {
                command.CommandText = "DELETE FROM ScaleTransaction WHERE IdTransaction = @IdTransaction";
                command.Parameters.Add("@IdTransaction", SqlDbType.BigInt).Value = idTransaction;
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
