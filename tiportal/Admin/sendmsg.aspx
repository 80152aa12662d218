<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeFile="sendmsg.aspx.cs" Inherits="Admin_sendmsg" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Label ID="lblNoInfo" runat="server" Visible="false" />
    <asp:Panel ID="pnlParamHeader" runat="server">
        <asp:Label ID="lblParam" runat="server" />
    </asp:Panel>
    <asp:Panel ID="pnlParam" runat="server">
        <table>
            <tr><td><asp:Label ID="lblUserGroup" runat="server" /></td><td><asp:DropDownList ID="ddlUserGroup" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUserGroup_SelectedIndexChanged" /></td></tr>
            <tr><td><asp:Label ID="lblUser" runat="server" /></td><td><asp:DropDownList ID="ddlUser" runat="server" /></td></tr>
        </table>
    </asp:Panel>
    <asp:Label ID="lblCharEntered" runat="server" /><br />
    <textarea id="txaMsg" runat="server" rows="5" cols="60" maxlength="255" onkeyup="document.getElementById('ctl00_ContentPlaceHolder1_MsgLen').value = 255 - this.value.length;"></textarea><br />
    <asp:Label ID="lblCharRemained" runat="server" /> <input id="MsgLen" runat="server" type="text" size="4" readonly="readonly" value="255" /><br />
    <asp:Button ID="btnSend" runat="server" OnClick="btnSend_Click" />
    <asp:Label ID="lblInfo" runat="server" Visible="false" />
</asp:Content>
