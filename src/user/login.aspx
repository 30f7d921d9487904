<%@ Page Language="C#" AutoEventWireup="true" CodeFile="login.aspx.cs" Inherits="user_login" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>用户登录</title></head>
<body>
<form id="form1" runat="server">
    用户名：<asp:TextBox ID="txtUserName" runat="server" /><br />
    密码：<asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /><br />
    <asp:Button ID="btnLogin" runat="server" Text="登录" OnClick="btnLogin_Click" />
</form>
</body>
</html>
