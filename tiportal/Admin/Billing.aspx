<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeFile="Billing.aspx.cs" Inherits="Admin_Billing" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Label ID="lblNoInfo" runat="server" />
    <asp:HiddenField ID="hfObjectType" runat="server" />
    <asp:HiddenField ID="hfRepType" runat="server" Value="All" />
    <asp:Panel ID="pnlParamHeader" runat="server">
        <asp:Label ID="lblParam" runat="server" Font-Bold="true" />
    </asp:Panel>
    <asp:Panel ID="pnlParam" runat="server">
        <table>
            <tr>
                <td><asp:Label ID="lblUserGroup" runat="server" /></td>
                <td><asp:DropDownList ID="ddlUserGroup" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUserGroup_SelectedIndexChanged" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblUser" runat="server" /></td>
                <td><asp:DropDownList ID="ddlUser" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUser_SelectedIndexChanged" /></td>
            </tr>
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
            <tr>
                <td></td>
                <td>
                    <asp:Button ID="btnAllShow" runat="server" OnClick="btnAllShow_Click" />
                    <asp:Button ID="btnPayShow" runat="server" OnClick="btnPayShow_Click" />
                    <asp:Button ID="btnWorkShow" runat="server" OnClick="btnWorkShow_Click" />
                </td>
            </tr>
        </table>
    </asp:Panel>
    <asp:Panel ID="pnlSummary" runat="server">
        <asp:Label ID="lblHeader" runat="server" Font-Bold="true" /><br />
        <asp:LinkButton ID="lbtnGoHome" runat="server" OnClick="lbtnGoHome_Click" CausesValidation="false" />
        <asp:LinkButton ID="lbtnGoUpLevel" runat="server" OnClick="lbtnGoUpLevel_Click" CausesValidation="false" />
        <asp:Button ID="btnSumm" runat="server" OnClick="btnSumm_Click" CausesValidation="false" />
        <asp:CheckBox ID="cbCalcSumm" runat="server" />
        <table id="tblContent" runat="server">
            <tr>
                <td colspan="2"></td>
                <td><asp:Label ID="lblPay" runat="server" /></td>
                <td><asp:Label ID="lblSumm" runat="server" /></td>
                <td><asp:Label ID="lblBal" runat="server" /></td>
                <td><asp:Label ID="lblUnit" runat="server" /></td>
            </tr>
        </table>
    </asp:Panel>
    <asp:Panel ID="pBillingRep" runat="server" Visible="false">
        <asp:XmlDataSource ID="dsRepBilling" runat="server" TransformFile="~/App_Data/Billing.xslt" XPath="/Root/Row" EnableCaching="false" />
        <asp:GridView ID="gvRepBilling" runat="server" DataSourceID="dsRepBilling" AutoGenerateColumns="false" AllowPaging="true"
            OnRowDataBound="gvRepBilling_RowDataBound" OnPageIndexChanging="gvRepBilling_PageIndexChanging">
            <Columns>
                <asp:TemplateField />
                <asp:TemplateField />
                <asp:TemplateField />
                <asp:TemplateField />
                <asp:TemplateField />
                <asp:TemplateField />
                <asp:BoundField DataField="UserLog_Traffic" />
                <asp:TemplateField />
                <asp:TemplateField />
                <asp:TemplateField />
            </Columns>
        </asp:GridView>
    </asp:Panel>
</asp:Content>
