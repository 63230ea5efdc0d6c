<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frmPWDSettings.aspx.cs" Inherits="EndUser_frmPWDSettings" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Password Settings</title>
    <link id="lnkCss" runat="server" rel="stylesheet" type="text/css" />
    <%= strCSS %>
</head>
<body>
    <form id="frmPWDSettings" runat="server">
    <table>
        <tr><td colspan="2"><b>Password Settings</b></td></tr>
        <tr><td id="tdMsg" runat="server" colspan="2"></td></tr>
        <tr><td>Password</td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td></tr>
        <tr><td>Secret Question</td><td><asp:DropDownList ID="ddlSecretQuest" runat="server" /></td></tr>
        <tr><td>Secret Answer</td><td><asp:TextBox ID="txtSecretAns" runat="server" /></td></tr>
        <tr><td colspan="2"><asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
            <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" /></td></tr>
        <tr><td id="tdMesg" runat="server" colspan="2"></td></tr>
    </table>
    <asp:HiddenField ID="hidSubmit" runat="server" />
    </form>
</body>
</html>
