<%@ Page Language="C#" AutoEventWireup="true" CodeFile="MagazContent.aspx.cs" Inherits="User_Magazine_MagazContent" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>杂志内容</title></head>
<body>
<form id="form1" runat="server">
    杂志：<%: name %> <asp:Label ID="L_Name" runat="server" />
    <span id="ViewLab" runat="server"></span>
    <asp:DataList ID="DL_ShowMaga" runat="server" RepeatColumns="5" OnItemCommand="DL_ShowMaga_ItemCommand">
        <ItemTemplate>
            <img src='<%# HttpUtility.HtmlEncode(GetPic(Eval("name").ToString())) %>' width="100" alt="" />
            <%# ShowDivStr(Eval("fullname").ToString()) %>
            <asp:LinkButton ID="LB_Del" runat="server" CommandName="Del" CommandArgument='<%# "/" + Eval("name") %>' Text="删除" />
        </ItemTemplate>
    </asp:DataList>
    共<asp:Label ID="Allnum" runat="server" />张图片
    <asp:Label ID="Toppage" runat="server" /> <asp:Label ID="Uppage" runat="server" />
    <asp:Label ID="Downpage" runat="server" /> <asp:Label ID="Endpage" runat="server" />
    第<asp:Label ID="Nowpage" runat="server" />/<asp:Label ID="Sumpage" runat="server" />页，
    每页<asp:Label ID="PageSize" runat="server" />张，转到
    <asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged" />页<br />
    <asp:Button ID="delet" runat="server" Text="删除杂志" OnClick="delet_Click" />
    <asp:Button ID="BT_Upload" runat="server" Text="上传图片" OnClick="BT_Upload_Click" />
</form>
</body>
</html>
