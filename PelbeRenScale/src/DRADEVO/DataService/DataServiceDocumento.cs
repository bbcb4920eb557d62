using System.Collections.Generic;
using System.Configuration;
using DrabeDex;

namespace DRADEVO.DataService
{
    /// <summary>
    /// The sales documents, read through the scale program's DocumentService on the local
    /// (LocalConnection) and the shared (SharedConnection) database.
    /// </summary>
    public interface IDataServiceDocumento
    {
        List<Document> GetDocumentsByNumber(int number, bool onlyLocal);

        Document GetDocument(int idDocument, bool isOnLine);
    }

    public class DataServiceDocumento : DocumentService, IDataServiceDocumento
    {
        public DataServiceDocumento()
        {
            this.LocalConnectionString = ConfigurationManager.ConnectionStrings["LocalConnection"].ConnectionString;
            this.NetworkConnectionString = ConfigurationManager.ConnectionStrings["SharedConnection"].ConnectionString;
        }
    }
}
