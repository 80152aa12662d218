/*
 * Serves a report of request log entries, set up only when TI.IsAdmin() is true. OnInit fills the
 * group, user and content-type lists and the date range. The show button, the date shortcut
 * buttons and grid paging all pass through vgValidate before ShowRep reads the log for the chosen
 * dates. ShowRep loads the log XML into a DataSet and works on its third table: it adds a computed
 * Request column, then narrows the rows with a RowFilter string or, for a whole group, by copying
 * the rows of the group's users into a separate table. gvRepProxy_RowDataBound then localizes the
 * header and turns each row's Request cell into a shortened link.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI;
using TrafInsp;
using TIPortal;
using eWorld.UI;
using System.Xml;
using System.Xml.Xsl;

public partial class Admin_Proxy : System.Web.UI.Page, IRequiresSessionState
{
    /// <summary>
    /// Created with each page instance; it supplies the content-type list in OnInit and the log
    /// read in ShowRep.
    /// </summary>
    ITrafInspAdmin Serv = TIIdentity.Current.TIService();

    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every load, postbacks included.
        CommonUtil.GZipEncodePage();
    }

    /// <summary>
    /// Builds the whole form on every request, so the lists get their items before posted
    /// selections are applied. When TI.IsAdmin() is false, only the no-info message is set.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {

        Master.Page.Title = PageUI.GetCaption(Resources.tiportal.MasterMenu_AdminProxy);
        if (TI.IsAdmin())
        {

            //=====Set up======//
            this.lblParam.Text = Resources.tiportal.Form_ParamTitle;
            this.lblUserGroup.Text = Resources.tiportal.Form_GroupTitle + ":";
            GroupUI.FillGroupList(ddlUserGroup);
            // With no groups, the parameter panels are hidden and setup stops here, leaving the
            // remaining labels, lists and dates unset; vgValidate reports the same case.
            if (ddlUserGroup.Items.Count == 0)
            {
                PageUI.SetInfo(this.lblNoInfo, Resources.tiportal.Form_ErrorNoUsers);
                pnlParamHeader.Visible = false;
                pnlParam.Visible = false;
                return;
            }

            this.lblUser.Text = Resources.tiportal.Rep_ClientText + ":";
            // The user list starts with the first group's users; ddlUserGroup_SelectedIndexChanged
            // refills it when another group is chosen.
            GroupUI.FillUserList(ddlUser, ddlUserGroup.Items[0].Value);
            this.btnHostClear.Text = Resources.tiportal.Rep_btnClearText;
            lblHost.Text = Resources.tiportal.Rep_Host + ":";
            lblHost.ToolTip = Resources.tiportal.Rep_hostToolTip;
            lblType.Text = Resources.tiportal.Form_RepTypeTitle + ":";
            // The "all" entry is item 0, which is why ShowRep treats SelectedIndex 0 as no
            // content-type filter.
            ddListContType.Items.Add(Resources.tiportal.Form_AllText);
            String mimetypelist = (String)Serv.APIGetListXML(TrafInsp.APIListType.ListType_GlobalMIMEList, null, null, 0);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(mimetypelist);
            XmlNode xnMimeTypeList = doc.DocumentElement;
            // Each CGroupItem child of the root becomes one option, with DisplayName as its text
            // and Tag as its value; GetNamedItem returns null for a missing attribute, so reading
            // .Value would then throw.
            XmlNodeList nodeList = xnMimeTypeList.SelectNodes("CGroupItem");
            if (nodeList != null && nodeList.Count > 0)
            {
                String Name;
                String Tag;
                foreach (XmlNode categoryNode in nodeList)
                {
                    Name = categoryNode.Attributes.GetNamedItem("DisplayName").Value; 
                    Tag = categoryNode.Attributes.GetNamedItem("Tag").Value; 
                    ddListContType.Items.Add(new ListItem(Name, Tag));
                }
            }

            FormFromDate.Text = Resources.tiportal.Form_FromDateShort + ":";
            FormToDate.Text = Resources.tiportal.Form_ToDateShort + ":";
            FormToDate.ToolTip = Resources.tiportal.Form_ToDateToolTip;
            btnShow.Text = Resources.tiportal.Form_btnShowTitle;

            String repDate = Request.QueryString["RepDate"];

            // DateTime.TryParse uses the current culture; a RepDate value it cannot read is ignored.
            DateTime dt;
            // For example, a RepDate that parses as the 5th gives a range from the 5th to the 6th,
            // both in short date format.
            if (repDate != null && DateTime.TryParse(repDate, out dt))
            {
                txbFDateStart.Text = dt.ToString("d");
                DateTime nextDay = dt.AddDays(1);
                txbFDateEnd.Text = nextDay.ToString("d");
            }

            //Set default date today to tomorrow
            if (txbFDateStart.Text == "" && txbFDateEnd.Text == "")
            {
                txbFDateStart.Text = DateTime.Now.ToString("d");
                txbFDateEnd.Text = DateTime.Now.AddDays(1).ToString("d");
            }

            btnShow.Text = Resources.tiportal.Form_btnShowTitle;
            btnDateNow.Text = Resources.tiportal.Form_btnDateNowTitle;
            btnDateYest.Text = Resources.tiportal.Form_btnDateYestTitle;
            btnThisMonth.Text = Resources.tiportal.Form_btnThisMonthTitle;
            btnLastMonth.Text = Resources.tiportal.Form_btnLastMonthTitle;
        }
        else
        {
            PageUI.PutNoInfo(this.lblNoInfo);
        }

        base.OnInit(e);
    }

    /// <summary>
    /// Doubles single quotes so the value fits inside a quoted DataView filter literal; for
    /// example, it's becomes it''s.
    /// </summary>
    private static string EscapeFilterValue(string value)
    {
        return value.Replace("'", "''");
    }

    /// <summary>
    /// Wraps the LIKE wildcards and the bracket characters in brackets so they match literally, and
    /// doubles quotes as EscapeFilterValue does; for example, 50%[a] becomes 50[%][[]a[]].
    /// </summary>
    private static string EscapeLikeValue(string value)
    {
        StringBuilder sb = new StringBuilder(value.Length);
        foreach (char c in value)
        {
            if (c == '[' || c == ']' || c == '*' || c == '%')
                sb.Append('[').Append(c).Append(']');
            else if (c == '\'')
                sb.Append("''");
            else
                sb.Append(c);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Reads log entries between the two date boxes and binds them to gvRepProxy. Callers run
    /// vgValidate first, and Validate is repeated here, so the date parsing runs only on a valid
    /// page.
    /// </summary>
    void ShowRep()
    {
        Validate();

        if (Page.IsValid)
        {
            DateTime dtFromDate = DateTime.Parse(txbFDateStart.Text);
            DateTime dtToDate = DateTime.Parse(txbFDateEnd.Text);
            gvRepProxy.Caption = Resources.tiportal.Rep_BtnProxyToolTip +" "+ dtFromDate.ToString("d") +
                " - " + dtToDate.ToString("d");

            // The caption text is wrapped in a table row spanning nine columns with the lbtitle
            // class.
            gvRepProxy.Caption = "<tr><td colspan='9' class='lbtitle'>" + gvRepProxy.Caption + "</td></tr>";

            //Read proxy logs
            String LogData;
            // The dates go to the service as OLE Automation values, and the log comes back as an
            // XML string.
            LogData = (String)Serv.APIReadLogXML2(
                TrafInsp.APILogType.LogType_Request, dtFromDate.ToOADate(),
                dtToDate.ToOADate(), null, 0);

            System.IO.StringReader reader = new System.IO.StringReader(LogData);
            DataSet ds = new DataSet();
            System.Data.DataView dv = new DataView();
            ds.ReadXml(reader);

            // Only the third table holds the rows reported on; with fewer than three tables, dv is
            // bound with no table and no filter.
            if (ds.Tables.Count > 2)
            {
                String filter = "";
                bool bFilterUser = false;

                DataColumn columnRequest = new DataColumn();
                columnRequest.DataType = System.Type.GetType("System.String");
                columnRequest.AllowDBNull = false;
                columnRequest.ColumnName = "Request";
                columnRequest.DefaultValue = "";
                // The host filter searches this computed column. It always includes the port, so
                // for port 80 the searched text holds ":80" although the shown link omits it. The
                // column is added before grouping so the ReqGroup clone carries it.
                columnRequest.Expression = "'http://' + ProxyLog_Host + ':' + ProxyLog_HostPort + ProxyLog_RelURI";
                ds.Tables[2].Columns.Add(columnRequest);

                //User filtering
                if(ddlUser.SelectedItem.Text!=Resources.tiportal.Form_AllText)
                {
                    // A chosen user becomes a single equality clause, and the group path is
                    // skipped.
                    filter = "ProxyLog_UserGUID = '" + EscapeFilterValue(ddlUser.SelectedValue) + "'";
                }
                else if (ddlUserGroup.SelectedItem.Text != Resources.tiportal.Form_AllText)
                {
                    // A group is not filtered by string: the value of every non-empty ddlUser item
                    // goes into a UserList table that is related to the log rows.
                    DataTable tableUsers = new DataTable("UserList");
                    DataColumn columnUserGUID = new DataColumn();
                    columnUserGUID.DataType = System.Type.GetType("System.String");
                    columnUserGUID.AllowDBNull = false;
                    columnUserGUID.Caption = ddlUserGroup.SelectedItem.Text;
                    columnUserGUID.ColumnName = "UserGUID";
                    columnUserGUID.DefaultValue = "";
                    tableUsers.Columns.Add(columnUserGUID);

                    for(int i=0; i< ddlUser.Items.Count; i++)
                    {
                        string UserGUID = ddlUser.Items[i].Value;
                        if (UserGUID != null && UserGUID != "")
                        {
                            DataRow newRecord = tableUsers.NewRow();
                            newRecord["UserGUID"] = UserGUID;
                            tableUsers.Rows.Add(newRecord);
                        }
                    }

                    ds.Tables.Add(tableUsers);

                    // With createConstraints false, no unique or foreign-key constraint is added,
                    // so log rows whose GUID is not in the list do not make the relation fail.
                    DataRelation relation = new DataRelation("ReqUserGroup",
                        ds.Tables["UserList"].Columns["UserGUID"],
                        ds.Tables[2].Columns["ProxyLog_UserGUID"], false);

                    ds.Relations.Add(relation);

                    // Clone copies the schema, Request included, but no rows; each listed user's
                    // child rows are then copied into it column by column.
                    System.Data.DataTable tableReqGroup = ds.Tables[2].Clone();
                    tableReqGroup.TableName = "ReqGroup";
                    

                    foreach (System.Data.DataRow rowMasterUserList in ds.Tables["UserList"].Rows)
                    {
                        foreach (System.Data.DataRow rowChildReq in rowMasterUserList.GetChildRows(relation))
                        {
                            DataRow newRecord = tableReqGroup.NewRow();
                            foreach (System.Data.DataColumn col in rowChildReq.Table.Columns)
                            {
                                newRecord[col.ColumnName] = rowChildReq[col.ColumnName];
                            }
                            tableReqGroup.Rows.Add(newRecord);
                        }
                    }
                    ds.Tables.Add(tableReqGroup);
                    // Makes the view use ReqGroup instead of the third table.
                    bFilterUser = true;

                }//endelse if aggregate usergroup

                //Host filtering
                string host = txbHost.Text;
                // Surrounding spaces are dropped, and a blank box adds no clause.
                host = host.Trim();
                if (host!="")
                {
                    if (filter != "")
                        filter += " AND ";

                    // For example, host a.com with a chosen user gives ProxyLog_UserGUID = '…' AND
                    // Request LIKE '%a.com%'.
                    filter += "Request LIKE '%"+EscapeLikeValue(host)+"%'";
                }

                if (ddListContType.SelectedIndex != 0)
                {
                    if (filter != "") filter += " AND ";
                    filter += "ProxyLog_ContType = '" + EscapeFilterValue(ddListContType.SelectedValue) + "'";
                }

                if (!bFilterUser)
                {
                    dv.Table = ds.Tables[2];
                }
                else
                {
                    dv.Table = ds.Tables["ReqGroup"];
                }

                // An empty filter leaves every row of the chosen table visible.
                if (filter != "") dv.RowFilter = filter;

            }

            gvRepProxy.DataSource = dv;
            gvRepProxy.DataBind();
        }
    }

    /// <summary>
    /// Runs for each grid row: header cells 0 to 7 get localized titles, and each data row's cell 7
    /// gets a link built from host, port and relative URI.
    /// </summary>
    protected void gvRepProxy_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        //Set localized headers
        if (e.Row.RowType == DataControlRowType.Header)
        {

            e.Row.Cells[0].Text = Resources.tiportal.Rep_TimeTitle;
            e.Row.Cells[1].Text = Resources.tiportal.AdminAddCash_ClientTitle;
            e.Row.Cells[2].Text = Resources.tiportal.Rep_ProxyMethodTitle;
            e.Row.Cells[3].Text = Resources.tiportal.Rep_ProxyRespStatTitle;
            e.Row.Cells[4].Text = Resources.tiportal.Rep_RxTitle;
            e.Row.Cells[5].Text = Resources.tiportal.Rep_TxTitle;
            e.Row.Cells[6].Text = Resources.tiportal.Rep_CacheReadTitle;
            e.Row.Cells[7].Text = Resources.tiportal.Rep_RequestTitle;

        }

        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            String host = "http://";
            host += (string)DataBinder.Eval(e.Row.DataItem, "ProxyLog_Host");
            string port = (string)DataBinder.Eval(e.Row.DataItem, "ProxyLog_HostPort");
            if (port.Trim() != "80")
                host += ":" + port;

            string relURI = (string)DataBinder.Eval(e.Row.DataItem, "ProxyLog_RelURI");
            string request = host + relURI;
            string uri = relURI;
            // A long path is cut to its first 30 and last 8 characters with ".." between them, so
            // a 50-character path shows characters 0 to 29 and 42 to 49; the tooltip and target
            // keep the full URL.
            if (relURI.Length >= 40)
                uri = relURI.Substring(0, 30) + ".." + relURI.Substring(relURI.Length - 8);
            string text = host + uri;

            HyperLink link = new HyperLink();
            // Only the visible text is HTML-encoded.
            link.Text = HttpUtility.HtmlEncode(text);
            link.ToolTip = request;
            link.NavigateUrl = request;
            link.Target = "_blank";
            e.Row.Cells[7].Controls.Add(link);//'Request col = 7
        }
    }

    /// <summary>
    /// Runs page validation and builds lblNoInfo's message: at most one date error line however
    /// many validators failed, plus a line when ddlUserGroup is empty. Returns false if either line
    /// was added.
    /// </summary>
    private bool vgValidate()
    {
        String strAlertMsgControl = "";
        bool isErr = false;
        bool isDateErr = false;

        Page.Validate();
        if (!Page.IsValid)
        {
            foreach (BaseValidator val in Validators)
            {
                if (!val.IsValid && !isDateErr)
                {
                    strAlertMsgControl += "- " + Resources.tiportal.Form_DateError + '\n';
                    isDateErr = true;
                }
            }
        }

        if (ddlUserGroup.Items.Count == 0)
        {
            strAlertMsgControl += "- " + Resources.tiportal.Form_ErrorNoUsers + '\n';
            isErr = true;
        }

        if (isErr || isDateErr)
        {
            this.lblNoInfo.Text = strAlertMsgControl;
            this.lblNoInfo.Visible = true;
            return false;
        }
        else
        {
            return true;
        }
    }

    protected void btnShow_Click(object sender, EventArgs e)
    {
        if (vgValidate())
        {
            gvRepProxy.Visible = true;
            // A new query starts at the first page; a failed check hides the grid.
            gvRepProxy.PageIndex = 0;
            ShowRep();
        }
        else
        {
            gvRepProxy.Visible = false;
        }
    }

    protected void btnDateNow_Click(object sender, EventArgs e)
    {
        //Set Text = Current Date

        txbFDateStart.Text = DateTime.Now.ToString("d");
        txbFDateEnd.Text = DateTime.Now.AddDays(1).ToString("d");
        btnShow_Click(sender, e);
    }

    protected void btnDateYest_Click(object sender, EventArgs e)
    {

        txbFDateStart.Text = DateTime.Now.AddDays(-1).ToString("d");
        txbFDateEnd.Text = DateTime.Now.ToString("d");
        btnShow_Click(sender, e);
    }

    protected void btnThisMonth_Click(object sender, EventArgs e)
    {
        DateTime to = DateTime.Now;
        // AddDays(1 - Day) steps back to the 1st; on the 17th it subtracts 16. The time of day is
        // kept, but "d" formatting drops it.
        DateTime fromDateMonth = to.AddDays(1 - DateTime.Now.Day);
        txbFDateStart.Text = fromDateMonth.ToString("d");
        txbFDateEnd.Text = DateTime.Now.AddDays(1).ToString("d");
        btnShow_Click(sender, e);
    }

    protected void btnLastMonth_Click(object sender, EventArgs e)
    {
        DateTime to = DateTime.Now;
        // The first day of the current month, used as the exclusive end of last month's range.
        DateTime firstDayThisMonth = to.AddDays(1 - DateTime.Now.Day);
        // For example, on 17 March the range becomes 1 February to 1 March.
        DateTime lastMonth = firstDayThisMonth.AddMonths(-1);
        txbFDateStart.Text = lastMonth.ToString("d");
        txbFDateEnd.Text = firstDayThisMonth.ToString("d");
        btnShow_Click(sender, e);
    }

    protected void gvRepProxy_PageIndexChanging(Object sender, GridViewPageEventArgs e)
    {
        // Each page change repeats the validation and the full log read with the new page index.
        if (vgValidate())
        {
            gvRepProxy.Visible = true;
            gvRepProxy.PageIndex = e.NewPageIndex;
            ShowRep();
        }
        else
        {
            gvRepProxy.Visible = false;
        }
    }

    protected void ddlUserGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        GroupUI.FillUserList(ddlUser, ddlUserGroup.SelectedValue);
        // Hides the grid so it no longer shows a report for the previous selection.
        gvRepProxy.Visible = false;
    }
    protected void btnHostClear_Click(object sender, EventArgs e)
    {
        // Only resets the box and hides the grid; the report is not rebuilt.
        txbHost.Text = "";
        gvRepProxy.Visible = false;
    }
}
