<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeFile="letters.aspx.cs" Inherits="Admin_letters" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Label ID="lblNoInfo" runat="server" Visible="false" />
    <asp:Panel ID="pnlParamHeader" runat="server">
        <asp:Label ID="lblParam" runat="server" CssClass="lbtitle" />
    </asp:Panel>
    <asp:Panel ID="pnlParam" runat="server">
        <asp:Label ID="FormFromDate" runat="server" />
        <asp:TextBox ID="txbFDateStart" runat="server" />
        <asp:RequiredFieldValidator ID="valFromDate1" runat="server" ControlToValidate="txbFDateStart" Display="Dynamic" />
        <asp:CompareValidator ID="valFromDate2" runat="server" ControlToValidate="txbFDateStart" Type="Date" Operator="DataTypeCheck" Display="Dynamic" />
        <asp:Label ID="FormToDate" runat="server" />
        <asp:TextBox ID="txbFDateEnd" runat="server" />
        <asp:RequiredFieldValidator ID="valToDate1" runat="server" ControlToValidate="txbFDateEnd" Display="Dynamic" />
        <asp:CompareValidator ID="valToDate2" runat="server" ControlToValidate="txbFDateEnd" Type="Date" Operator="DataTypeCheck" Display="Dynamic" />
        <asp:Button ID="btnShow" runat="server" OnClick="btnShow_Click" />
        <br />
        <asp:Button ID="btnDateNow" runat="server" CausesValidation="false" OnClick="btnDateNow_Click" />
        <asp:Button ID="btnDateYest" runat="server" CausesValidation="false" OnClick="btnDateYest_Click" />
        <asp:Button ID="btnThisMonth" runat="server" CausesValidation="false" OnClick="btnThisMonth_Click" />
        <asp:Button ID="btnLastMonth" runat="server" CausesValidation="false" OnClick="btnLastMonth_Click" />
    </asp:Panel>
    <asp:Panel ID="pnlRep" runat="server" Visible="false">
        <asp:Image ID="imGood" runat="server" /><asp:Label ID="lblGood" runat="server" />
        <asp:Image ID="imBad" runat="server" /><asp:Label ID="lblBad" runat="server" />
        <asp:Image ID="imUnDef" runat="server" /><asp:Label ID="lblUnDef" runat="server" />
        <asp:XmlDataSource ID="dsRep" runat="server" XPath="/Messages/Message" EnableCaching="false" />
        <asp:GridView ID="gvRep" runat="server" DataSourceID="dsRep" AutoGenerateColumns="false" AllowPaging="true"
            OnPageIndexChanging="gvRep_PageIndexChanging" OnRowCommand="gvRep_RowCommand" OnRowDataBound="gvRep_RowDataBound">
            <Columns>
                <asp:BoundField DataField="id" Visible="false" />
                <asp:BoundField DataField="tag" Visible="false" />
                <asp:TemplateField />
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:ImageButton ID="iBtnGood" runat="server" CausesValidation="false" CommandName="good" CommandArgument='<%# Eval("id") %>'
                            ImageUrl="~/Images/allow_rule.gif" AlternateText="<%$ Resources:tiportal, AdminAntispam_TagGood %>" />
                        <asp:ImageButton ID="iBtnBad" runat="server" CausesValidation="false" CommandName="bad" CommandArgument='<%# Eval("id") %>'
                            ImageUrl="~/Images/block_rule.gif" AlternateText="<%$ Resources:tiportal, AdminAntispam_TagBad %>" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="date" />
                <asp:BoundField DataField="sender" />
                <asp:BoundField DataField="subject" />
                <asp:BoundField DataField="receiver" />
            </Columns>
        </asp:GridView>
    </asp:Panel>
</asp:Content>
