/*
 * Gives derived data services a SQL Server connection chosen by an online flag. It also turns any
 * caught exception into a DataServiceException whose type tells connection failures apart from
 * other errors. Both connection strings must be set before GetConnection is called.
 */
using System;
using System.Data.SqlClient;

namespace DrabeDex
{
  public class BaseService
  {
    public string LocalConnectionString { get; set; }
    public string NetworkConnectionString { get; set; }

    /// <summary>
    /// Each call returns a new connection that has not been opened, and the caller must dispose it.
    /// True selects NetworkConnectionString and false selects LocalConnectionString.
    /// </summary>
    protected SqlConnection GetConnection(bool isOnLine)
    {
      if (isOnLine)
      {
        return new SqlConnection(NetworkConnectionString);
      }
      else
      {
        return new SqlConnection(LocalConnectionString);
      }      
    }

    protected DataServiceException GetDataServiceException(Exception ex)
    {
      DataServiceException dataServiceException = new DataServiceException(ex);

      // An exception that is already a DataServiceException is returned unchanged with its
      // existing type, and the wrapper built above is dropped.
      if (ex is DataServiceException)
      {
        dataServiceException = ex as DataServiceException;
      }
      else if (ex is InvalidOperationException)
      {
        dataServiceException.ExceptionType = DataServiceExceptionType.ConnectionNotAvailable;
      }
      else if (ex is SqlException)
      {
        // Only the SqlException numbers listed below are classed as ConnectionNotAvailable; every
        // other number falls through to GenericException.
        switch ((ex as SqlException).Number)
        {
          case -2:
          case -1:
          case 1231:
          case 53:
          case 18456:
          case 4060:
          case 109:
          case 64:
          case 2:
          case 17142:
          case 40:
          case 17830:
          case 17829:
          case 233:
          case 10054:
          case 21670:
            dataServiceException.ExceptionType = DataServiceExceptionType.ConnectionNotAvailable;
            break;
          default:
            dataServiceException.ExceptionType = DataServiceExceptionType.GenericException;
            break;
        }
      }
      else
      {
        dataServiceException.ExceptionType = DataServiceExceptionType.GenericException;
      }
      return dataServiceException;
    }
  }
}
