/*
 * Holds the logged-in user's identity and runs USER_MASTER and SECRET_QUESTION lookups through one
 * helper that opens a DataFetcher, runs a query, closes it and logs any error. GetUser matches the
 * id together with the Base64 SHA-256 digest of the password and copies the first matching row
 * into a new User.
 */
using System;
using System.Data;
using GenericDBManipulation;

namespace FT.TradingBL
{
    public class User
    {
        public string UserId { get; set; }
        public string GroupId { get; set; }
        public string UserCode { get; set; }
        public string Product { get; set; }
        public string SSOInstanceId { get; set; }
        public string OCToken { get; set; }
        public bool LoginThroughOdin { get; set; }

        private static DataTable GetTable(string strConnString, string strQuery)
        {
            int iErrCode = 0;
            string strErrMsg = "";
            DataFetcher objDF = new DataFetcher(strConnString);
            DataTable dtResult = objDF.ExecuteTable(strQuery, ref iErrCode, ref strErrMsg);
            objDF.CloseConnection();
            if (iErrCode != 0)
            {
                FT.LogWriter.WriteLog("User", "GetTable", strErrMsg);
            }
            // On failure the table is empty, so callers see no rows rather than an exception.
            return dtResult;
        }

        public static DataTable GetSecretQuestions(string strConnString)
        {
            // The quoted aliases keep the column names' case, since PostgreSQL folds unquoted
            // names to lower case.
            return GetTable(strConnString, "SELECT nSecretQuestCode AS \"nSecretQuestCode\", sSecretQuestion AS \"sSecretQuestion\" FROM SECRET_QUESTION ORDER BY nSecretQuestCode");
        }

        public bool CheckPasswordSettings(string strUserId, string strGroupId)
        {
            // True when the user's row already has a secret question code; false when there is no
            // such row or the query failed.
            return GetTable(FT.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT 1 FROM USER_MASTER WHERE sUserId = '" + strUserId.Replace("'", "''") + "' AND sGroupId = '" + strGroupId.Replace("'", "''") + "' AND nSecretQuestCode IS NOT NULL").Rows.Count > 0;
        }

        //the user with this id and password, null when they do not match
        public static User GetUser(string strUserId, string strPassword)
        {
            DataTable dtUser = GetTable(FT.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT * FROM USER_MASTER WHERE sUserId = '" + strUserId.Replace("'", "''") + "' AND sPassword = '" + FT.iNetNet.CommonMethods.Encrypting(strPassword) + "'");
            if (dtUser.Rows.Count == 0)
            {
                return null;
            }
            // SSOInstanceId and OCToken stay unset here; the login page fills them.
            User objUser = new User();
            objUser.UserId = Convert.ToString(dtUser.Rows[0]["sUserId"]);
            objUser.GroupId = Convert.ToString(dtUser.Rows[0]["sGroupId"]);
            objUser.UserCode = Convert.ToString(dtUser.Rows[0]["sUserCode"]);
            objUser.Product = Convert.ToString(dtUser.Rows[0]["sProduct"]);
            objUser.LoginThroughOdin = Convert.ToBoolean(dtUser.Rows[0]["bOdin"]);
            return objUser;
        }
    }
}
