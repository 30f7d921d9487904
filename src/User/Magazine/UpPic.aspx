<%@ Page Language="C#" AutoEventWireup="true" CodeFile="UpPic.aspx.cs" Inherits="EvreTix.WebSite.User.UserZone.Pic.UpPic" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>上传图片</title></head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
    上传图片到杂志：<%: name %><br />
    <input type="file" id="UpPic1" runat="server" /><br />
    <input type="file" id="UpPic2" runat="server" /><br />
    <input type="file" id="UpPic3" runat="server" /><br />
    <input type="file" id="UpPic4" runat="server" /><br />
    <input type="file" id="UpPic5" runat="server" /><br />
    <asp:Button ID="Button1" runat="server" Text="上传" OnClick="Button1_Click" />
    <asp:Button ID="Button2" runat="server" Text="返回" OnClick="Button2_Click" />
</form>
</body>
</html>
