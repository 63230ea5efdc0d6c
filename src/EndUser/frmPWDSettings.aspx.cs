/*
 * Lets a signed-in user confirm their password and register a secret question and answer for the
 * forgot-password feature, then emails them a PDF that records the choice. Page_Load may adopt a
 * user session passed in the query string, picks a stylesheet by product and fills the question
 * list on the first request. btnSubmit_Click checks the password through the SSO service, the ODIN
 * authentication call or the stored procedure, depending on how the user logged in. It stores the
 * encrypted password and answer, fills a PDF template and mails it with a logo. When the page was
 * reached with Login=Y, LoginUser then writes script that moves the browser on to the trading
 * pages. Session keys UserID, GroupId and Product carry user state between these steps.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using System.IO;
using System.Data.SqlClient;
using System.Collections.Generic;
using FT.TradingBL;
using FT.iNetNet;
using System.Net.Mail;

public partial class EndUser_frmPWDSettings : FT.EndUserDetails.BasePage
{
//Variable declaration
    protected string  strProduct = "";
    /// <summary>
    /// Holds the Login query value, or "" when it is absent. A value of "Y" in any case makes a
    /// successful submit call LoginUser. A new page object is built for each request, so both
    /// Page_Load and btnSubmit_Click read it again.
    /// </summary>
    protected string strThruLoginPage = string.Empty;

    //Variable declaration end
    protected string strCSS="";

    /// <summary>
    /// Set from the device checks at the start of every Page_Load, before anything that can return
    /// early.
    /// </summary>
    protected bool IsMobileRequest;
    protected bool IsTabletRequest;
   
protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            IsMobileRequest = FT.Utility.IsMobileDevice();
            //START: Added for Tablet view
            IsTabletRequest = FT.Utility.IsTabletDevice();
            //END
     
            /*CSS setting based on the request (Desktop/Mobile/.. devices -START  */
                strCSS = FT.Utility.IncludeCSS("Grid");
            /*CSS setting based on the request (Desktop/Mobile/.. devices -END  */

            strProduct = Convert.ToString(Session["Product"]).ToUpper();
            // A Key together with UserID lets a new tab take over a session: the key must equal
            // the id GetSessionId derives from UserID and GroupId. If GroupId is missing from the
            // query string, ToString on null throws and the outer catch logs it, which skips the
            // rest of the load.
            if (Request.QueryString["Key"] != null && Request.QueryString["UserID"] != null)
            {
                //see if the session id is the same, however it can't be the same since this page is opened in the new tab
                if (CommonMethods.GetSessionId(Request.QueryString["UserID"].ToString().Trim(), Request.QueryString["GroupId"].ToString(), 0) == Request.QueryString["Key"].ToString().Trim())
                {
                    Session["UserID"] = Request.QueryString["UserID"].ToString().Trim();
                    Session["OCSessionId"] = Request.QueryString["Key"].ToString().Trim();
                    Session["ChkSessionId"] = Request.QueryString["Key"].ToString().Trim();
                }
                else
                {
                    // On a key mismatch the method stops here, so the messages are not cleared and
                    // the question list is not filled.
                    return;
                }
            }

            strThruLoginPage = Convert.ToString(Request.QueryString["Login"]);
            if (string.IsNullOrEmpty(strThruLoginPage))
            {
                strThruLoginPage = "";
            }
            // A second hand-off form uses SessionId and takes the group from Session, not the
            // query string. A missing GroupId becomes "" through Convert.ToString.
            if (Request.QueryString["UserID"] != null && Request.QueryString["SessionId"] != null && CommonMethods.GetSessionId(Request.QueryString["UserID"].ToString().Trim(), Convert.ToString(Session["GroupId"]), 0) == Request.QueryString["SessionId"].ToString().Trim())
            {
                Session["UserID"] = Request.QueryString["UserID"].ToString().Trim();
                Session["OCSessionId"] = Request.QueryString["SessionId"].ToString().Trim();                
                Session["ChkSessionId"] = Request.QueryString["SessionId"].ToString().Trim();                
            }            

            // Clears any message left from the previous request. Submit handlers set it again
            // after this runs.
            tdMesg.InnerHtml = "";
            txtPassword.MaxLength = FT.GenericBL.ConfigManager.PASSWORD_LENGTH;
            // The stylesheet link and the question list are built only on the first GET. On
            // postback the controls keep the state restored from the posted page.
            if (!Page.IsPostBack)
            {
                lnkCss.Attributes.Remove("href");

                // Only the product DIET, compared without case, gets its own stylesheet. Any other
                // product, and no product at all, uses the default.
                if (Session["Product"] != null)
                {
                    if (Session["Product"].ToString().ToUpper() == "DIET")
                    {
                        lnkCss.Attributes.Add("href", "../DIET_CSS/styles.css");
                    }
                    else
                    {
                        lnkCss.Attributes.Add("href", "../CSS/styles.css");
                    }
                }
                else
                {
                    lnkCss.Attributes.Add("href", "../CSS/styles.css");
                }

                // Question codes become the item values, and btnSubmit_Click later reads them as
                // an integer.
                DataTable dtSecretQuest = FT.TradingBL.User.GetSecretQuestions(FT.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING);
                if (dtSecretQuest.Rows.Count > 0)
                {
                    ddlSecretQuest.DataSource = dtSecretQuest;
                    ddlSecretQuest.DataValueField = "nSecretQuestCode";
                    ddlSecretQuest.DataTextField = "sSecretQuestion";
                    ddlSecretQuest.DataBind();
                }

                // The placeholder goes in after binding, at index 0, so it stays first even when
                // no questions came back. Its value "0" is what the form resets to after a submit.
                ListItem litem = new ListItem();
                litem.Value = "0";
                litem.Text = "-Select-";
                ddlSecretQuest.Items.Insert(0, litem);
            }

            tdMsg.InnerHtml = "";
            User objUser = FT.SessionManager.GetLoggedinUser;
            // Shows a reminder whenever CheckPasswordSettings reports that the user has no
            // question and answer registered yet.
            if (!objUser.CheckPasswordSettings(objUser.UserId, objUser.GroupId))
            {
                tdMsg.InnerHtml = "<font color='red'>You have not registered your secret question and answer for Forgot password utility. Kindly register for the same</font>";
            }
            txtPassword.Focus();
        }
        catch (Exception ex)
        {
            // Any failure is only logged, and the page renders with whatever was set before the
            // exception.
            FT.LogWriter.WriteLog("EndUser/frmPWDSettings.aspx", "Page_Load", ex.ToString().Trim());
        }
    }

    /// <summary>
    /// Reads the user's details, checks the password on the route that matches the login type,
    /// stores the settings, then builds and mails the PDF. Outcomes reach the browser through
    /// tdMesg and hidSubmit.
    /// </summary>
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        try
        {
            string strSPName = "";
            string strdummy = "";
            string strUserId = "";
            string strGroupId = "";
            string strClientName = "";
            string strClientFax = "";
            string strSAFName = "";
            string strSALName = "";
            string strSAPAN = "";
            string strPdfPwd = string.Empty;
            int iErrCode = 0;
            // hidSubmit stays "N" unless a PDF is built and SendMail has been called.
            hidSubmit.Value = "N";

            DataTable dtclient = new DataTable();
            strThruLoginPage = Convert.ToString(Request.QueryString["Login"]);
            if (string.IsNullOrEmpty(strThruLoginPage))
            {
                strThruLoginPage = "";
            }
            string strTemplatePdf = FT.GenericBL.ConfigManager.SECRETQA_PDF_TEMPLATE_PATH;
            string strTagMapPath = FT.GenericBL.ConfigManager.SECRETQA_PDF_TEMPLATE_TAGMAP_PATH;
            if (Session["UserID"] != null)
            {
                strUserId = Convert.ToString(Session["UserID"]);
            }
            if (Session["GroupId"] != null)
            {
                strGroupId = Convert.ToString(Session["GroupId"]);
            }
            DateTime currDate = DateTime.Now;
            // The file name is built as <attachment folder>\<UserID>_yyyyMMdd_HHmmss.pdf. Two
            // submits by one user within the same second would get the same name.
            string strAttachmentPath = FT.GenericBL.ConfigManager.FORGOTPWD_MAIL_ATTACHMENT_PATH + @"\" + strUserId + "_" + currDate.ToString("yyyyMMdd") + "_" + currDate.ToString("HHmmss") + ".pdf";
            dtclient = FT.GenericBL.GenericMethods.GetUserDetails(strUserId, strGroupId);
            
            string strPW = txtPassword.Text.Trim();
            // Only the encrypted form of the password goes to the stored procedure. The SSO and
            // ODIN checks below read the plain text from the textbox again.
            strPW = CommonMethods.Encrypting(strPW);
            // Picking the placeholder gives 0 here, and nothing in this method rejects it.
            int intSecQid = Convert.ToInt32(ddlSecretQuest.SelectedValue);
            string strQuestion = ddlSecretQuest.SelectedItem.Text.ToString();
            // The plain answer is kept for the PDF text, while the encrypted copy goes to the
            // database.
            string strQAnswer = txtSecretAns.Text.Trim();
            string strSecretAnswer = txtSecretAns.Text.Trim();
            strSecretAnswer = CommonMethods.Encrypting(strSecretAnswer.Trim());
            //Get the data
            string strEmail = "", strMobile = "";
            string strClientAddress1 = "";
            string strClientAddress2 = "";
            string strClientPIN = "";
            string strClientCity = "";
    
            if (dtclient != null)
            {
                if (dtclient.Rows.Count > 0)
                {
                    strClientAddress1 = Convert.ToString(dtclient.Rows[0]["sAddress1"]).Trim();
                    strClientAddress2 = Convert.ToString(dtclient.Rows[0]["sAddress2"]).Trim();
                    strClientPIN = Convert.ToString(dtclient.Rows[0]["sPIN"]).Trim();
                    strClientCity = Convert.ToString(dtclient.Rows[0]["sCity"]).Trim();

                    try
                    {
                        // A DBNull converts to "", so empty columns are skipped. A non-empty value
                        // is cast to byte[] and uncompressed. Any error in this block is swallowed
                        // and leaves email and mobile as "".
                        if (dtclient.Rows[0]["sEmail"] != null && Convert.ToString(dtclient.Rows[0]["sEmail"]) != string.Empty && Convert.ToString(dtclient.Rows[0]["sEmail"]) != "")
                        {
                            strEmail = FT.GenericBL.GenericMethods.UnCompress((byte[])dtclient.Rows[0]["sEmail"]);
                        }
                        if (dtclient.Rows[0]["sMobile"] != null && Convert.ToString(dtclient.Rows[0]["sMobile"]) != string.Empty && Convert.ToString(dtclient.Rows[0]["sMobile"]) != "")
                        {
                            strMobile = FT.GenericBL.GenericMethods.UnCompress((byte[])dtclient.Rows[0]["sMobile"]);
                        }
                    }
                    catch (Exception ex)
                    {
                    }

                    // When sFax is blank, the value falls back to sFaxOff.
                    strClientFax = Convert.ToString(dtclient.Rows[0]["sFax"]).Trim();
                    //If sFax is empty get the Fax Number from Office Telephone no
                    if (strClientFax.Trim() == "")
                    {
                        strClientFax = Convert.ToString(dtclient.Rows[0]["sFaxOff"]).Trim();
                    }
                    // The group id from the database row replaces the Session value. This is the
                    // one used in the procedure call and in the ODIN check.
                    strGroupId = Convert.ToString(dtclient.Rows[0]["sGroupId"]).Trim();
                    strSAFName = Convert.ToString(dtclient.Rows[0]["SAFName"]).Trim();
                    strSALName = Convert.ToString(dtclient.Rows[0]["SALName"]).Trim();
                    // For example, SAFName "First" and SALName "Last" give "First Last". Blank
                    // parts still leave the separating space.
                    strClientName = strSAFName + " " + strSALName;
                    strSAPAN = Convert.ToString(dtclient.Rows[0]["SAPAN"]).Trim();
                }
            }
            bool isPasswordProtected = false;
            List<string> toAddressList = new List<string>();
            // The mail has one recipient. If the email came back empty, the address fails inside
            // SendMail, which logs the error and does not throw it.
            toAddressList.Add(strEmail);
            /// Main function starts
            List<string> filePaths = new List<string>();
            // When protection is ON, the generated PDF is attached only if a PAN exists, and the
            // PAN becomes its password. With protection ON but no PAN, the mail carries only the
            // logo. When protection is off, the PDF is attached without a password.
            if (FT.GenericBL.ConfigManager.PDF_PASSWORD_PROTECTION == "ON")
            {
                if (strSAPAN.Length > 0)
                {
                    strPdfPwd = strSAPAN; //using pan as pdf password
                    isPasswordProtected = true;
                    filePaths.Add(strAttachmentPath); 
                }
            }
            else
            {
                strPdfPwd = string.Empty;
                isPasswordProtected = false;
                filePaths.Add(strAttachmentPath);
            }

            // The logo file is attached in every case.
            filePaths.Add(FT.GenericBL.ConfigManager.FORGOTPWD_MAIL_ATTACHMENT_PATH + @"\" + "clientlogo.gif");
            string strBody;
            strBody = FT.GenericBL.GenericMethods.CreateMailBody(strUserId, strClientName, isPasswordProtected);
            User objUser = FT.SessionManager.GetLoggedinUser;

            FT.GenericBL.SSOUser objSSOUser = null;
            // For SSO users, the password must pass SSO validation and the question must save in
            // SSO before any database work. Either failure shows the SSO message and returns, so
            // the inputs are not cleared.
            if (FT.GenericBL.GenericConfigManager.IS_SSO_ENABLED)
            {
                objSSOUser = new FT.GenericBL.SSOUser(objUser.UserId, objUser.GroupId, null);

                if (objSSOUser.SSOEnabled)
                {
                    FT.GenericBL.SSOResponse objSSOResp = FT.GenericBL.SSO.ValidateUserPassword(objUser.UserId,
                        objSSOUser.APPId, objUser.SSOInstanceId, txtPassword.Text.Trim(), objUser.OCToken,
                        FT.GenericBL.GenericConfigManager.SSO_HOST_IP_ADDRESS);

                    if (objSSOResp.ResponseStatus)
                    {
                        objSSOResp = FT.GenericBL.SSO.SetSecretQuestionAnswer(objUser.UserId, objSSOUser.APPId,
                            objSSOUser.InstanceId, intSecQid, txtSecretAns.Text.Trim(), FT.GenericBL.GenericConfigManager.SSO_HOST_IP_ADDRESS);

                        if (!objSSOResp.ResponseStatus)
                        {
                            hidSubmit.Value = "N";
                            tdMesg.InnerHtml = "<font color='red'>" + objSSOResp.ResponseMessage + "</font>";
                            return;
                        }
                    }
                    else
                    {
                        hidSubmit.Value = "N";
                        tdMesg.InnerHtml = "<font color='red'>" + objSSOResp.ResponseMessage + "</font>";
                        return;
                    }
                }
            }


    // ODIN logins check the password first and then call the procedure with flag 'N'. Other logins
    // leave the check to the procedure's result.
    if (objUser.LoginThroughOdin)
    {
        //validate the password to the chk-core, only for the odin login
        string strPasswordStatus = "Valid Password";
        // SSO-enabled users were already validated above, so for them the status keeps its default
        // of "Valid Password".
        if (objSSOUser == null || !objSSOUser.SSOEnabled)
        {
            //for SSO disabled users for SSO enabled and odin users password checking done at the prior step
            iNetNetAUTH.ClsNetNetUtility authentication = new iNetNetAUTH.ClsNetNetUtility(FT.iNetNet.CommonMethods.SetUserInfo(Convert.ToString(this.Session["UserID"])).OMConString);
            string strPasswordCheckResp = authentication.AuthenticateUser(strUserId, txtPassword.Text.Trim(), "", "ODIN", strGroupId, FT.GenericBL.ConfigManager.XPLAZA_ACTIVE_STATUS, 0);
            // The authentication reply is parsed for its Message element, and only the exact text
            // "Valid Password" after trimming lets the update go ahead.
            strPasswordStatus = GetAttribute(strPasswordCheckResp, "Message");
        }

        if (strPasswordStatus.Trim() == "Valid Password")
        {
            //proceed with the set of secret questions and answers
            GenericDBManipulation.DataFetcher objDF = new GenericDBManipulation.DataFetcher(FT.iNetNet.CommonMethods.SetUserInfo(Convert.ToString(this.Session["UserID"])).WEBADMINConString);
            // String arguments go through EscapeSql, while the question id is an int and is joined
            // in as a number.
            strSPName = "Exec stp_UpdatePasswordSettings '" + EscapeSql(strUserId.Trim()) + "', '" + EscapeSql(strPW.Trim()) + "', " + intSecQid + ", '" + EscapeSql(strSecretAnswer.Trim()) + "', 'N', '" + EscapeSql(strGroupId) + "'";
            objDF.ExecuteQuery(strSPName, ref iErrCode, ref strdummy);
            objDF.CloseConnection();

            // The data layer reports success as error code 0.
            if (iErrCode == 0)
            {
                tdMesg.InnerHtml = "<font color='green'>Password settings updated successfully</font>";

                //Create PDF here..
                StreamReader objSRdr = new StreamReader(strTemplatePdf);
                StringBuilder otmplData = new StringBuilder(objSRdr.ReadToEnd());
                // Placeholders in the template are replaced with the user id, the name, the
                // question text and the answer in plain text.
                otmplData.Replace("%%=CLIENTID=%%", strUserId).Replace("%%=NAME=%%", strClientName);
                otmplData.Replace("%%=QUESTION=%%", strQuestion).Replace("%%=ANSWER=%%", strQAnswer);

                bool bIsPDF = FT.GenericBL.GenericMethods.GeneratePasswordPdf(strAttachmentPath, otmplData, strTagMapPath, strPdfPwd);
                // The reader is disposed only after GeneratePasswordPdf returns normally.
                objSRdr.Dispose();

                if (bIsPDF)
                {
                    SendMail(
                        FT.GenericBL.ConfigManager.FORGORPWD_FROM_MAILADDR,
                        toAddressList, FT.GenericBL.ConfigManager.FORGOTPWD_MAIL_SUBJECT, strBody.ToString(),
                        filePaths, true);
                    hidSubmit.Value = "Y";
                }
                else
                {
                    tdMesg.InnerHtml = "<font color='red'>Error occured while generating pdf</font>";
                }

                // The move to the trading pages happens after any successful update, even when
                // building the PDF failed.
                if (strThruLoginPage.ToUpper() == "Y")
                {
                    LoginUser(objUser, objUser.LoginThroughOdin);
                }
            }
            else
            {
                hidSubmit.Value = "N";
                tdMesg.InnerHtml = "<font color='red'>Error occurred, while updating Password settings</font>";
            }
        }
        else
        {
            hidSubmit.Value = "N";
            tdMesg.InnerHtml = "<font color='red'>Password provided is incorrect</font>";
        }
    }
    else
    {
        // Flag "N" is passed for SSO-enabled users and "Y" for everyone else.
        string strUpdateTable = "Y";

        if (objSSOUser != null && objSSOUser.SSOEnabled)
            strUpdateTable = "N";

        GenericDBManipulation.DataFetcher objDF = new GenericDBManipulation.DataFetcher(FT.iNetNet.CommonMethods.SetUserInfo(Convert.ToString(this.Session["UserID"])).WEBADMINConString);
        strSPName = "Exec stp_UpdatePasswordSettings '" + EscapeSql(strUserId.Trim()) + "', '" + EscapeSql(strPW.Trim()) + "', " + intSecQid + ", '" + EscapeSql(strSecretAnswer.Trim()) + "', '" + strUpdateTable.Trim() + "', '" + EscapeSql(strGroupId) + "'";
        DataTable dtResult = new DataTable();
        // The procedure returns a table, and a first cell of "0" counts as success. Any other
        // value, or no rows at all, is shown as an incorrect password.
        dtResult = objDF.ExecuteTable(strSPName, ref iErrCode, ref strdummy);
        objDF.CloseConnection();
        if (iErrCode == 0)
        {
            if (dtResult.Rows.Count > 0)
            {
                string strResult = Convert.ToString(dtResult.Rows[0][0]);
                if (strResult.Trim() == "0")
                {
                    tdMesg.InnerHtml = "<font color='green'>Password settings updated successfully</font>";
                    //Create PDF here..
                    StreamReader objSRdr = new StreamReader(strTemplatePdf);
                    StringBuilder otmplData = new StringBuilder(objSRdr.ReadToEnd());
                    otmplData.Replace("%%=CLIENTID=%%", strUserId).Replace("%%=NAME=%%", strClientName);
                    otmplData.Replace("%%=QUESTION=%%", strQuestion).Replace("%%=ANSWER=%%", strQAnswer);

                    bool bIsPDF = FT.GenericBL.GenericMethods.GeneratePasswordPdf(strAttachmentPath, otmplData, strTagMapPath, strPdfPwd);
                    objSRdr.Dispose();

                    if (bIsPDF)
                    {
                        SendMail(FT.GenericBL.ConfigManager.FORGORPWD_FROM_MAILADDR, toAddressList, FT.GenericBL.ConfigManager.FORGOTPWD_MAIL_SUBJECT, strBody.ToString(), filePaths, true);
                        hidSubmit.Value = "Y";
                    }
                    else
                    {
                        hidSubmit.Value = "N";
                        tdMesg.InnerHtml = "<font color='red'>Error occured while generating pdf</font>";
                    }
                    if (strThruLoginPage.ToUpper() == "Y")
                    {
                        LoginUser(objUser, objUser.LoginThroughOdin);
                    }
                }
                else
                {
                    hidSubmit.Value = "N";
                    tdMesg.InnerHtml = "<font color='red'>Password provided is incorrect</font>";
                }

                dtResult.Dispose();

                
            } else {
                    
               hidSubmit.Value = "N";
               tdMesg.InnerHtml = "<font color='red'>Password provided is incorrect</font>";
            }
               
            
        }
        else
        {
            hidSubmit.Value = "N";
            tdMesg.InnerHtml = "<font color='red'>Error occurred, while updating Password settings</font>";
            // strdummy carries the error text from the data layer into the log.
            FT.LogWriter.WriteLog("EndUser/frmPWDSettings.aspx", "btnSubmit_Click", strdummy);
        }
    }
            // add to the SSO_USER_SET_SQ_QA table if not present
            if (FT.GenericBL.GenericConfigManager.IS_SSO_ENABLED && !objSSOUser.SSOEnabled && iErrCode == 1 && FT.GenericBL.GenericConfigManager.IS_SSO_UPDATE_FROM_WEBADMIN)
            {
                FT.GenericBL.SSO.SetSecretQuestionAnswer(objUser.UserId, objSSOUser.APPId, objSSOUser.InstanceId, intSecQid,
                                txtSecretAns.Text.Trim(), FT.GenericBL.GenericConfigManager.SSO_HOST_IP_ADDRESS);
            }

            // Reached after every outcome that does not return, so the password and answer are not
            // sent back filled in.
            txtPassword.Text = "";
            ddlSecretQuest.SelectedValue = "0";
            txtSecretAns.Text = "";
        }
        catch (Exception ex)
        {
            // hidSubmit keeps whatever value it had when the exception was thrown.
            tdMesg.InnerHtml = "<font color='red'>Error occurred, while updating Password settings</font>";
            FT.LogWriter.WriteLog("EndUser/frmPWDSettings.aspx", "btnSubmit_Click", ex.ToString().Trim());
        }
    }

    /// <summary>
    /// Doubles each single quote, so O'Neil becomes O''Neil inside a quoted SQL literal. Null
    /// passes through and then joins into the statement as empty text.
    /// </summary>
    private static string EscapeSql(string strValue)
    {
        return strValue == null ? null : strValue.Replace("'", "''");
    }

/// <summary>
/// Returns the text between the first opening tag and the first closing tag. For example, "Message"
/// becomes &lt;Message&gt; and &lt;/Message&gt;, and &lt;R&gt;&lt;Message&gt;Valid
/// Password&lt;/Message&gt;&lt;/R&gt; gives "Valid Password". When the closing tag is missing,
/// Substring gets a negative length and throws, and the catch returns "".
/// </summary>
private string GetAttribute(string XMLString, string nodeString)
        {
            try
            {
                int iStart = 0;
                int iEnd = 0;
                int iLen = 0;

                string strLookFor = nodeString;
                string strLookForEnd = nodeString;

                if (strLookFor.StartsWith("<") == false)
                {
                    strLookFor = "<" + strLookFor;
                }
                if (strLookFor.EndsWith(">") == false)
                {
                    strLookFor = strLookFor + ">";
                }

                if (strLookForEnd.StartsWith("</") == false)
                {
                    strLookForEnd = "</" + strLookForEnd;
                }
                if (strLookForEnd.EndsWith(">") == false)
                {
                    strLookForEnd = strLookForEnd + ">";
                }

                iStart = XMLString.IndexOf(strLookFor);
                iLen = iStart + strLookFor.Length;
                iEnd = XMLString.IndexOf(strLookForEnd);
                return XMLString.Substring(iLen, iEnd - iLen);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns "" after a send and the exception message if anything fails, after logging it.
        /// Callers get no exception from it.
        /// </summary>
        public static string SendMail(string strFromAddress, List<string> lstToAddress, string strSubject, string strBody, List<string> lstFilePaths, bool bIsHtml)
        {
            string strErrMsg = string.Empty;

            try
            {
                MailMessage objMailMessage = new MailMessage();
                objMailMessage.From = new MailAddress(strFromAddress);

                if (bIsHtml)
                {
                    objMailMessage.IsBodyHtml = true;
                }

                objMailMessage.Body = strBody;
                objMailMessage.Subject = strSubject;

                // Each address is parsed by MailAddress, so an empty or malformed one throws and
                // ends the send.
                for (int i = 0; i < lstToAddress.Count; i++)
                {
                    objMailMessage.To.Add(new MailAddress(lstToAddress[i]));
                }

                objMailMessage.Priority = MailPriority.High;

                for (int i = 0; i < lstFilePaths.Count; i++)
                {
                    // Each path is opened as a file attachment, and a missing file throws before
                    // anything is sent.
                    Attachment objAttach = new Attachment(lstFilePaths[i]);
                    objMailMessage.Attachments.Add(objAttach);
                }

                int intPort = 0;
                SmtpClient objSmtpClient = new SmtpClient();
                objSmtpClient.Host = ConfigurationManager.AppSettings["SMTPHost"];

                // A missing or non-numeric SMTPPort leaves the port at 0, because TryParse sets
                // its out value to 0 when it fails.
                Int32.TryParse(ConfigurationManager.AppSettings["SMTPPort"], out intPort);
                objSmtpClient.Port = intPort;

                // SSL stays on unless the setting is exactly "false".
                if (ConfigurationManager.AppSettings["SMTPSSL"] == "false")
                {
                    objSmtpClient.EnableSsl = false;
                }
                else
                {
                    objSmtpClient.EnableSsl = true;
                }

                // Mail goes straight to the network only when the setting is exactly "N". Any
                // other value, or no value, uses the IIS pickup directory.
                if (ConfigurationManager.AppSettings["SMTPDeliveryMethod_IIS"] == "N")
                {
                    objSmtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
                }
                else
                {
                    objSmtpClient.DeliveryMethod = SmtpDeliveryMethod.PickupDirectoryFromIis;
                }


                objSmtpClient.Credentials = new System.Net.NetworkCredential(ConfigurationManager.AppSettings["SMTPUserName"], ConfigurationManager.AppSettings["SMTPPassword"]);
                objSmtpClient.Send(objMailMessage);
            }
            catch (Exception ex)
            {
                strErrMsg = ex.Message;
                FT.LogWriter.WriteLog("Function.cs", "SendMail", ex.Message);
            }

            return strErrMsg;
        }

protected void btnClear_Click(object sender, EventArgs e)
    {
        // Passing false does not end the response at once, and the browser then loads the page
        // again with a plain GET that resets the form.
        Response.Redirect("frmPWDSettings.aspx", false);
    }

    private void LoginUser(User objUser, bool bLoginThroughOdin)
    {
        try
        {
            // The script tags are written straight into the response, ahead of the page's own
            // markup.
            Response.Write("<script language=\"javascript\" src=\"" + FT.BasePage.JSFolder + "Function.js\" type=\"text/javascript\"></script>");
            Response.Write("<script language=\"javascript\" src=\"" + FT.BasePage.JSFolder + "Login.js\" type=\"text/javascript\"></script>");
            // The ProxyParams value is encoded so it can sit inside the quoted script string. When
            // it is absent, it becomes empty text.
            string strParams = HttpUtility.JavaScriptStringEncode(Convert.ToString(Request.QueryString["ProxyParams"]));

            // ODIN users open the NetNet trading page in a window named after UserCode, while
            // other users open NetNetAllied in one named after UserId. In both cases the current
            // window goes to Message.aspx.
            if (bLoginThroughOdin)
                Response.Write("<script>window.location.replace('../Message.aspx');OpenWindow('../Trading/NetNet.aspx?" + strParams + "','hMain" + objUser.UserCode + "');</script>");
            else
                Response.Write("<script>window.location = '../Message.aspx';OpenWindow('../NetNetAllied.aspx','hMain" + objUser.UserId + "');</script>");
        }
        catch (Exception ex)
        {
            // Any error here is logged, and the successful update message still renders.
            FT.GenericBL.ErrorLog.WriteLog("PWDSettings", "LoginUser", FT.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }
}
