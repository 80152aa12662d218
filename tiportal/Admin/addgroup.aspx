<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeFile="addgroup.aspx.cs" Inherits="Admin_addgroup" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Label ID="lblNoInfo" runat="server" Visible="false" />
    <asp:Panel ID="pnlGroupInfo" runat="server" Visible="false">
        <asp:Label ID="lblGroupName" runat="server" />
    </asp:Panel>
    <ajaxToolkit:TabContainer ID="Tabs" runat="server">
        <ajaxToolkit:TabPanel ID="tabGroup" runat="server">
            <ContentTemplate>
                <table>
                    <tr><td><asp:Label ID="lblName" runat="server" /></td><td><asp:TextBox ID="tbName" runat="server" /></td></tr>
                    <tr><td><asp:Label ID="lblNote" runat="server" /></td><td><asp:TextBox ID="tbNote" runat="server" /></td></tr>
                </table>
            </ContentTemplate>
        </ajaxToolkit:TabPanel>
        <ajaxToolkit:TabPanel ID="tabBill" runat="server">
            <ContentTemplate>
                <asp:Label ID="lblBillDef" runat="server" /> <asp:CheckBox ID="cbBillDefault" runat="server" />
                <asp:Panel ID="pnlBillProp" runat="server">
                    <asp:RadioButtonList ID="rblBillType" runat="server" />
                    <table>
                        <tr><td><asp:Label ID="lblUnit" runat="server" /></td><td><asp:TextBox ID="tbUnit" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="lblPrice" runat="server" /></td><td><ew:NumericBox ID="ntbPrice" runat="server" DecimalPlaces="2" PositiveNumber="true" /></td></tr>
                        <tr><td><asp:Label ID="lblTrafEx" runat="server" /></td><td><ew:NumericBox ID="ntbTrafEx" runat="server" DecimalPlaces="3" PositiveNumber="true" /></td></tr>
                    </table>
                </asp:Panel>
                <asp:Panel ID="pnlPriceTime" runat="server">
                    <asp:Label ID="lblPriceTime" runat="server" /> <ew:NumericBox ID="ntbPriceTime" runat="server" DecimalPlaces="2" PositiveNumber="true" />
                    <asp:RadioButtonList ID="rblTimeDaily" runat="server" />
                </asp:Panel>
            </ContentTemplate>
        </ajaxToolkit:TabPanel>
    </ajaxToolkit:TabContainer>
    <asp:Label ID="lblInfo" runat="server" Visible="false" /><br />
    <asp:Button ID="btnAdd" runat="server" OnClick="btnAdd_Click" />
    <asp:Button ID="btnCancel" runat="server" OnClick="btnCancel_Click" Visible="false" />
    <asp:HiddenField ID="hfWrkMode" runat="server" />
    <asp:HiddenField ID="hfGroupGuid" runat="server" />
</asp:Content>
