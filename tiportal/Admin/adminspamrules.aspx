<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeFile="adminspamrules.aspx.cs" Inherits="Admin_spamrules" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Label ID="lblNoInfo" runat="server" Visible="false" />
    <asp:XmlDataSource ID="xdsLst" runat="server" XPath="/Rules/Rule" EnableCaching="false" />
    <asp:GridView ID="gvLst" runat="server" DataSourceID="xdsLst" AutoGenerateColumns="false" AllowPaging="true" DataKeyNames="context,id"
        OnRowCommand="gvLst_RowCommand" OnSelectedIndexChanged="gvLst_SelectedIndexChanged" OnRowDataBound="gvLst_RowDataBound" OnPageIndexChanged="gvLst_PageIndexChanged">
        <SelectedRowStyle Font-Bold="true" />
        <Columns>
            <asp:BoundField DataField="id" Visible="false" />
            <asp:ButtonField CommandName="Select" DataTextField="expr" ButtonType="Link" />
            <asp:BoundField DataField="context" />
            <asp:BoundField DataField="tag" />
            <asp:TemplateField>
                <ItemTemplate>
                    <asp:LinkButton ID="lbEditRule" runat="server" CommandName="EditRule" CommandArgument="EditRule" Text="<%$ Resources:tiportal, AdminSpamRules_EditText %>" />
                    <asp:LinkButton ID="lbDeleteRule" runat="server" CommandName="DeleteRule" CommandArgument="DeleteRule" Text="<%$ Resources:tiportal, AdminSpamRules_DeleteText %>" />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <asp:Button ID="btnAddRule" runat="server" OnClick="btnAddRule_Click" />
    <asp:Button ID="btnUpRule" runat="server" OnClick="btnUpRule_Click" />
    <asp:Button ID="btnDownRule" runat="server" OnClick="btnDownRule_Click" />
    <asp:HiddenField ID="hfNewRule" runat="server" />
    <asp:Panel ID="pnlRuleParam" runat="server" Visible="false">
        <asp:Panel ID="pnlContentRule" runat="server">
            <asp:CheckBox ID="cbReceiver" runat="server" />
            <asp:CheckBox ID="cbSender" runat="server" />
            <asp:CheckBox ID="cbSubject" runat="server" />
            <asp:CheckBox ID="cbBody" runat="server" />
        </asp:Panel>
        <asp:Label ID="lblExpr" runat="server" AssociatedControlID="tbExpr" />
        <asp:TextBox ID="tbExpr" runat="server" />
        <asp:Panel ID="pnlTag" runat="server">
            <asp:RadioButtonList ID="rblTag" runat="server" />
        </asp:Panel>
        <asp:Button ID="btnSaveRule" runat="server" OnClick="btnSaveRule_Click" />
        <asp:Button ID="btnNoSaveRule" runat="server" OnClick="btnNoSaveRule_Click" />
    </asp:Panel>
</asp:Content>
