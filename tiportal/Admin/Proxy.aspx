<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeFile="Proxy.aspx.cs" Inherits="Admin_Proxy" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Label ID="lblNoInfo" runat="server" />
    <table>
        <tr>
            <td colspan="2"><asp:Label ID="ChAbonTitle" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="UserGroupTitle" runat="server" /></td>
            <td><asp:DropDownList ID="ddlUserGroup" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUserGroup_SelectedIndexChanged" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="FChAbonTitle" runat="server" /></td>
            <td>
                <asp:DropDownList ID="ddlFChAbon" runat="server" />
                <asp:Button ID="btnChoose" runat="server" OnClick="btnChoose_Click" />
                <asp:RequiredFieldValidator ID="valFChAbon" runat="server" ControlToValidate="ddlFChAbon" Display="Dynamic" />
            </td>
        </tr>
        <tr>
            <td colspan="2"><asp:Label ID="ClientTitle" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="DisplayNameTitle" runat="server" /></td>
            <td><asp:Label ID="DisplayName" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="TarifStartTitle" runat="server" /></td>
            <td><asp:Label ID="TarifStart" runat="server" /></td>
        </tr>
    </table>
    <asp:Label ID="ProxyFormTitle" runat="server" />
    <table>
        <tr>
            <td><asp:Label ID="FormFromDate" runat="server" /></td>
            <td>
                <asp:TextBox ID="txbFDateStart" runat="server" />
                <asp:RequiredFieldValidator ID="valFromDate1" runat="server" ControlToValidate="txbFDateStart" Display="Dynamic" />
                <asp:CompareValidator ID="valFromDate2" runat="server" ControlToValidate="txbFDateStart" Operator="DataTypeCheck" Type="Date" Display="Dynamic" />
            </td>
        </tr>
        <tr>
            <td><asp:Label ID="FormToDate" runat="server" /></td>
            <td>
                <asp:TextBox ID="txbFDateEnd" runat="server" />
                <asp:RequiredFieldValidator ID="valToDate1" runat="server" ControlToValidate="txbFDateEnd" Display="Dynamic" />
                <asp:CompareValidator ID="valToDate2" runat="server" ControlToValidate="txbFDateEnd" Operator="DataTypeCheck" Type="Date" Display="Dynamic" />
            </td>
        </tr>
    </table>
    <asp:Button ID="btnProxyStatShow" runat="server" OnClick="btnProxyStatShow_Click" />
    <asp:Panel ID="pProxyRep1" runat="server">
        <asp:XmlDataSource ID="dsRepProxy" runat="server" EnableCaching="false" XPath="/ProxyLog/ProxyLogItems/ProxyLogItem" />
        <asp:GridView ID="gvRepProxy" runat="server" DataSourceID="dsRepProxy" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" ShowHeaderWhenEmpty="true"
            OnRowDataBound="gvRepProxy_RowDataBound" OnPageIndexChanging="gvRepProxy_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="ProxyLog_Time" />
                <asp:BoundField DataField="ProxyLog_Method" />
                <asp:BoundField DataField="ProxyLog_RespStatus" />
                <asp:BoundField DataField="ProxyLog_Rx" />
                <asp:BoundField DataField="ProxyLog_Tx" />
                <asp:BoundField DataField="ProxyLog_CacheRead" />
                <asp:TemplateField />
            </Columns>
        </asp:GridView>
    </asp:Panel>
</asp:Content>
