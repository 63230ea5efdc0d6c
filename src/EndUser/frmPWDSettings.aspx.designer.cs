public partial class EndUser_frmPWDSettings
{
    protected global::System.Web.UI.HtmlControls.HtmlLink lnkCss;
    protected global::System.Web.UI.HtmlControls.HtmlTableCell tdMsg;
    protected global::System.Web.UI.HtmlControls.HtmlTableCell tdMesg;
    protected global::System.Web.UI.WebControls.TextBox txtPassword;
    protected global::System.Web.UI.WebControls.DropDownList ddlSecretQuest;
    protected global::System.Web.UI.WebControls.TextBox txtSecretAns;
    protected global::System.Web.UI.WebControls.HiddenField hidSubmit;
    protected global::System.Web.UI.WebControls.Button btnSubmit;
    protected global::System.Web.UI.WebControls.Button btnClear;
}
