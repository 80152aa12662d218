<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeFile="reports.aspx.cs" Inherits="Admin_reports" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Label ID="lblNoInfo" runat="server" Visible="false" />
    <%-- There is no traffic report page in this site: its link stays hidden. --%>
    <asp:HyperLink ID="hlTraf" runat="server" Visible="false" /> <asp:Label ID="lblTraf" runat="server" Visible="false" />
    <p><asp:HyperLink ID="hlNetStat" runat="server" NavigateUrl="~/Admin_NetStat.aspx" /> <asp:Label ID="lblNetStat" runat="server" /></p>
    <p><asp:HyperLink ID="hlProxy" runat="server" NavigateUrl="~/Admin_Proxy.aspx" /> <asp:Label ID="lblProxy" runat="server" /></p>
    <p><asp:HyperLink ID="hlBill" runat="server" NavigateUrl="~/Admin/Billing.aspx" /> <asp:Label ID="lblBill" runat="server" /></p>
</asp:Content>
