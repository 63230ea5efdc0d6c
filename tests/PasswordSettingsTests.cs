/*
 * End-to-end xUnit tests that log in and post forms over HTTP against the running site. They check
 * the returned HTML, the USER_MASTER row, the mail files in run/mail/new with the PDFs they carry,
 * and the JSON file the SSO server writes. Each instance keeps its own cookies, last URL and last
 * page, so Post can replay the hidden ASP.NET fields of the page it last received, and a second
 * instance acts as a second browser.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using FT.iNetNet;
using GenericDBManipulation;
using iTextSharp.text.pdf;
using Xunit;

//drives the site through the host that ./start.sh starts, as a browser does
public class PasswordSettingsTests
{
    const string Site = "http://127.0.0.1:8080/";
    const string ConnString = "Host=127.0.0.1;Database=webadmin;Username=webadmin;Password=webadmin";
    /// <summary>
    /// The folder four levels above the test binaries is taken as the repository root.
    /// </summary>
    static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
    /// <summary>
    /// The cookies keep one ASP.NET session across all requests made by an instance.
    /// </summary>
    readonly CookieContainer objCookies = new CookieContainer();
    readonly HttpClient objClient;
    string strUrl, strPage;

    public PasswordSettingsTests()
    {
        objClient = new HttpClient(new HttpClientHandler { CookieContainer = objCookies });
    }

    /// <summary>
    /// Blocks on the task; after redirects RequestUri is the final address, and later posts go
    /// there.
    /// </summary>
    void Send(Task<HttpResponseMessage> objTask)
    {
        strUrl = objTask.Result.RequestMessage.RequestUri.ToString();
        strPage = objTask.Result.Content.ReadAsStringAsync().Result;
    }

    void Post(params string[] arrFields)
    {
        // Collects hidden fields whose names start with two underscores, such as __VIEWSTATE, as
        // rendered with name before id. The arguments then add or override fields in pairs, for
        // example ("txtPassword", "x", "btnSubmit", "Submit").
        var dictForm = Regex.Matches(strPage, "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"").Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
        for (int i = 0; i < arrFields.Length; i += 2)
        {
            dictForm[arrFields[i]] = arrFields[i + 1];
        }
        Send(objClient.PostAsync(strUrl, new FormUrlEncodedContent(dictForm)));
    }

    void Login(string strUserId, string strPassword = "Pass@123")
    {
        Send(objClient.GetAsync(Site + "Login.aspx"));
        // Naming btnLogin in the form makes ASP.NET raise its click handler.
        Post("txtUserId", strUserId, "txtPassword", strPassword, "btnLogin", "Login");
    }

    void Submit(string strPassword, string strAnswer)
    {
        //the page names the PDF by the second and SendMail leaves it open: one save a second
        Thread.Sleep(1000);
        // Question code 2 is always chosen, and later checks expect its text in the PDF.
        Post("txtPassword", strPassword, "ddlSecretQuest", "2", "txtSecretAns", strAnswer, "btnSubmit", "Submit");
    }

    static DataRow Stored(string strUserId)
    {
        int iErrCode = 0;
        string strErrMsg = "";
        return new DataFetcher(ConnString).ExecuteTable("SELECT nSecretQuestCode, sSecretAnswer FROM USER_MASTER WHERE sUserId = '" + strUserId + "'", ref iErrCode, ref strErrMsg).Rows[0];
    }

    static string[] Mails(string strTo)
    {
        // The files are ordered oldest first and filtered on the To header line, so Last() is the
        // newest mail for that address.
        return Directory.GetFiles(Root + "/run/mail/new").OrderBy(File.GetLastWriteTimeUtc).Select(File.ReadAllText).Where(m => m.Contains("\nTo: " + strTo + "\n")).ToArray();
    }

    //logs in, saves a new answer, and checks the green line, the stored row, and the one new mail with its PDF, encrypted when a PAN is given
    string SaveAndCheck(string strUserId, string strPassword, string strName, string strPan)
    {
        // A fresh Guid answer makes both the stored digest and the PDF text unique to this run.
        string strAnswer = Guid.NewGuid().ToString("N");
        string strTo = strUserId.ToLower() + "@client.test";
        // Counting before the login lets the check below demand exactly one new mail.
        int iMails = Mails(strTo).Length;
        Login(strUserId);
        Submit(strPassword, strAnswer);
        Assert.Contains("<font color='green'>Password settings updated successfully</font>", strPage);
        // After a successful save the page sets hidSubmit to Y and resets the question and answer
        // fields.
        Assert.Contains("name=\"hidSubmit\" value=\"Y\"", strPage);
        Assert.Contains("<option selected=\"selected\" value=\"0\">-Select-</option>", strPage);
        Assert.Contains("<input type=\"text\" name=\"txtSecretAns\" id=\"txtSecretAns\" />", strPage);
        Assert.Equal(2, Stored(strUserId)["nSecretQuestCode"]);
        // The answer is stored as the same digest that Encrypting gives.
        Assert.Equal(CommonMethods.Encrypting(strAnswer), Stored(strUserId)["sSecretAnswer"]);

        string[] arrMails = Mails(strTo);
        Assert.Equal(iMails + 1, arrMails.Length);
        string strMail = arrMails.Last();
        Assert.Contains("From: support@ft.test\n", strMail);
        Assert.Contains("Subject: Your secret question and answer\n", strMail);
        Assert.Contains("Dear " + strName + ",", strMail);
        Assert.Equal(strPan != "", strMail.Contains("open it with your PAN"));
        Assert.Contains("content-type: image/gif; name=\"Mails\\\\clientlogo.gif\"", strMail);
        // Takes the Base64 body that follows the PDF part's headers, up to the dash of the next
        // MIME boundary.
        byte[] arrPdf = Convert.FromBase64String(Regex.Match(strMail, "content-type: application/pdf;.*?\n\n([^-]+)", RegexOptions.Singleline).Groups[1].Value);
        if (strPan != "")
        {
            // This proves the PDF is encrypted; below, the PAN opens it, and an empty PAN opens an
            // unencrypted one.
            Assert.Throws<BadPasswordException>(() => new PdfReader(arrPdf));
        }
        string strPdf = Encoding.ASCII.GetString(new PdfReader(arrPdf, Encoding.ASCII.GetBytes(strPan)).GetPageContent(1));
        Assert.Contains("Client Id: " + strUserId, strPdf);
        Assert.Contains("Name: " + strName, strPdf);
        Assert.Contains("Question: What was the name of your first school?", strPdf);
        Assert.Contains("Answer: " + strAnswer, strPdf);
        return strAnswer;
    }

    //logs in, tries to save, and checks that the page shows this red line and nothing is stored or mailed
    void RefuseAndCheck(string strUserId, string strPassword, string strMessage)
    {
        int iMails = Mails(strUserId.ToLower() + "@client.test").Length;
        Login(strUserId);
        Submit(strPassword, "refused");
        Assert.Contains("<font color='red'>" + strMessage, strPage);
        Assert.Contains("name=\"hidSubmit\" value=\"N\"", strPage);
        // A refused save leaves the question code NULL, which assumes the user had none before.
        Assert.Equal(DBNull.Value, Stored(strUserId)["nSecretQuestCode"]);
        Assert.Equal(iMails, Mails(strUserId.ToLower() + "@client.test").Length);
    }

    [Fact]
    public void ViewListsQuestionsStylesheetAndNotRegisteredLine()
    {
        Login("NET01", "wrong");
        Assert.EndsWith("Login.aspx", strUrl);
        Assert.Contains("<font color='red'>Invalid user id or password</font>", strPage);
        // With no user logged in, the page still renders the question list.
        Send(objClient.GetAsync(Site + "EndUser/frmPWDSettings.aspx"));
        Assert.Contains("href=\"../CSS/styles.css\"", strPage);
        Assert.Contains("-Select-", strPage);

        Login("NET01");
        Assert.EndsWith("EndUser/frmPWDSettings.aspx?Login=Y", strUrl);
        Assert.Contains("href=\"../CSS/styles.css\"", strPage);
        Assert.Contains("maxlength=\"20\"", strPage);
        Assert.Matches("<option value=\"0\">-Select-</option>\\s*<option value=\"1\">What is your favourite colour\\?</option>", strPage);
        Assert.Contains("<font color='red'>You have not registered your secret question and answer", strPage);

        // DIET01 gets its own stylesheet folder and no not-registered warning.
        Login("DIET01");
        Assert.Contains("href=\"../DIET_CSS/styles.css\"", strPage);
        Assert.DoesNotContain("You have not registered", strPage);

    }

    [Fact]
    public void SaveStoresAndMailsEncryptedPdf()
    {
        SaveAndCheck("SAVE01", "Pass@123", "Sara Vel", "ABCPV3456C");
        RefuseAndCheck("NET01", "wrong", "Password provided is incorrect");

        // A second instance has its own cookies, so two users can submit at the same time.
        PasswordSettingsTests objOther = new PasswordSettingsTests();
        Login("SAVE01");
        objOther.Login("LOGIN01");
        // Waits for the start of the next second so both saves fall within one second, and both
        // must still succeed.
        Thread.Sleep(1000 - DateTime.Now.Millisecond);
        Parallel.Invoke(() => Submit("Pass@123", "same second"), () => objOther.Submit("Pass@123", "same second"));
        Assert.Contains("<font color='green'>", strPage);
        Assert.Contains("<font color='green'>", objOther.strPage);

        //the host restarts the site when Web.config changes and drops the requests that come meanwhile
        string strConfig = Root + "/src/Web.config", strText = File.ReadAllText(strConfig);
        // With protection OFF the PDF is unencrypted and the mail has no PAN line, which is
        // checked by passing an empty PAN.
        File.WriteAllText(strConfig, strText.Replace("\"PDF_PASSWORD_PROTECTION\" value=\"ON\"", "\"PDF_PASSWORD_PROTECTION\" value=\"OFF\""));
        // Two seconds give the host time to restart before the next request.
        Thread.Sleep(2000);
        try
        {
            SaveAndCheck("SAVE01", "Pass@123", "Sara Vel", "");
        }
        finally
        {
            // Restores the file even when the check fails, so later tests see protection ON.
            File.WriteAllText(strConfig, strText);
            Thread.Sleep(2000);
        }
    }

    [Fact]
    public void OdinPasswordCheckedByChkCore()
    {
        SaveAndCheck("ODIN01", "Pass@123", "Om Din", "ABCPD5678E");
        RefuseAndCheck("ODIN02", "wrong", "Password provided is incorrect");
    }

    [Fact]
    public void SsoPasswordCheckedAndAnswerSetAtSsoServer()
    {
        string strAnswer = SaveAndCheck("SSO01", "Sso@2468", "Sam Sen", "ABCPS7890G");
        // The SSO server records the question code and the answer as plain text in its JSON file.
        Assert.Contains("\"SSO01\": {\"QuestCode\": \"2\", \"Answer\": \"" + strAnswer + "\"}", File.ReadAllText(Root + "/run/sso.json"));
        // SSO02's password is checked by the SSO server, which rejects this one.
        RefuseAndCheck("SSO02", "Pass@123", "SSO: the password does not match");
    }

    [Fact]
    public void SsoServerDownRefusesSsoUserOnly()
    {
        // Stops the SSO server process by matching its command line.
        Process.Start("pkill", "-f stubs/sso.py").WaitForExit();
        try
        {
            // An SSO user is refused with the connection error, while a non-SSO user still saves.
            RefuseAndCheck("SSO02", "Sso@2468", "Error: ConnectFailure");
            SaveAndCheck("SAVE01", "Pass@123", "Sara Vel", "ABCPV3456C");
        }
        finally
        {
            // Restarts the server detached with setsid so it outlives this call, appending its
            // output to a log.
            Process.Start(new ProcessStartInfo("bash", "-c \"setsid /usr/bin/python3 stubs/sso.py 127.0.0.1:8095 run/sso.json >>run/sso.log 2>&1 &\"") { WorkingDirectory = Root, UseShellExecute = false }).WaitForExit();
        }
    }

    [Fact]
    public void ContinueLoginWritesScripts()
    {
        Login("LOGIN01");
        Submit("Pass@123", "continue");
        // The response starts with the two script includes from the JS folder, then goes to the
        // message page and opens the main window.
        Assert.StartsWith("<script language=\"javascript\" src=\"../JS/Function.js\" type=\"text/javascript\"></script><script language=\"javascript\" src=\"../JS/Login.js\" type=\"text/javascript\"></script><script>window.location = '../Message.aspx';OpenWindow('../NetNetAllied.aspx','hMainLOGIN01');</script>", strPage);

        Login("ODIN01");
        Send(objClient.GetAsync(Site + "EndUser/frmPWDSettings.aspx?Login=Y&ProxyParams=Name%3DO%27Neil"));
        Submit("Pass@123", "continue");
        Assert.Contains("<script>window.location.replace('../Message.aspx');OpenWindow('../Trading/NetNet.aspx?Name=O\\u0027Neil','hMainOC101');</script>", strPage);

        // Reopening the page without Login=Y makes Submit save normally and emit no script.
        Send(objClient.GetAsync(Site + "EndUser/frmPWDSettings.aspx"));
        Submit("Pass@123", "continue");
        Assert.Contains("<font color='green'>", strPage);
        Assert.DoesNotContain("<script", strPage);
        Send(objClient.GetAsync(Site + "JS/Function.js"));
        Assert.Contains("function OpenWindow(", strPage);
    }

    [Fact]
    public void HandOffNeedsTheStoredSessionIdAsKey()
    {
        Login("NET01");
        // The ASP.NET_SessionId cookie holds the id that the login stored in USER_SESSION.
        string strSessionId = objCookies.GetCookies(new Uri(Site))["ASP.NET_SessionId"].Value;
        Send(objClient.GetAsync(Site + "EndUser/frmPWDSettings.aspx?UserID=NET01&SessionId=" + strSessionId));
        Assert.Contains("-Select-", strPage);
        // Key must equal the session id stored for that user and group; a wrong key, or another
        // user's id with this key, gets a page without the question list.
        Send(objClient.GetAsync(Site + "EndUser/frmPWDSettings.aspx?Key=" + strSessionId + "&UserID=NET01&GroupId=G1"));
        Assert.Contains("-Select-", strPage);
        Send(objClient.GetAsync(Site + "EndUser/frmPWDSettings.aspx?Key=wrong&UserID=NET01&GroupId=G1"));
        Assert.DoesNotContain("<option", strPage);
        Send(objClient.GetAsync(Site + "EndUser/frmPWDSettings.aspx?Key=" + strSessionId + "&UserID=DIET01&GroupId=G1"));
        Assert.DoesNotContain("<option", strPage);

        Login("LOGIN01");
        // A hand-off that fails leaves the logged-in user in place, so the answer is saved for
        // LOGIN01.
        Send(objClient.GetAsync(Site + "EndUser/frmPWDSettings.aspx?UserID=DIET01&SessionId=wrong"));
        Submit("Pass@123", "not handed off");
        Assert.Equal(CommonMethods.Encrypting("not handed off"), Stored("LOGIN01")["sSecretAnswer"]);
    }

    [Fact]
    public void ClearReloadsThePage()
    {
        Login("NET01");
        // Clear redirects to the bare page, so the typed answer is gone.
        Post("txtSecretAns", "typed", "btnClear", "Clear");
        Assert.EndsWith("EndUser/frmPWDSettings.aspx", strUrl);
        Assert.Contains("<input type=\"text\" name=\"txtSecretAns\" id=\"txtSecretAns\" />", strPage);
    }

    [Fact]
    public void PdfWithoutPasswordAndDataFetcherFailure()
    {
        string strPath = Path.GetTempFileName();
        Assert.True(FT.GenericBL.GenericMethods.GeneratePasswordPdf(strPath, new StringBuilder(File.ReadAllText(Root + "/src/App_Data/SecretQA.xml")), Root + "/src/App_Data/SecretQA_TagMap.xml", ""));
        // Placeholders in the template stay as they are when nothing fills them.
        Assert.Contains("Client Id: %%=CLIENTID=%%", Encoding.ASCII.GetString(new PdfReader(strPath).GetPageContent(1)));
        // A bare ampersand breaks the XML, so GeneratePasswordPdf returns false.
        Assert.False(FT.GenericBL.GenericMethods.GeneratePasswordPdf(strPath, new StringBuilder("<secretqa><line>A & B</line></secretqa>"), Root + "/src/App_Data/SecretQA_TagMap.xml", ""));

        int iErrCode = 0;
        string strErrMsg = "";
        new DataFetcher(ConnString).ExecuteQuery("Exec stp_NoSuchProcedure 'U1'", ref iErrCode, ref strErrMsg);
        Assert.Equal(1, iErrCode);
        // The Exec form becomes a function call, and PostgreSQL reports the lower-cased name as
        // missing.
        Assert.Contains("stp_nosuchprocedure", strErrMsg);
    }
}
