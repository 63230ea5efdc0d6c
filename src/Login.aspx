<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="Login" %>
<!DOCTYPE html>
<html>
<head><title>Login</title></head>
<body>
    <form id="frmLogin" runat="server">
    <table>
        <tr><td>User Id</td><td><asp:TextBox ID="txtUserId" runat="server" /></td></tr>
        <tr><td>Password</td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td></tr>
        <tr><td colspan="2"><asp:Button ID="btnLogin" runat="server" Text="Login" OnClick="btnLogin_Click" /></td></tr>
        <tr><td id="tdMsg" runat="server" colspan="2"></td></tr>
    </table>
    </form>
</body>
</html>
