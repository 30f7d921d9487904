<%@ Page Language="C#" AutoEventWireup="true" CodeFile="AddMagazPic.aspx.cs" Inherits="User_Magazine_AddMagazPic" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>电子杂志</title></head>
<body>
<form id="form1" runat="server">
    杂志名称：<asp:TextBox ID="txtCategName" runat="server" /><br />
    杂志简介：<asp:TextBox ID="TB_Introduction" runat="server" TextMode="MultiLine" /><br />
    背景音乐：<asp:TextBox ID="musicurl" runat="server" /><br />
    杂志分类：<asp:TextBox ID="magazineclass" runat="server" /><br />
    是否公开：<asp:RadioButtonList ID="isOpen" runat="server" RepeatDirection="Horizontal">
        <asp:ListItem Value="1" Selected="True">是</asp:ListItem>
        <asp:ListItem Value="0">否</asp:ListItem>
    </asp:RadioButtonList>
    音乐循环：<asp:RadioButtonList ID="isRepeat" runat="server" RepeatDirection="Horizontal">
        <asp:ListItem Value="1" Selected="True">是</asp:ListItem>
        <asp:ListItem Value="0">否</asp:ListItem>
    </asp:RadioButtonList>
    背景图片：<asp:DropDownList ID="DrpItemIcon" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DrpItemIcon_SelectedIndexChanged" />
    <img id="bgImg" runat="server" alt="背景" width="120" />
    <span id="bgTip" runat="server" visible="false">无背景图片</span><br />
    <asp:Button ID="butEnter" runat="server" Text="保存" OnClick="butEnter_Click" />
    <asp:Button ID="Button1" runat="server" Text="返回" OnClick="Button1_Click" />
</form>
</body>
</html>
