/*
 * Wraps one Npgsql connection that opens on the first query and stays open until CloseConnection.
 * Errors come back through iErrCode and strErrMsg and are never thrown.
 */
using System;
using System.Data;
using Npgsql;

namespace GenericDBManipulation
{
    public class DataFetcher
    {
        private NpgsqlConnection objConnection;

        public DataFetcher(string strConnString)
        {
            objConnection = new NpgsqlConnection(strConnString);
        }

        public void ExecuteQuery(string strQuery, ref int iErrCode, ref string strErrMsg)
        {
            // Fill also runs statements that return no rows, giving an empty table, so inserts
            // take the same path.
            ExecuteTable(strQuery, ref iErrCode, ref strErrMsg);
        }

        public DataTable ExecuteTable(string strQuery, ref int iErrCode, ref string strErrMsg)
        {
            DataTable dtResult = new DataTable();
            iErrCode = 0;
            try
            {
                //T-SQL "Exec name args" runs as the PostgreSQL function name(args)
                if (strQuery.StartsWith("Exec ", StringComparison.OrdinalIgnoreCase))
                {
                    string[] arrCall = strQuery.Substring(5).Trim().Split(new char[] { ' ' }, 2);
                    // For example, Exec stp_X 'U1', 2 becomes SELECT * FROM stp_X('U1', 2), with
                    // the arguments passed through unchanged.
                    strQuery = "SELECT * FROM " + arrCall[0] + "(" + (arrCall.Length > 1 ? arrCall[1] : "") + ")";
                }
                if (objConnection.State != ConnectionState.Open)
                {
                    objConnection.Open();
                }
                new NpgsqlDataAdapter(strQuery, objConnection).Fill(dtResult);
            }
            catch (Exception ex)
            {
                // Any exception, including a failed open, sets code 1 and leaves the table empty
                // or partly filled.
                iErrCode = 1;
                strErrMsg = ex.Message;
            }
            return dtResult;
        }

        public void CloseConnection()
        {
            objConnection.Close();
        }
    }
}
