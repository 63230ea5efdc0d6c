public partial class Login
{
    protected global::System.Web.UI.WebControls.TextBox txtUserId;
    protected global::System.Web.UI.WebControls.TextBox txtPassword;
    protected global::System.Web.UI.WebControls.Button btnLogin;
    protected global::System.Web.UI.HtmlControls.HtmlTableCell tdMsg;
}
