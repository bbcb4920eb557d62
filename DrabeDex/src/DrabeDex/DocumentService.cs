/*
 * Reads and writes sales documents, their lines and a per-seller active-document marker in SQL
 * Server. It uses one of two databases, chosen by GetConnection's flag: true for online, false for
 * local. Document.IsLocal records which database a document came from. Writes that touch several
 * rows open one SqlTransaction and pass it to private helpers, which build their commands on
 * transaction.Connection so everything commits or rolls back together. A document is created by
 * InsertDocument, which also marks it active for its seller, and later closed by TotalizeDocument,
 * which assigns serie and number and removes the marker. Labels go through InsertLabel, and errors
 * are rethrown through GetDataServiceException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using EPELSA;

namespace DrabeDex
{
    public class DocumentService : BaseService
    {
        /// <summary>
        /// Returns the document marked active for a seller in ActiveDocument, or null.
        /// ExecuteScalar yields null when there is no row and DBNull for a NULL column, hence both
        /// checks.
        /// </summary>
        public int? GetActiveDocumentId(int userId, bool isOnLine)
        {
            try
            {
                using (SqlConnection connection = GetConnection(isOnLine))
                {
                    connection.Open();

                    StringBuilder strSQL = new StringBuilder();

                    strSQL.AppendLine("SELECT IdDocument FROM ActiveDocument");
                    strSQL.AppendLine("WHERE IdSeller = @IdSeller");

                    SqlCommand command = new SqlCommand(strSQL.ToString(), connection);
                    command.Parameters.AddWithValue("@IdSeller", userId);

                    object returnValue = command.ExecuteScalar();
                    if (returnValue != null && returnValue != DBNull.Value)
                    {
                        return (int)returnValue;
                    }
                    else
                    {
                        return null;
                    }
                }                
            }
            catch (Exception ex)
            {
                throw GetDataServiceException(ex);
            }
        }        

        /// <summary>
        /// Appends to the caller's list instead of returning one, so GetDocumentsByNumber can
        /// gather matches from both databases into one list. Only IdDocument, Serie, Number and
        /// Date are filled, and IsLocal tags the source database.
        /// </summary>
        private void LoadDocumentsByNumber(int number, List<Document> documents, SqlConnection connection, bool isLocal)
        {
            try
            {
                StringBuilder strSQL = new StringBuilder();
                strSQL.AppendLine("SELECT IdDocument, Serie, Date FROM Document");
                strSQL.AppendLine("WHERE Number = @Number");

                SqlCommand command = new SqlCommand(strSQL.ToString(), connection);
                command.Parameters.AddWithValue("@Number", number);

                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Document document = new Document();
                        document.IdDocument = DataReaderHelper.GetInt(reader,0);
                        document.Serie = DataReaderHelper.GetString(reader,1);
                        // Number is copied from the argument because the query filters on it but
                        // does not select it.
                        document.Number = number;
                        document.Date = DataReaderHelper.GetDateTime(reader,2);
                        document.IsLocal = isLocal;

                        documents.Add(document);
                    }                    
                }
            }
            catch (Exception ex)
            {
                throw GetDataServiceException(ex);
            }
        }

        /// <summary>
        /// Always searches the local database, and also the online one unless onlyLocal is true;
        /// local matches come first. Several series can share a number: if S001 and L001 both have
        /// number 7, the result holds two documents.
        /// </summary>
        public List<Document> GetDocumentsByNumber(int number,bool onlyLocal)
        {
            List<Document> documents = new List<Document>();
            
            using (SqlConnection connection = GetConnection(false))
            {
                connection.Open();
                // false opens the local connection, so these rows are tagged IsLocal = true.
                LoadDocumentsByNumber(number, documents, connection,true); 
            }

            if (!onlyLocal)
            {
                using (SqlConnection connection = GetConnection(true))
                {
                    connection.Open();
                    LoadDocumentsByNumber(number, documents, connection, false);
                }
            }
               
            return documents;
        }

        /// <summary>
        /// Loads the header row, then its lines, on the same connection. When no row matches, the
        /// new Document created above is returned with only its default values. IsLocal is set to
        /// !isOnLine so that TotalizeDocument later opens the same database.
        /// </summary>
        public Document GetDocument(int idDocument,bool isOnLine)
        {               
            Document document = new Document();

            try
            {
                using (SqlConnection connection = GetConnection(isOnLine))
                {
                    connection.Open();

                    StringBuilder strSQL = new StringBuilder();
                    strSQL.AppendLine("SELECT IdSeller, SellerName, Serie, Number, Total, Date, IsClosed FROM Document");
                    strSQL.AppendLine("WHERE IdDocument = @IdDocument");

                    SqlCommand command = new SqlCommand(strSQL.ToString(), connection);
                    command.Parameters.AddWithValue("@IdDocument", idDocument);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            document.IdDocument = idDocument;
                            document.IdSeller = DataReaderHelper.GetInt(reader, 0);
                            document.SellerName = DataReaderHelper.GetString(reader, 1);
                            document.Serie = DataReaderHelper.GetString(reader, 2);
                            document.Number = DataReaderHelper.GetInt(reader, 3);
                            document.Total = DataReaderHelper.GetDecimal(reader,4);
                            document.Date = DataReaderHelper.GetDateTime(reader, 5);
                            document.IsClosed = DataReaderHelper.GetBoolean(reader, 6);
                            document.IsLocal = !isOnLine;
                            document.IsNew=false;
                            // Called while the header reader is still open; it adds each line to
                            // document.Lines.
                            GetDocumentLines(document, connection);
                        }
                    }

                    return document;
                }
            }
            catch (Exception ex)
            {
                throw GetDataServiceException(ex);
            }      
        }

        /// <summary>
        /// Adds one DocumentLine per row to whatever document.Lines already holds.
        /// </summary>
        private void GetDocumentLines(Document document, SqlConnection connection)
        {
            StringBuilder strSQL = new StringBuilder();
            strSQL.AppendLine("SELECT IdDocumentLine, IdItem, Description, Units, ");
            strSQL.AppendLine("Price, Import, IsWeight, Terminal, IdTransaction");
            strSQL.AppendLine("FROM DocumentLine WHERE IdDocument = @IdDocument");
            SqlCommand command = new SqlCommand(strSQL.ToString(), connection);
            command.Parameters.AddWithValue("@IdDocument", document.IdDocument);

            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    DocumentLine line = new DocumentLine();
                    line.IdDocument = document.IdDocument;
                    line.IdDocumentLine = DataReaderHelper.GetInt(reader, 0);
                    line.IdItem = DataReaderHelper.GetInt(reader, 1);
                    line.Description = DataReaderHelper.GetString(reader, 2);
                    line.Units = DataReaderHelper.GetDecimal(reader, 3);
                    line.Price = DataReaderHelper.GetDecimal(reader, 4);
                    line.Import = DataReaderHelper.GetDecimal(reader, 5);
                    line.IsWeight =DataReaderHelper.GetBoolean(reader, 6);
                    line.Terminal = DataReaderHelper.GetString(reader, 7);
                    // IdTransaction is read as a long, matching the BigInt parameter used when
                    // lines are inserted.
                    line.IdTransaction = DataReaderHelper.GetLong(reader, 8);

                    document.Lines.Add(line);
                }
            }            
        }

        /// <summary>
        /// A label gets a label serie and its next number, the current time and IsClosed = true,
        /// all before the insert. Passing isLabel = true keeps it out of ActiveDocument.
        /// </summary>
        public void InsertLabel(Document document, bool isOnLine)
        {
            // Numbering runs on its own connection, separate from the insert transaction that
            // follows.
            LoadSerieNumberLabel(document, isOnLine);      

            document.Date = DateTime.Now;
            document.IsClosed = true;

            InsertDocument(document, isOnLine,true);
        }

        /// <summary>
        /// Inserts the header and reads back its identity. Unless isLabel is true, it then marks
        /// the document active for its seller, and it inserts every line with the new id, all in
        /// one transaction. Any failure rolls back, so no header is kept without its lines. The new
        /// ids are written back into the Document and DocumentLine objects.
        /// </summary>
        public void InsertDocument(Document document,bool isOnLine,bool isLabel)
        {
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                try
                {
                    connection.Open();

                    SqlTransaction transaction = connection.BeginTransaction();

                    try
                    {
                        StringBuilder strSQL = new StringBuilder();

                        strSQL.AppendLine("INSERT INTO Document (IdSeller, SellerName, Serie, Number, Total, Date, IsClosed)");
                        strSQL.AppendLine("VALUES ( @IdSeller, @SellerName, @Serie, @Number, @Total, @Date, @IsClosed)");
                        // SELECT @@IDENTITY in the same batch lets one ExecuteScalar call both
                        // insert the row and return its new id.
                        strSQL.AppendLine("SELECT @@IDENTITY");

                        SqlCommand insertCommand = new SqlCommand(strSQL.ToString(), connection, transaction);

                        SetDocumentParameters(insertCommand, document);

                        // -1 means no id yet. If the scalar comes back null or DBNull, the value
                        // stays -1 and the else branch throws InsertFailed, which the catch below
                        // turns into a rollback.
                        document.IdDocument = -1;
                        object objReturn = insertCommand.ExecuteScalar();

                        if (objReturn != null && objReturn != DBNull.Value)
                        {
                            // @@IDENTITY comes back as a numeric boxed as decimal. A boxed value
                            // unboxes only to its exact type, so it is cast to decimal before
                            // being narrowed to int.
                            document.IdDocument = (int)((decimal)objReturn);
                        }

                        if (document.IdDocument != -1)
                        {
                            if (!isLabel)
                            {
                                SetActiveDocument(document.IdDocument, document.IdSeller, transaction); 
                            }

                            // Lines are inserted after the header because each needs the
                            // document's new id. Each line's IdDocumentLine is replaced by the id
                            // InsertLine returns.
                            foreach (DocumentLine line in document.Lines)
                            {
                                line.IdDocument = document.IdDocument;
                                line.IdDocumentLine = InsertLine(line, transaction);
                            }

                            // Commit is reached only after the header, the marker and every line
                            // have succeeded.
                            transaction.Commit();
                        }
                        else
                        {
                            throw new DataServiceException(DataServiceExceptionType.InsertFailed, "Insert Failed. Can´t Retrieve document id");
                        }
                    }
                    catch (Exception ex)
                    {
                        if (transaction != null)
                        {
                            transaction.Rollback();
                        }
                        throw this.GetDataServiceException(ex);
                    }
                }
                catch (Exception ex)
                {
                    throw this.GetDataServiceException(ex);
                }
            }            
        }

        /// <summary>
        /// Adds one line to an existing document in its own transaction. The caller must have set
        /// line.IdDocument, since it is sent unchanged.
        /// </summary>
        public void InsertDocumentLine(DocumentLine line, bool isOnLine)
        {
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                try
                {
                    connection.Open();

                    SqlTransaction transaction = connection.BeginTransaction();

                    try
                    {
                        line.IdDocumentLine = InsertLine(line, transaction);

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        if (transaction != null)
                        {
                            transaction.Rollback();
                        }
                        throw this.GetDataServiceException(ex);
                    }
                }
                catch (Exception ex)
                {
                    throw this.GetDataServiceException(ex);
                }
            }
        }

        /// <summary>
        /// Inserts a line with the caller's transaction and its connection, and returns the new
        /// identity, or 0 when the scalar is null or DBNull.
        /// </summary>
        private int InsertLine(DocumentLine line, SqlTransaction transaction)
        {
            StringBuilder strSQL = new StringBuilder();
            strSQL.AppendLine("INSERT INTO DocumentLine");
            strSQL.AppendLine("(");
            strSQL.AppendLine("    IdDocument, IdItem , Description, ");
            strSQL.AppendLine("    Units, Price, Import, IsWeight, Terminal, IdTransaction");
            strSQL.AppendLine(")");
            strSQL.AppendLine("VALUES");
            strSQL.AppendLine("(");
            strSQL.AppendLine("    @IdDocument, @IdItem, @Description, ");
            strSQL.AppendLine("    @Units, @Price, @Import, @IsWeight, @Terminal, @IdTransaction");
            strSQL.AppendLine(")");
            strSQL.AppendLine("SELECT @@IDENTITY");
            SqlCommand command = new SqlCommand(strSQL.ToString(), transaction.Connection, transaction);

            SetDocumentLineParameters(command, line);

            object objReturn = command.ExecuteScalar();
            if (objReturn != null && objReturn != DBNull.Value)
            {
                return (int)((decimal)objReturn);
            }

            return 0;
        }

        /// <summary>
        /// Writes the seller's ActiveDocument row: an existing row for the seller gets the new
        /// IdDocument, otherwise a row is inserted.
        /// </summary>
        private void SetActiveDocument(int idDocument, int idSeller, SqlTransaction transaction)
        {
            StringBuilder strSQL = new StringBuilder();

            strSQL.AppendLine("IF EXISTS (SELECT IdSeller FROM ActiveDocument WHERE IdSeller = @IdSeller)");
            strSQL.AppendLine("    UPDATE ActiveDocument SET IdDocument =@IdDocument WHERE IdSeller =@IdSeller");
            strSQL.AppendLine("ELSE");
            strSQL.AppendLine("    INSERT INTO ActiveDocument (IdSeller, IdDocument) VALUES (@IdSeller, @IdDocument)");



            SqlCommand command = new SqlCommand(strSQL.ToString(), transaction.Connection, transaction);
            command.Parameters.AddWithValue("@IdSeller", idSeller);
            command.Parameters.AddWithValue("@IdDocument", idDocument);

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Closes a document in one transaction on the database that IsLocal points to. It assigns
        /// serie and next number, stamps the current time, writes Serie, Number, Total, Date and
        /// IsClosed = 1, and removes the seller's ActiveDocument row. The number is read and
        /// written within that same transaction.
        /// </summary>
        public void TotalizeDocument(Document document)
        {
            // IsLocal, set by GetDocument or LoadDocumentsByNumber, sends the update back to the
            // database the document was read from.
            bool isOnLine = !document.IsLocal;
            
            try
            {
                using (SqlConnection connection = GetConnection(isOnLine))
                {
                    connection.Open();

                    SqlTransaction transaction = connection.BeginTransaction();

                    try
                    {
                        // Must run before the UPDATE, because it sets document.Serie and
                        // document.Number, which the parameters below send.
                        LoadSerieNumber(document, isOnLine, transaction);

                        document.Date = DateTime.Now;

                        StringBuilder strSQL = new StringBuilder();

                        strSQL.AppendLine("UPDATE Document");
                        strSQL.AppendLine("SET Serie=@Serie, Number=@Number, Total=@Total, Date= @Date, IsClosed = 1 ");
                        strSQL.AppendLine("WHERE IdDocument = @IdDocument");

                        SqlCommand command = new SqlCommand(strSQL.ToString(), connection, transaction);

                        command.Parameters.Add(new SqlParameter("@IdDocument", SqlDbType.Int));
                        command.Parameters.Add(new SqlParameter("@Serie", SqlDbType.NVarChar, 8));
                        command.Parameters.Add(new SqlParameter("@Number", SqlDbType.Int));
                        command.Parameters.Add(new SqlParameter("@Total", SqlDbType.Money));
                        command.Parameters.Add(new SqlParameter("@Date", SqlDbType.DateTime));

                        command.Parameters["@IdDocument"].Value = document.IdDocument;
                        command.Parameters["@Serie"].Value = document.Serie;
                        command.Parameters["@Number"].Value = document.Number;
                        // Total is sent as held on the object; the lines are not summed here.
                        command.Parameters["@Total"].Value = document.Total;
                        command.Parameters["@Date"].Value = document.Date;
                        command.ExecuteNonQuery();

                        // Shares the transaction, so once it commits GetActiveDocumentId returns
                        // null for this seller.
                        this.DeleteActiveDocument(document.IdSeller, transaction);

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        if (transaction != null)
                        {
                            transaction.Rollback();
                        }
                        throw GetDataServiceException(ex);
                    }
                }                 
            }
            catch (Exception ex)
            {
                throw GetDataServiceException(ex);
            }
        }

        /// <summary>
        /// Builds its command on the caller's transaction and connection. A seller with no row
        /// simply deletes nothing.
        /// </summary>
        public void DeleteActiveDocument(int idSeller,  SqlTransaction transaction)
        {
            StringBuilder strSQL = new StringBuilder();
            strSQL.AppendLine("DELETE FROM ActiveDocument WHERE IdSeller = @IdSeller");

            SqlCommand command = new SqlCommand(strSQL.ToString(), transaction.Connection, transaction);
            command.Parameters.AddWithValue("@IdSeller", idSeller);
            command.ExecuteNonQuery();

        }

        /// <summary>
        /// Picks serie S001 when online or when document.IsInServer is true, else L001. It then
        /// sets Number to MAX(Number) + 1 for that serie: a highest of 41 gives 42. A serie with no
        /// documents returns DBNull from MAX and starts at 1.
        /// </summary>
        private void LoadSerieNumber(Document document, bool isOnLine, SqlTransaction transaction)
        {
            if (isOnLine || document.IsInServer)
            {
                document.Serie = "S001";
            }
            else
            {
                document.Serie = "L001";
            }

            StringBuilder strSQL = new StringBuilder();
            strSQL.AppendLine("SELECT MAX(Number) FROM Document WHERE Serie=@Serie");

            SqlCommand command = new SqlCommand(strSQL.ToString(), transaction.Connection, transaction);
            command.Parameters.Add(new SqlParameter("@Serie", SqlDbType.NVarChar, 8));
            command.Parameters["@Serie"].Value = document.Serie;

            object maxNumber = command.ExecuteScalar();

            if (maxNumber != null && maxNumber != DBNull.Value)
            {
                // Unboxing to int requires the Number column to come back as SQL int.
                document.Number = (int)maxNumber + 1;
            }
            else
            {
                document.Number = 1;
            }
        }

        /// <summary>
        /// Same numbering rule as LoadSerieNumber but for label series SLab01 and LLab01. It opens
        /// its own connection instead of joining a transaction.
        /// </summary>
        private void LoadSerieNumberLabel(Document document, bool isOnLine)
        {
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                try
                {
                    connection.Open();

                    if (isOnLine || document.IsInServer)
                    {
                        document.Serie = "SLab01";
                    }
                    else
                    {
                        document.Serie = "LLab01";
                    }

                    StringBuilder strSQL = new StringBuilder();
                    strSQL.AppendLine("SELECT MAX(Number) FROM Document WHERE Serie=@Serie");

                    SqlCommand command = new SqlCommand(strSQL.ToString(), connection);
                    command.Parameters.Add(new SqlParameter("@Serie", SqlDbType.NVarChar, 8));
                    command.Parameters["@Serie"].Value = document.Serie;

                    object maxNumber = command.ExecuteScalar();

                    if (maxNumber != null && maxNumber != DBNull.Value)
                    {
                        document.Number = (int)maxNumber + 1;
                    }
                    else
                    {
                        document.Number = 1;
                    }
                }
                catch (Exception ex)
                {
                    throw  GetDataServiceException(ex);
                }
            }
        }

        /// <summary>
        /// Declares each document parameter with an explicit SQL type and size, then fills it from
        /// the Document. The INSERT in InsertDocument uses every name declared here. SellerName
        /// allows 50 characters, Serie 8, Total is Money and IsClosed is Bit.
        /// </summary>
        public void SetDocumentParameters(SqlCommand command, Document document)
        {
            command.Parameters.Add(new SqlParameter("@IdSeller", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@SellerName", SqlDbType.NVarChar, 50));
            command.Parameters.Add(new SqlParameter("@Serie", SqlDbType.NVarChar, 8));
            command.Parameters.Add(new SqlParameter("@Number", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Total", SqlDbType.Money));
            command.Parameters.Add(new SqlParameter("@Date", SqlDbType.DateTime));
            command.Parameters.Add(new SqlParameter("@IsClosed", SqlDbType.Bit));

            command.Parameters["@IdSeller"].Value = document.IdSeller;
            command.Parameters["@SellerName"].Value = ParamsHelper.GetStringOrDBNull(document.SellerName);
            command.Parameters["@Serie"].Value = ParamsHelper.GetStringOrDBNull(document.Serie);
            command.Parameters["@Number"].Value = document.Number;
            command.Parameters["@Total"].Value = document.Total;
            command.Parameters["@Date"].Value = document.Date;
            command.Parameters["@IsClosed"].Value = document.IsClosed;
        }


        /// <summary>
        /// Same pattern for lines, used by InsertLine. Description allows 100 characters and
        /// Terminal 50. Units, Price and Import are Decimal, and IdTransaction is BigInt.
        /// </summary>
        public void SetDocumentLineParameters(SqlCommand command, DocumentLine line)
        {
            command.Parameters.Add(new SqlParameter("@IdDocument", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@IdItem", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Description", SqlDbType.NVarChar, 100));
            command.Parameters.Add(new SqlParameter("@Units", SqlDbType.Decimal));
            command.Parameters.Add(new SqlParameter("@Price", SqlDbType.Decimal));
            command.Parameters.Add(new SqlParameter("@Import", SqlDbType.Decimal));
            command.Parameters.Add(new SqlParameter("@IsWeight", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@Terminal", SqlDbType.NVarChar, 50));
            command.Parameters.Add(new SqlParameter("@IdTransaction", SqlDbType.BigInt));

            command.Parameters["@IdDocument"].Value = line.IdDocument;
            command.Parameters["@IdItem"].Value = line.IdItem;
            command.Parameters["@Description"].Value = ParamsHelper.GetStringOrDBNull(line.Description);
            command.Parameters["@Units"].Value = line.Units;
            command.Parameters["@Price"].Value = line.Price;
            command.Parameters["@Import"].Value = line.Import;
            command.Parameters["@IsWeight"].Value = line.IsWeight;
            command.Parameters["@Terminal"].Value = ParamsHelper.GetStringOrDBNull(line.Terminal);
            command.Parameters["@IdTransaction"].Value = line.IdTransaction;
        }
    }
}
