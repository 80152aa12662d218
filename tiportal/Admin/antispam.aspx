<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeFile="antispam.aspx.cs" Inherits="Admin_antispam" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Label ID="lblNoInfo" runat="server" Visible="false" />
    <p><asp:HyperLink ID="hlSpamLetters" runat="server" NavigateUrl="~/Admin/letters.aspx" /> <asp:Label ID="lblSpamLetters" runat="server" /></p>
    <p><asp:HyperLink ID="hlSpamRules" runat="server" NavigateUrl="~/Admin/adminspamrules.aspx" /> <asp:Label ID="lblSpamRules" runat="server" /></p>
</asp:Content>
