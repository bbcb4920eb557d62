/*
 * Tests whether a SQL Server can be reached with the given credentials by opening and then closing
 * a connection, and reports the result as a TipoErrorSQL value. SqlException is mapped by its
 * error number through ErrorSQL, InvalidOperationException maps to PoolConexionesSobrepasado, and
 * any other exception maps to ErrorNoDefinido.
 */
using System;
using System.Data.SqlClient;
    

namespace DrabeDex
{
    public class ModelTestConexionSQL 
    {  
      public TipoErrorSQL TestServerConnection(string serverName,string user,string password)
      {
          try
          {
              if (string.IsNullOrEmpty(serverName))
                  return TipoErrorSQL.ErrorConexion;

              System.Data.SqlClient.SqlConnectionStringBuilder builder = new System.Data.SqlClient.SqlConnectionStringBuilder();
              builder.DataSource = serverName;
              // A two-second timeout keeps an unreachable server from blocking the caller for
              // long.
              builder.ConnectTimeout = 2;
              // Null credentials are replaced with empty strings before they are set on the
              // builder.
              builder.UserID = user ?? string.Empty;
              builder.Password = password ?? string.Empty;
              string txtconexion = builder.ConnectionString;
             
              using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(txtconexion))
              {

                  conn.Open();
                  conn.Close();

                  return TipoErrorSQL.SinError;

              }
              
          }

          catch (System.Data.SqlClient.SqlException ex)
          {
              return ErrorSQL.GetTipoErrorByErrorNumber(ex.Number);
          }
          catch (Exception ex)
          {
              if (ex is InvalidOperationException)
                  return TipoErrorSQL.PoolConexionesSobrepasado;
              else
                  return TipoErrorSQL.ErrorNoDefinido;
          }
      }
    }
}
