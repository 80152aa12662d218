<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" Title="TIPortal" %>
<script runat="server">
    // Home page: signs an anonymous visitor on; the service checks the account.
    protected void Login1_Authenticate(object sender, AuthenticateEventArgs e)
    {
        e.Authenticated = TrafInsp.TIIdentity.Logon(Login1.UserName, Login1.Password);
    }
</script>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Login ID="Login1" runat="server" VisibleWhenLoggedIn="false" OnAuthenticate="Login1_Authenticate" />
    <asp:LoginName ID="LoginName1" runat="server" />
</asp:Content>
