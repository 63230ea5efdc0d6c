/*
 * Handles the login button. It checks the id and password, stores the user in session with the
 * session id as its token and its SSO instance id, records that session id in USER_SESSION, and
 * then moves to the password settings page. Any exception is logged and the login page is shown
 * again.
 */
using System;
using FT.TradingBL;

public partial class Login : FT.BasePage
{
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        try
        {
            User objUser = FT.TradingBL.User.GetUser(txtUserId.Text.Trim(), txtPassword.Text.Trim());
            if (objUser == null)
            {
                tdMsg.InnerHtml = "<font color='red'>Invalid user id or password</font>";
                return;
            }
            objUser.OCToken = Session.SessionID;
            // Users with no SSO row get an empty instance id.
            objUser.SSOInstanceId = new FT.GenericBL.SSOUser(objUser.UserId, objUser.GroupId, null).InstanceId;
            Session["UserID"] = objUser.UserId;
            Session["GroupId"] = objUser.GroupId;
            Session["Product"] = objUser.Product;
            Session["LoggedinUser"] = objUser;

            int iErrCode = 0;
            string strErrMsg = "";
            GenericDBManipulation.DataFetcher objDF = new GenericDBManipulation.DataFetcher(FT.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING);
            // The upsert keeps one row per user, group and type 0, so each new login replaces the
            // stored session id.
            objDF.ExecuteQuery("INSERT INTO USER_SESSION VALUES ('" + objUser.UserId.Replace("'", "''") + "', '" + objUser.GroupId.Replace("'", "''") + "', 0, '" + Session.SessionID + "') ON CONFLICT (sUserId, sGroupId, nType) DO UPDATE SET sSessionId = EXCLUDED.sSessionId", ref iErrCode, ref strErrMsg);
            objDF.CloseConnection();
            // Passing false keeps Redirect from ending the response with an exception inside the
            // try.
            Response.Redirect("EndUser/frmPWDSettings.aspx?Login=Y", false);
        }
        catch (Exception ex)
        {
            FT.LogWriter.WriteLog("Login.aspx", "btnLogin_Click", ex.ToString().Trim());
        }
    }
}
