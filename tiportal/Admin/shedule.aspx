<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" Title="TIPortal" %>
<script runat="server">
    // Example of the library parts no other page calls: the weekly schedule grid (TIPortal.Shedule
    // with Scripts/tished.js), the client monitor's columns (TIMonitor.ColumnsList) and the list of
    // all groups, empty ones too (TIPortal.GroupUI). ?lang= gives the grid's culture, ?bits= its 168
    // hours as Y/N, row by row from the culture's first day of the week.
    TIPortal.Shedule shed = new TIPortal.Shedule();

    protected void Page_Init(object sender, EventArgs e)
    {
        // Built on every request, so the posted state of the boxes is read back.
        string strLang = Request.QueryString["lang"];
        shed.Fill(tblShed, TIPortal.PageUI.GetSpecificCulture(strLang == null ? null : new string[] { strLang }), "");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string strBits = Request.QueryString["bits"];
            if (strBits == null || strBits.Length != 168)
                strBits = new System.Text.StringBuilder().Insert(0, "NNNNNNNNYYYYYYYYYYNNNNNN", 7).ToString();
            shed.SetValues(strBits.ToCharArray());
            TIMonitor.ColumnsList.GetHeader(lbColumns.Items);
            // The groups come from the service, which answers an administrator only.
            if (TIPortal.TI.IsAdmin())
                TIPortal.GroupUI.FillddList(ddlGroups, TIPortal.GroupUI.GetGroupListWithEmpty());
        }
        lblBits.Text = shed.GetValues();
    }
</script>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script type="text/javascript" src="../Scripts/tished.js"></script>
    <table id="tblShed" runat="server"></table>
    <asp:Button ID="btnRead" runat="server" Text="OK" />
    <asp:Label ID="lblBits" runat="server" />
    <br />
    <asp:ListBox ID="lbColumns" runat="server" Rows="10" />
    <asp:DropDownList ID="ddlGroups" runat="server" />
</asp:Content>
