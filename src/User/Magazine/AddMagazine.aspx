<%@ Page Language="C#" AutoEventWireup="true" CodeFile="AddMagazine.aspx.cs" Inherits="User_Magazine_AddMagazine" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>我的电子杂志</title></head>
<body>
<form id="form1" runat="server">
    <asp:DataList ID="DL_MagaPic" runat="server" RepeatColumns="4" OnItemCommand="DL_MagaPic_ItemCommand">
        <ItemTemplate>
            <img src='<%# HttpUtility.HtmlEncode(GetPic(Eval("MagPic").ToString())) %>' width="120" height="160" alt="封面" /><br />
            <a href='MagazContent.aspx?id=<%# Eval("ID") %>'><%# HttpUtility.HtmlEncode(Eval("MagName")) %></a>
            <a href='AddMagazPic.aspx?id=<%# Eval("ID") %>'>修改</a>
            <%# GetScans(Eval("ID").ToString()) %>
            <asp:LinkButton ID="LB_Scan" runat="server" CommandName="Scan" CommandArgument='<%# Eval("ID") %>' Text='<%# GetScan(Eval("ID").ToString()) %>' />
        </ItemTemplate>
    </asp:DataList>
    <%= con %>
    <a href="AddMagazPic.aspx">创建电子杂志</a>
</form>
</body>
</html>
