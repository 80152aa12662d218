/*
 * Shows the proxy log of one chosen client over a date range. Page_Load sets the texts. On the
 * first load it fills the group and client lists, preselects the client stored in
 * Session["ClientGUID"], and seeds the dates from RepDate or from today. It then resolves UserID
 * on every request and, when one is set, shows the user's info and, if the validators pass, the
 * log. btnChoose_Click stores the chosen client in the session, and gvRepProxy_RowDataBound turns
 * each row into a shortened link.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;

public partial class Admin_Proxy : System.Web.UI.Page
{
    TrafInsp.ITrafInspAdmin Serv = TrafInsp.TIIdentity.Current.TIService();
    /// <summary>
    /// UserID is set anew on every request, in Page_Load or btnChoose_Click. BindUserInfo and
    /// ShowRep pass it to the service.
    /// </summary>
    private string UserID;

    protected void Page_Load(object sender, EventArgs e)
    {
        Master.Page.Title = TrafInsp.TIIdentity.Current.TIServerName +
            " - " + Resources.tiportal.MasterMenu_AdminProxy +
            " - \"" + TrafInsp.TIIdentity.Current.LoginName + "\"";

        // A missing service or a DenyUser level shows an explanation in lblNoInfo instead of the
        // form.
        if ((Serv != null) && (TrafInsp.TIIdentity.Current.AdminLevel != TrafInsp.TIIdentity.AdminLevels.DenyUser))
        {
            lblNoInfo.Visible = false;
            
            ClientTitle.Text = Resources.tiportal.AdminAddCash_ClientTitle;
            DisplayNameTitle.Text = Resources.tiportal.AdminAddCash_DisplayNameTitle;
            ChAbonTitle.Text = Resources.tiportal.Form_AbonChooseTitle;
            UserGroupTitle.Text = Resources.tiportal.UserDefault_TarifGroupe;
            FChAbonTitle.Text = Resources.tiportal.Form_ChAbonTitle;
            btnChoose.Text = Resources.tiportal.Form_btnSelectTitle;
            valFChAbon.ErrorMessage = "<br/>" + Resources.tiportal.Form_ChAbonError;

            // A client stored in the session takes precedence over the list selection, both on the
            // first load and on postbacks.
            string ClientGUID = (string)(Session["ClientGUID"]);

            if (!Page.IsPostBack)
            {
                if (ddlUserGroup.Items.Capacity == 0)
                {
                    FormUserGroupList();
                }
                if (ClientGUID != null)
                {
                    string GrGUID = (string)Serv.APIGetAttr((TrafInsp.APIObjectType)TrafInsp.TIIdentity.APIObjectTypes.TypeUser, ClientGUID, "User_Group");
                    // A void GUID means the user has no group. It is mapped to "", the value of
                    // the out-of-group item that FormUserGroupList adds last.
                    if (GrGUID == TIPortal.TiUtil.strVoidGuid)
                    { GrGUID = "";}

                    ddlUserGroup.SelectedValue = GrGUID;
                    FormUserList(GrGUID);
                    // FormUserList must run first so that the client list holds this GUID before
                    // it is selected.
                    ddlFChAbon.SelectedValue = ClientGUID;
                    UserID = ClientGUID;
                }
                else
                {
                    FormUserList(ddlUserGroup.SelectedValue);
                    UserID = ddlFChAbon.SelectedValue;
                }
                //Формирование дат выбор даты в журнале трафика
                string RepDate = Request.QueryString["RepDate"];
                // A RepDate in the query string selects a one-day range, e.g. RepDate=5 March
                // gives From 5 March and To 6 March in the short date format; one that is no
                // date is ignored.
                DateTime DT1;
                if (RepDate != null && DateTime.TryParse(RepDate, out DT1))
                {
                    txbFDateStart.Text =  DT1.ToString("d");
                    DateTime DT2 = DT1.AddDays(1);
                    txbFDateEnd.Text = DT2.ToString("d");
                }
                //Проверим, есть ли какие-то данные в текстовых полях
                if ((txbFDateStart.Text == "") && (txbFDateEnd.Text == ""))
                {
                    // Defaults are used only when both boxes are empty; they span today to
                    // tomorrow in the short date format.
                    DateTime DTStart = System.DateTime.Now;
                    txbFDateStart.Text = DTStart.ToString("d");
                    DateTime DTEnd = System.DateTime.Now.AddDays(1);
                    txbFDateEnd.Text = DTEnd.ToString("d");
                }
            }
            else
            {
                if (ClientGUID != null)
                { UserID = ClientGUID; }
                else
                {  UserID = ddlFChAbon.SelectedValue; }
            }

            // Without a chosen client there is nothing to report, so user info and the log are
            // loaded only when UserID is set; the log also needs dates the validators accept.
            if (UserID != "" && UserID != null)
            {
                // User info is bound before validation, so it shows even when the date fields
                // fail.
                BindUserInfo();
                Page.Validate();
                if (Page.IsValid)
                    ShowRep();
            }
            
            ProxyFormTitle.Text = Resources.tiportal.Form_ProxyFormTitle;
            FormFromDate.Text = Resources.tiportal.Form_FromDate;
            FormToDate.Text = Resources.tiportal.Form_ToDate;
            btnProxyStatShow.Text = Resources.tiportal.Form_btnShowTitle;

            valFromDate1.ErrorMessage = Resources.tiportal.Form_DateError;
            valFromDate2.ErrorMessage = Resources.tiportal.Form_DateError;
            valToDate1.ErrorMessage = Resources.tiportal.Form_DateError;
            valToDate2.ErrorMessage = Resources.tiportal.Form_DateError;
        }
        else
        {
            // Messages are checked in order: not authenticated, then a plain user, then no data.
            if (!TrafInsp.TIIdentity.Current.IsAuthenticated)
            {
                lblNoInfo.Text = Resources.tiportal.NoInfo_NeedAuth;
            }
            else if (TrafInsp.TIIdentity.Current.IsTIUser())
            {
                lblNoInfo.Text = Resources.tiportal.NoInfo_NotTIAdmin1 + " " + TrafInsp.TIIdentity.Current.LoginName + " " + 
                    Resources.tiportal.NoInfo_NotTIAdmin2;
                
            }
            else
            {
                lblNoInfo.Text = Resources.tiportal.NoInfo_NoData;
            }
            lblNoInfo.Visible = true;
        }
    }

    /// <summary>
    /// Each UserGroupItem element becomes an item with its DisplayName as text and GUID as value.
    /// The out-of-group item with an empty value always comes last.
    /// </summary>
    private void FormUserGroupList()
    {
        ddlUserGroup.Items.Clear();
        string GrList = (string)Serv.APIGetListXML((TrafInsp.APIListType)TrafInsp.TIIdentity.APIListTypes.TypeUserGroups, null, null, 0);
        XmlDocument GrListXML = new XmlDocument();
        GrListXML.XmlResolver = null;
        GrListXML.LoadXml(GrList);
        XmlNodeList Grps = GrListXML.GetElementsByTagName("UserGroupItem");
        for (int i = 0; i < Grps.Count; i++)
        {
            string GrGUID = Grps.Item(i).Attributes.GetNamedItem("GUID").Value;
            string GName = Grps.Item(i).Attributes.GetNamedItem("DisplayName").Value;
            ddlUserGroup.Items.Add(new ListItem(GName, GrGUID));
        }
        ddlUserGroup.Items.Add(new ListItem(Resources.tiportal.Admin_OutOfGroup, ""));
    }

    /// <summary>
    /// For group "" only entries whose element 2 is null, meaning users without a group, are
    /// listed. For any other group every returned entry is listed; element 0 is the name and
    /// element 1 the GUID.
    /// </summary>
    private void FormUserList(string GrGUID)
    {
        ddlFChAbon.Items.Clear();
        object[] ent;
        ent = (object[])(Serv.APIGetBillProp((TrafInsp.APIObjectType)TrafInsp.TIIdentity.APIObjectTypes.TypeUser,
                                              GrGUID));
        if (ent != null)
        {
            for (int j = 0; j < ent.GetUpperBound(0) + 1; j++)
            {
                object[] entUnit = (object[])ent[j];
                string TrafGUID = (string)entUnit[1];
                string TrafUserName = (string)entUnit[0];
                if (GrGUID == "")
                {
                    string UserGroup = (string)entUnit[2];
                    if (UserGroup == null)
                    {
                        ddlFChAbon.Items.Add(new ListItem(TrafUserName, TrafGUID));
                    }
                }
                else
                {
                    ddlFChAbon.Items.Add(new ListItem(TrafUserName, TrafGUID));
                }
            }
        }
    }

    private void BindUserInfo()
    {
        object[] Params;
        // Element 0 of the returned state is the display name, and element 13 is read as the
        // tariff start DateTime.
        Params = (object[])(Serv.APIGetUserState(UserID));
        DisplayName.Text = (string)Params[0];
        TarifStartTitle.Text = Resources.tiportal.UserTraffic_TarifStartTitle;
        DateTime TStart = (DateTime)Params[13];
        TarifStart.Text = TStart.ToString();
    }

    private void ShowRep()
    {
        // The text-box dates are parsed with the current culture and passed as OLE Automation
        // dates, so they must have passed the validators first.
        string RXMLStr = (string)Serv.APIReadLogXML2(TrafInsp.APILogType.TypeProxyLog, DateTime.Parse(txbFDateStart.Text).ToOADate(),
           DateTime.Parse(txbFDateEnd.Text).ToOADate(), UserID, 0);
        // The first 38 characters of the returned string are dropped before the data source
        // receives it.
        dsRepProxy.Data = RXMLStr.Substring(38);
        dsRepProxy.DataBind();
        // Mono's grid keeps the rows of its first select in a request unless its source is set anew.
        gvRepProxy.DataSourceID = dsRepProxy.ID;
        gvRepProxy.DataBind();
    }

    protected void gvRepProxy_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.Header)
        {
            e.Row.Cells[0].Text = Resources.tiportal.Rep_TimeTitle;
            e.Row.Cells[1].Text = Resources.tiportal.Rep_ProxyMethodTitle;
            e.Row.Cells[2].Text = Resources.tiportal.Rep_ProxyRespStatTitle;
            e.Row.Cells[3].Text = Resources.tiportal.Rep_RxTitle;
            e.Row.Cells[4].Text = Resources.tiportal.Rep_TxTitle;
            e.Row.Cells[5].Text = Resources.tiportal.Rep_CacheReadTitle;
            e.Row.Cells[6].Text = Resources.tiportal.Rep_RequestTitle;
        }
        else if (e.Row.RowType == DataControlRowType.DataRow)
        {
            string WebSite = "http://";
            WebSite += (string)DataBinder.Eval(e.Row.DataItem, "ProxyLog_Host");
            string HPort = (string)DataBinder.Eval(e.Row.DataItem, "ProxyLog_HostPort");
            // Port 80 is left out of the address; any other port is appended.
            if (HPort.Trim() != "80")
            {
                WebSite += ":" + HPort;
            }
            string WebPage = ((string)DataBinder.Eval(e.Row.DataItem, "ProxyLog_RelURI"));
            string WebAddr = WebSite + WebPage;
            string WebPageDisp = WebPage;
            // Paths of 40 or more characters are shortened for display. A 45-character path
            // becomes its first 20 characters, "..", and its last 8, which is 30 characters. The
            // tooltip and the link keep the full address.
            if (WebPage.Length >= 40)
            {
                WebPageDisp = WebPage.Substring(0,20) + ".." + WebPage.Substring(WebPage.Length - 8);
            }
            string WebAddrDisp = WebSite + WebPageDisp;

            HyperLink WebLink = new HyperLink();
            WebLink.Text = HttpUtility.HtmlEncode(WebAddrDisp);
            WebLink.ToolTip = WebAddr;
            WebLink.NavigateUrl = WebAddr;
            WebLink.Target = "_blank";
            e.Row.Cells[6].Controls.Add(WebLink);
        }

    }
    
    protected void btnProxyStatShow_Click(object sender, EventArgs e)
    {
        // This reads the validation result from earlier in the request.
        if (Page.IsValid)
        {
            pProxyRep1.Visible = true;
            // A new date range always starts at the first page.
            gvRepProxy.PageIndex = 0;
            ShowRep();
        }
        else
        {
            pProxyRep1.Visible = false;
        }
    }
    protected void gvRepProxy_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Paging validates the dates again before the log is refetched.
        Page.Validate();
        if (Page.IsValid)
        {
            pProxyRep1.Visible = true;
            ShowRep();
        }
        else
        {
            pProxyRep1.Visible = false;
        }
    }
    #region "Главная форма с выбором клиента"
    protected void ddlUserGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Changing the group only refills the client list; the report is not refreshed here.
        FormUserList(ddlUserGroup.SelectedValue);
    }

    protected void btnChoose_Click(object sender, EventArgs e)
    {
        string ClientGUID = ddlFChAbon.SelectedValue;
        if (Page.IsValid)
        {
            // Storing the client in the session makes later loads and postbacks keep it over the
            // list selection.
            Session["ClientGUID"] = ClientGUID;
            UserID = ClientGUID;
            BindUserInfo();
            btnProxyStatShow_Click(sender, e);
        }
    }
    #endregion
}
