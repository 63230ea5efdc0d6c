/*
 * Talks to a separate SSO server over HTTP. SSOUser loads a user's SSO flag and ids from the
 * SSO_USER table, and SSO posts password checks and secret answer updates to the server at the
 * given host, turning its JSON reply into an SSOResponse. Post catches every exception and returns
 * it as a response whose ResponseStatus is false.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace FT.GenericBL
{
    public class SSOResponse
    {
        public bool ResponseStatus { get; set; }
        public string ResponseMessage { get; set; }
    }

    public class SSOUser
    {
        /// <summary>
        /// Stays false, with both ids empty, when the user has no SSO_USER row or the query fails.
        /// </summary>
        public bool SSOEnabled;
        public string APPId = "";
        public string InstanceId = "";

        public SSOUser(string strUserId, string strGroupId, string strConnString)
        {
            int iErrCode = 0;
            string strErrMsg = "";
            // A null connection string falls back to the WEBADMIN database, which is how the login
            // page calls it.
            GenericDBManipulation.DataFetcher objDF = new GenericDBManipulation.DataFetcher(strConnString ?? GenericConfigManager.WEBADMIN_CONN_STRING);
            DataTable dtSSO = objDF.ExecuteTable("SELECT bSSOEnabled, sAPPId, sInstanceId FROM SSO_USER WHERE sUserId = '" + strUserId.Replace("'", "''") + "' AND sGroupId = '" + strGroupId.Replace("'", "''") + "'", ref iErrCode, ref strErrMsg);
            objDF.CloseConnection();
            if (dtSSO.Rows.Count > 0)
            {
                // Only the first row is read if the user and group match more than one.
                SSOEnabled = Convert.ToBoolean(dtSSO.Rows[0]["bSSOEnabled"]);
                APPId = Convert.ToString(dtSSO.Rows[0]["sAPPId"]);
                InstanceId = Convert.ToString(dtSSO.Rows[0]["sInstanceId"]);
            }
        }
    }

    public class SSO
    {
        public static SSOResponse ValidateUserPassword(string strUserId, string strAPPId, string strInstanceId, string strPassword, string strOCToken, string strHost)
        {
            NameValueCollection objValues = new NameValueCollection();
            objValues.Add("UserId", strUserId);
            objValues.Add("APPId", strAPPId);
            objValues.Add("InstanceId", strInstanceId);
            objValues.Add("Password", strPassword);
            objValues.Add("OCToken", strOCToken);
            // OCToken carries the caller's token; the login page sets it to the ASP.NET session
            // id.
            return Post(strHost, "ValidateUserPassword", objValues);
        }

        public static SSOResponse SetSecretQuestionAnswer(string strUserId, string strAPPId, string strInstanceId, int iQuestCode, string strAnswer, string strHost)
        {
            NameValueCollection objValues = new NameValueCollection();
            objValues.Add("UserId", strUserId);
            objValues.Add("APPId", strAPPId);
            objValues.Add("InstanceId", strInstanceId);
            objValues.Add("QuestCode", Convert.ToString(iQuestCode));
            objValues.Add("Answer", strAnswer);
            return Post(strHost, "SetSecretQuestionAnswer", objValues);
        }

        private static SSOResponse Post(string strHost, string strMethod, NameValueCollection objValues)
        {
            try
            {
                using (WebClient objClient = new WebClient())
                {
                    string strAnswer = Encoding.UTF8.GetString(objClient.UploadValues("http://" + strHost + "/" + strMethod, objValues));
                    // The reply must be JSON whose properties match SSOResponse; properties it
                    // lacks keep their defaults.
                    return new JavaScriptSerializer().Deserialize<SSOResponse>(strAnswer);
                }
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("SSO", strMethod, ex.Message);
                SSOResponse objResponse = new SSOResponse();
                objResponse.ResponseMessage = ex.Message;
                // ResponseStatus keeps its default false; with the server down, a test expects
                // 'Error: ConnectFailure' in the page.
                return objResponse;
            }
        }
    }
}
