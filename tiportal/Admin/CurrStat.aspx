<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeFile="CurrStat.aspx.cs" Inherits="Admin_CurrStat" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Label ID="lblNoInfo" runat="server" Visible="false" />
    <asp:Label ID="lblParam" runat="server" CssClass="lbtitle" />
    <table>
        <tr>
            <td><asp:Label ID="lblTypeRepTitle" runat="server" /></td>
            <td><asp:DropDownList ID="ddListTypeRep" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTypeRep_Index_Changed" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="lblList2Title" runat="server" /></td>
            <td><asp:DropDownList ID="ddList2" runat="server" /></td>
        </tr>
    </table>
    <asp:Button ID="btnRefresh" runat="server" Visible="false" OnClick="btnRefresh_Click" />
    <asp:HiddenField ID="gsView" runat="server" Value="svTable" />
    <asp:HiddenField ID="hfMaxRx" runat="server" Value="0" />
    <asp:HiddenField ID="hfMaxTx" runat="server" Value="0" />
    <asp:GridView ID="gvRepNetStat" runat="server" DataSourceID="dsRepNetStat" AutoGenerateColumns="false"
        AllowPaging="true" OnRowDataBound="gvRepNetStat_RowDataBound" OnPageIndexChanging="gvRepNetStat_PageIndexChanging">
        <Columns>
            <asp:TemplateField />
            <asp:TemplateField />
            <asp:BoundField DataField="Proto" />
            <asp:BoundField DataField="NetStatLog_Rx" />
            <asp:BoundField DataField="NetStatLog_Tx" />
            <asp:TemplateField />
            <asp:BoundField DataField="Object" />
            <asp:TemplateField />
        </Columns>
    </asp:GridView>
    <asp:XmlDataSource ID="dsRepNetStat" runat="server" XPath="/*/*" EnableCaching="false" />
</asp:Content>
