<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeFile="Admin_Proxy.aspx.cs" Inherits="Admin_Proxy" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Label ID="lblNoInfo" runat="server" EnableViewState="false" />
    <ajaxToolkit:ToolkitScriptManager ID="ScriptManager1" runat="server" />
    <asp:Panel ID="pnlParamHeader" runat="server">
        <asp:ImageButton ID="imgParam" runat="server" />
        <asp:Label ID="lblParam" runat="server" />
    </asp:Panel>
    <asp:Panel ID="pnlParam" runat="server">
        <table>
            <tr>
                <td><asp:Label ID="lblUserGroup" runat="server" /></td>
                <td><asp:DropDownList ID="ddlUserGroup" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUserGroup_SelectedIndexChanged" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblUser" runat="server" /></td>
                <td><asp:DropDownList ID="ddlUser" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblHost" runat="server" /></td>
                <td>
                    <asp:TextBox ID="txbHost" runat="server" />
                    <asp:Button ID="btnHostClear" runat="server" OnClick="btnHostClear_Click" />
                </td>
            </tr>
            <tr>
                <td><asp:Label ID="lblType" runat="server" /></td>
                <td><asp:DropDownList ID="ddListContType" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="FormFromDate" runat="server" /></td>
                <td>
                    <asp:TextBox ID="txbFDateStart" runat="server" />
                    <img id="eCal1" runat="server" alt="" />
                    <asp:RequiredFieldValidator ID="valFromDate1" runat="server" ControlToValidate="txbFDateStart" Display="None" EnableClientScript="false" />
                    <asp:CompareValidator ID="valFromDate2" runat="server" ControlToValidate="txbFDateStart" Operator="DataTypeCheck" Type="Date" Display="None" EnableClientScript="false" />
                </td>
            </tr>
            <tr>
                <td><asp:Label ID="FormToDate" runat="server" /></td>
                <td>
                    <asp:TextBox ID="txbFDateEnd" runat="server" />
                    <img id="eCal2" runat="server" alt="" />
                    <asp:RequiredFieldValidator ID="valToDate1" runat="server" ControlToValidate="txbFDateEnd" Display="None" EnableClientScript="false" />
                    <asp:CompareValidator ID="valToDate2" runat="server" ControlToValidate="txbFDateEnd" Operator="DataTypeCheck" Type="Date" Display="None" EnableClientScript="false" />
                </td>
            </tr>
        </table>
        <asp:Button ID="btnShow" runat="server" OnClick="btnShow_Click" />
        <asp:Button ID="btnDateNow" runat="server" OnClick="btnDateNow_Click" />
        <asp:Button ID="btnDateYest" runat="server" OnClick="btnDateYest_Click" />
        <asp:Button ID="btnThisMonth" runat="server" OnClick="btnThisMonth_Click" />
        <asp:Button ID="btnLastMonth" runat="server" OnClick="btnLastMonth_Click" />
    </asp:Panel>
    <ajaxToolkit:CollapsiblePanelExtender ID="cpePanel" runat="server" TargetControlID="pnlParam" ExpandControlID="pnlParamHeader"
        CollapseControlID="pnlParamHeader" ImageControlID="imgParam" SuppressPostBack="true" />
    <asp:GridView ID="gvRepProxy" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" ShowHeaderWhenEmpty="true"
        OnRowDataBound="gvRepProxy_RowDataBound" OnPageIndexChanging="gvRepProxy_PageIndexChanging">
        <Columns>
            <asp:BoundField DataField="ProxyLog_Time" />
            <asp:BoundField DataField="ProxyLog_UserName" />
            <asp:BoundField DataField="ProxyLog_Method" />
            <asp:BoundField DataField="ProxyLog_RespStatus" />
            <asp:BoundField DataField="ProxyLog_Rx" />
            <asp:BoundField DataField="ProxyLog_Tx" />
            <asp:BoundField DataField="ProxyLog_CacheRead" />
            <asp:TemplateField />
        </Columns>
    </asp:GridView>
</asp:Content>
