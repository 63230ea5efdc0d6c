//Stand-in for ODIN's chk-core authentication (iNetNetAUTH), which cannot be had here:
//it checks the password against the user's one in the OM database.
using System.Data;

namespace iNetNetAUTH
{
    public class ClsNetNetUtility
    {
        private string strOMConString;

        public ClsNetNetUtility(string strConnString)
        {
            strOMConString = strConnString;
        }

        public string AuthenticateUser(string strUserId, string strPassword, string strIP, string strLoginType, string strGroupId, string strStatus, int iType)
        {
            int iErrCode = 0;
            string strErrMsg = "";
            GenericDBManipulation.DataFetcher objDF = new GenericDBManipulation.DataFetcher(strOMConString);
            DataTable dtUser = objDF.ExecuteTable("SELECT 1 FROM USER_MASTER WHERE sUserId = '" + strUserId.Replace("'", "''") + "' AND sGroupId = '" + strGroupId.Replace("'", "''") + "' AND sPassword = '" + FT.iNetNet.CommonMethods.Encrypting(strPassword) + "'", ref iErrCode, ref strErrMsg);
            objDF.CloseConnection();
            return "<Response><Message>" + (dtUser.Rows.Count > 0 ? "Valid Password" : "Invalid Password") + "</Message></Response>";
        }
    }
}
