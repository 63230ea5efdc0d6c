/*
 * Shared helpers. Encrypting turns text into the Base64 SHA-256 digest that stored passwords and
 * answers are compared against, GetSessionId reads the session id recorded for a user, group and
 * type, and SetUserInfo gathers two connection strings from configuration.
 */
using System;
using System.Configuration;
using System.Data;
using System.Security.Cryptography;
using System.Text;

namespace FT.iNetNet
{
    public class UserInfo
    {
        public string OMConString;
        public string WEBADMINConString;
    }

    public class CommonMethods
    {
        public static string Encrypting(string strText)
        {
            using (SHA256 objSha = SHA256.Create())
            {
                // The same input always gives the same 44-character string, so the digest can be
                // matched with plain equality in SQL.
                return Convert.ToBase64String(objSha.ComputeHash(Encoding.UTF8.GetBytes(strText)));
            }
        }

        public static string GetSessionId(string strUserId, string strGroupId, int iType)
        {
            int iErrCode = 0;
            string strErrMsg = "";
            GenericDBManipulation.DataFetcher objDF = new GenericDBManipulation.DataFetcher(FT.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING);
            DataTable dtSession = objDF.ExecuteTable("SELECT sSessionId FROM USER_SESSION WHERE sUserId = '" + strUserId.Replace("'", "''") + "' AND sGroupId = '" + strGroupId.Replace("'", "''") + "' AND nType = " + iType, ref iErrCode, ref strErrMsg);
            objDF.CloseConnection();
            // An empty string means there was no row or the query failed; the login page records
            // type 0.
            return dtSession.Rows.Count > 0 ? Convert.ToString(dtSession.Rows[0]["sSessionId"]) : "";
        }

        public static UserInfo SetUserInfo(string strUserId)
        {
            UserInfo objUserInfo = new UserInfo();
            objUserInfo.OMConString = ConfigurationManager.ConnectionStrings["OM_CONN_STRING"].ConnectionString;
            objUserInfo.WEBADMINConString = ConfigurationManager.ConnectionStrings["WEBADMIN_CONN_STRING"].ConnectionString;
            return objUserInfo;
        }
    }
}
