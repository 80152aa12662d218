/*
 * Builds an administrator report of network traffic per host for a date range: the form picks a
 * report type, a user group, a user or account, a sort order and a view, and ShowRep asks the
 * TrafInsp service for the log as XML. ShowRep loads that XML into a DataSet, keeps only the rows
 * of the chosen group's users when a group is picked, and fills the active view: a paged grid, a
 * paged bar chart or a pie chart. The handlers that change what is shown end by calling ShowRep,
 * and it leaves its results in fields (dv, the row range, the unit factor) that the grid's row
 * handler and the shared chart handler read later in the same request. Hidden fields carry the
 * view mode, current page, page count and maximum Rx/Tx values between postbacks, so ShowRep must
 * run before the grid binds or a chart renders.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.Drawing.Imaging;
using ZedGraph.Web;
using System.Text;

using TIPortal;

//TraffInspector
using TrafInsp;

public partial class Admin_NetStat : System.Web.UI.Page
{
    #region constants
    /// <summary>
    /// Values stored in the gsView hidden field by Tabs_ActiveTabChanged; ShowRep, Scale and GetMax
    /// compare against them to choose the grid, histogram or pie branch.
    /// </summary>
    const string svTable = "svTable";
    const string svGisto = "svGisto";
    const string svCircle = "svCircle";

    const int icMb = 1048576;
    const int icKb = 1024;
    /// <summary>
    /// Rows per histogram page and the most slices the pie shows; for example 23 rows give 3
    /// histogram pages and a 10-slice pie.
    /// </summary>
    const int icObjPerPage = 10;

    const string strColon = ":";
    const string strSpace = " ";
    const string strComma = ", ";

    /// <summary>
    /// Pixel width of the bar column in each grid row: the coloured image and the white filler
    /// image together always add up to this width.
    /// </summary>
    const int Maxwidth = 50;
    const int Imgheight = 7;
    #endregion

    #region variables
    /// <summary>
    /// Service client taken from the current identity when the page instance is created; ShowRep
    /// reads the log through it and SetExtCount reads the account lists.
    /// </summary>
    ITrafInspAdmin Serv = TIIdentity.Current.TIService();
    /// <summary>
    /// Set by AddCaptionInfo before ShowRep calls the service; null requests every object,
    /// otherwise it holds the selected user's or account's value.
    /// </summary>
    private string ObjID;
    /// <summary>
    /// Unit label and the divisor that goes with it; grid cells and chart values are raw byte
    /// counts divided by ulfactor, and the default of 1 leaves them unchanged.
    /// </summary>
    private string strUnit = Resources.tiportal.Form_ByteText;
    private ulong ulfactor = 1;
    /// <summary>
    /// The rows of the current report; ShowRep creates it on each run, but its Table stays null
    /// when the service XML yields three tables or fewer.
    /// </summary>
    private DataView dv;
    /// <summary>
    /// Half-open range [iStartElem, iEndElem) of dv rows that the charts draw; iCountPerPage is its
    /// length.
    /// </summary>
    private int iStartElem;
    private int iEndElem;
    private int iCountPerPage;
    /// <summary>
    /// Overall maximum in the chosen unit and the chart's Y-axis top derived from it by FloorMax;
    /// both are set only when the histogram uses one scale for every page.
    /// </summary>
    private double dMaxX;
    private double dMaxXFloor;
    #endregion

    /// <summary>
    /// Both charts raise the same handler, which tells them apart by comparing its webObject
    /// argument with ccCSD.
    /// </summary>
    private void InitializeComponent()
    {
        this.ccCSG.RenderGraph += new ZedGraph.Web.ZedGraphWebControlEventHandler(this.OnRenderGisto);
        this.ccCSD.RenderGraph += new ZedGraph.Web.ZedGraphWebControlEventHandler(this.OnRenderGisto);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Compresses the response of every request to this page.
        CommonUtil.GZipEncodePage();
    }

    /// <summary>
    /// Fills the form on every request, for administrators only; everyone else gets just the
    /// no-info label.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        Master.Page.Title = PageUI.GetCaption(Resources.tiportal.MasterMenu_AdminNetStat);
        if (TI.IsAdmin())
        {
            lblParam.Text = Resources.tiportal.Form_ParamTitle;

            lblTypeRepTitle.Text = Resources.tiportal.Form_RepTypeTitle + strColon;
            // The order of these items is relied on everywhere: indexes 0 and 3 are user reports
            // filtered by group and user, and indexes 1 and 2 list accounts through SetExtCount.
            ddListTypeRep.Items.Add(Resources.tiportal.Rep_ClientText);
            ddListTypeRep.Items.Add(Resources.tiportal.Form_CtrlAccount);
            ddListTypeRep.Items.Add(Resources.tiportal.Form_InfAccount);
            ddListTypeRep.Items.Add(Resources.tiportal.Form_PolViolation);
            TPR1Type.Visible = false;

            lblUserGroup.Text = Resources.tiportal.Form_GroupTitle + strColon;
            GroupUI.FillGroupList(ddlUserGroup);
            // With no groups the parameter panels are hidden and the method returns here, so no
            // report runs.
            if (ddlUserGroup.Items.Count == 0)
            {
                PageUI.SetInfo(this.lblNoInfo, Resources.tiportal.Form_ErrorNoUsers);
                pnlParamHeader.Visible = false;
                pnlParam.Visible = false;
                return;
            }
            lblList2Title.Text = (Resources.tiportal.Rep_ClientText) + strColon;
            // The user list starts with the users of the first group, which is the group selected
            // by default.
            GroupUI.FillUserList(ddList2, ddlUserGroup.Items[0].Value);

            lblSortTitle.Text = Resources.tiportal.Form_SortTitle + strColon;
            // Index order is a contract: 0 Rx, 1 Tx, 2 Rx+Tx, 3 the larger of the two; Scale,
            // GetMax, GetSortValue, OnRenderGisto and the row handler switch on it, and ShowRep
            // passes it to the service as the sort order.
            ddListSort.Items.Add(Resources.tiportal.Form_IngoingText);
            ddListSort.Items.Add(Resources.tiportal.Form_OutgoingText);
            ddListSort.Items.Add(Resources.tiportal.Form_SumInOutText);
            ddListSort.Items.Add(Resources.tiportal.Form_MaxValText);

            lblDataAmount.Text = Resources.tiportal.Form_DataAmountTitle + strColon;
            // ddlDataAmount_Index_Changed parses the first three items as the grid page size and
            // treats index 3 as showing every row unpaged.
            ddListDataAmount.Items.Add("25");
            ddListDataAmount.Items.Add("50");
            ddListDataAmount.Items.Add("100");
            ddListDataAmount.Items.Add(Resources.tiportal.Form_AllText);
            ddListDataAmount.SelectedIndex = 0;

            lblScale.Text = (Resources.tiportal.Rep_ScaleText) + (strColon);
            TPR6Scale.Visible = false;

            FormFromDate.Text = Resources.tiportal.Form_FromDateShort + strColon;
            // The default range runs from today to tomorrow, the same range btnDateNow_Click sets.
            txbFDateStart.Text = DateTime.Now.Date.ToShortDateString();
            FormToDate.Text = Resources.tiportal.Form_ToDateShort + strColon;
            FormToDate.ToolTip = Resources.tiportal.Form_ToDateToolTip;
            txbFDateEnd.Text = DateTime.Now.Date.AddDays(1).ToShortDateString();

            btnShow.Text = Resources.tiportal.Form_btnShowTitle;
            btnDateNow.Text = Resources.tiportal.Form_btnDateNowTitle;
            btnDateYest.Text = Resources.tiportal.Form_btnDateYestTitle;
            btnThisMonth.Text = Resources.tiportal.Form_btnThisMonthTitle;
            btnLastMonth.Text = Resources.tiportal.Form_btnLastMonthTitle;

            Tabs.Tabs[0].HeaderText = Resources.tiportal.Form_btnTableText;
            Tabs.Tabs[1].HeaderText = Resources.tiportal.Form_btnGistoText;
            Tabs.Tabs[2].HeaderText = Resources.tiportal.Form_btnCircleText;

            // Runs the first report: btnStart_Click resets the histogram page to 0 and calls
            // ShowRep.
            btnStart_Click(btnStartG, e);
        }
        else
        {
            PageUI.PutNoInfo(lblNoInfo);
        }
        base.OnInit(e);
    }

    /// <summary>
    /// Returns the largest value of a column whose numbers are stored as strings; an empty table
    /// gives 0. A value that does not parse shows an error and is skipped, so for "10", "x", "40"
    /// the result is 40.
    /// </summary>
    private ulong GetMaxVal(DataTable tbl, string s_clmn)
    {
        ulong ul_maxval = 0;
        ulong ul_val;
        string s_val;
        foreach (DataRow row in tbl.Rows)
        {
            s_val = (string)row[s_clmn];
            try
            {
                ul_val = ulong.Parse(s_val);
            }
            catch (Exception ex)
            {
                MsgShow(Resources.tiportal.MasterMenu_Error + strColon + strSpace + ex.Message);
                continue;
            }
            if (ul_val > ul_maxval)
            {
                ul_maxval = ul_val;
            }
        }//endforeach
        return ul_maxval;
    }

    /// <summary>
    /// Appends the selected group or user to the caption and, as a side effect, sets ObjID, which
    /// ShowRep needs before it calls the service. For user reports the caption ends with "User:
    /// All", "Group: &lt;group&gt;" or "User: &lt;user&gt;"; account reports only set ObjID.
    /// </summary>
    private string AddCaptionInfo(string strCap)
    {
        string strCaption = strCap;
        // The "All" entry is recognised by its display text matching the resource text, not by its
        // value.
        if (ddList2.SelectedItem.Text == Resources.tiportal.Form_AllText)
        {
            ObjID = null;
            if (ddListTypeRep.SelectedIndex == 0 || ddListTypeRep.SelectedIndex == 3)
            {
                if (ddlUserGroup.SelectedItem.Text == Resources.tiportal.Form_AllText)
                {
                    strCaption += strComma + Resources.tiportal.Form_UserTitle + strColon;
                    strCaption += strSpace + Resources.tiportal.Form_AllText;
                }
                else
                {
                    strCaption += strComma + Resources.tiportal.Form_GroupTitle + (strColon);
                    strCaption += strSpace + ddlUserGroup.SelectedItem.Text;
                }
            }
        }
        else
        {
            ObjID = ddList2.SelectedValue;
            if (ddListTypeRep.SelectedIndex == 0 || ddListTypeRep.SelectedIndex == 3)
            {
                strCaption += strComma + Resources.tiportal.Form_UserTitle + strColon;
                strCaption += strSpace + ddList2.SelectedItem.Text;
            }
        }
        return strCaption;
    }

    /// <summary>
    /// Central refresh: validates the form, reads the log from the service, filters and orders the
    /// rows into dv, sets the maximum values and unit, then prepares the active view. It returns
    /// early on a validation or service error.
    /// </summary>
    private void ShowRep()
    {
        if (!vgNetStatValidate()) return;

        DateTime dtStart, dtEnd;
        // The validators have already passed, so these strings are parsed as dates in the current
        // culture.
        dtStart = DateTime.Parse(txbFDateStart.Text);
        dtEnd = DateTime.Parse(txbFDateEnd.Text);
        // Caption starts as the report title followed by the start and end dates in short date
        // format.
        gvRepNetStat.Caption = Resources.tiportal.MasterMenu_AdminNetStat +
                             strSpace + dtStart.ToString("d") + " - " + dtEnd.ToString("d");
        int iSortOrd = ddListSort.SelectedIndex;
        gvRepNetStat.Caption = AddCaptionInfo(gvRepNetStat.Caption);

        string ResultXMLstring = null;
        try
        {
            // The dates go to the service as OLE Automation values; linet selects the network
            // statistics log.
            ResultXMLstring = (string)Serv.APIReadLogXML2(TrafInsp.APILogType.linet,
                        dtStart.ToOADate(), dtEnd.ToOADate(), ObjID, iSortOrd);
        }
        catch (Exception ex)
        {
            MsgShow(Resources.tiportal.MasterMenu_Error + strColon + strSpace + ex.Message);
            return;
        }
        // Sets hfMaxRx and hfMaxTx from the service's MaxValues element; when there are enough
        // tables they are replaced below by maxima of the rows actually kept.
        BindMaxValues(ResultXMLstring);
        TextReader tr = new StringReader(ResultXMLstring);
        DataSet ds = new DataSet();
        dv = new DataView();
        ds.ReadXml(tr);
      
        // Table index 3 holds the log rows; with fewer tables dv.Table stays null, and every later
        // branch checks for that.
        if (ds.Tables.Count > 3)
        {
            bool bFilterUser = false;
            DataTable dt_UserRows = null;
            dv.Table = ds.Tables[3];
            // Rows are filtered only for user reports (types 0 and 3) with a specific group
            // chosen; "All" groups keep every row.
            if (ddListTypeRep.SelectedIndex == 0 || ddListTypeRep.SelectedIndex == 3)
            {
                if (ddlUserGroup.SelectedItem.Text != Resources.tiportal.Form_AllText)
                {
                    DataTable dt_UserList = new DataTable("UserList");
                    DataColumn cl;
                    cl = new DataColumn();
                    cl.DataType = System.Type.GetType("System.String");
                    cl.AllowDBNull = false;
                    cl.Caption = ddlUserGroup.SelectedItem.Text;
                    cl.ColumnName = "UserGUID";
                    cl.DefaultValue = "";
                    dt_UserList.Columns.Add(cl);
                    string rqUserID = null;
                    // Builds a one-column table of the group's user values from ddList2, skipping
                    // entries with an empty value.
                    for (int j = 0; j < ddList2.Items.Count; j++)
                    {
                        rqUserID = ddList2.Items[j].Value;
                        if (rqUserID != null && rqUserID != "")
                        {
                            DataRow drow = dt_UserList.NewRow();
                            drow["UserGUID"] = rqUserID;
                            dt_UserList.Rows.Add(drow);
                        }
                    }
                    ds.Tables.Add(dt_UserList);

                    // The relation links each user value to the log rows whose NetStatLog_GUID
                    // matches; with createConstraints false no unique key is required on UserGUID,
                    // and log rows matching no user are allowed and simply never copied.
                    DataRelation relation = new DataRelation("ReqUserGroup", ds.Tables["UserList"].Columns["UserGUID"],
                    ds.Tables[3].Columns["NetStatLog_GUID"], false);
                    ds.Relations.Add(relation);

                    // Clone copies the schema without rows; the copied rows then get the service's
                    // columns with Id retyped.
                    dt_UserRows = ds.Tables[3].Clone();
                    dt_UserRows.TableName = "Row";
                    // Id is the row's place in the service's order, sorted as a number below.
                    dt_UserRows.Columns["Id"].DataType = typeof(int);

                    // Rows are gathered user by user, so they come out in the order of ddList2
                    // rather than the service's order, which is why they are re-sorted by Id
                    // below.
                    foreach (DataRow row_parnt in ds.Tables["UserList"].Rows)
                    {
                        foreach (DataRow row_child in row_parnt.GetChildRows(relation))
                        {
                            DataRow newrow = dt_UserRows.NewRow();
                            foreach (DataColumn cln in row_child.Table.Columns)
                            {
                                newrow[cln.ColumnName] = row_child[cln.ColumnName];
                            }//endeach
                            dt_UserRows.Rows.Add(newrow);
                        }//endeach
                    }//endeach
                    bFilterUser = true;
                }
            }
            if (!bFilterUser)
            {
                // Without a group filter the view takes a copy of the service's row table as it
                // is.
                dv.Table = ds.Tables[3].Copy();
            }
            else
            {
                // Rows are copied in the view's Id order returned by Select, so the filtered table
                // is rebuilt row by row into dt_SortedRows before being assigned to the view.
                DataTable dt_SortedRows = dt_UserRows.Clone();
                dv.Table = dt_UserRows;
                dv.Sort = "Id";
                // Select with the "Id" sort returns the rows by numeric Id, so ids 2, 10, 9 come
                // back as 2, 9, 10 instead of the string order 10, 2, 9.
                DataRow[] arow = dv.Table.Select("", dv.Sort);
                foreach (DataRow row in arow)
                {
                    DataRow newrow = dt_SortedRows.NewRow();
                    foreach (DataColumn cln in row.Table.Columns)
                    {
                        newrow[cln.ColumnName] = row[cln.ColumnName];
                    }//endeach
                    dt_SortedRows.Rows.Add(newrow);
                }//endeach
                dv.Table = dt_SortedRows.Copy();
            }
            // The maxima are recomputed from the rows that will be shown, so in a group report the
            // bars and the unit scale to that group, not to every user.
            hfMaxRx.Value = GetMaxVal(dv.Table, "NetStatLog_Rx").ToString();
            hfMaxTx.Value = GetMaxVal(dv.Table, "NetStatLog_Tx").ToString();
        }


        // Chooses the unit from the maxima now in the hidden fields; the histogram branch may
        // choose it again for the current page.
        strUnit = Scale(out ulfactor);
        gvRepNetStat.Caption += strComma + strUnit;

        // The caption is wrapped as a table row spanning the grid's eight columns (cells 0 to 7 in
        // the row handler).
        gvRepNetStat.Caption = "<tr><td colspan='8' class='lbtitle'>" + gvRepNetStat.Caption + "</td></tr>";
        if (gsView.Value == svTable)
        {
            StringBuilder strData = new StringBuilder();
            TextWriter tw = new StringWriter(strData);
            // The rows are serialised as XML for the XML data source; when there are no rows, an
            // empty root document keeps the source bindable.
            if(dv != null && dv.Table != null)
                dv.Table.WriteXml(tw);
            if (strData.Length > 0)
                dsRepNetStat.Data = strData.ToString();
            else
                dsRepNetStat.Data = @"<?xml version=""1.0"" standalone=""yes"" ?><Root />";
            dsRepNetStat.DataBind();
            // Mono's grid keeps the rows of its first select (OnInit) unless its source is set anew.
            gvRepNetStat.DataSourceID = dsRepNetStat.ID;
            gvRepNetStat.DataBind();
        }
        else if (gsView.Value == svGisto)
        {
            int iRowsCount = 0;
            int icPages = 0;
            // The page saved by the previous postback or by a navigation handler.
            int iCurrPage = int.Parse(hfCurrPage.Value);
            if (dv != null && dv.Table != null)
            {
                iRowsCount = dv.Table.Rows.Count;
                // Ceiling division by the page size: 23 rows give 23 / 10 = 2, then 23 > 20 adds
                // one, so 3 pages.
                icPages = iRowsCount / icObjPerPage;
                if (iRowsCount > icPages * icObjPerPage)
                    icPages++;
            }
            if (icPages > 1)
            {
                ddlCurrPageG.Items.Clear();
                for (int i = 1; i <= icPages; i++)
                    ddlCurrPageG.Items.Add(i.ToString());
                // A saved page beyond the last one is clamped to the last, for example page index
                // 4 with 3 pages becomes 2, and the clamped value is saved back.
                if (icPages <= iCurrPage)
                {
                    iCurrPage = icPages - 1;
                    hfCurrPage.Value = iCurrPage.ToString();
                }
                ddlCurrPageG.SelectedIndex = iCurrPage;
                hfPages.Value = icPages.ToString();
                // For page index 2 of 23 rows: start 20, last page so count 23 - 20 = 3, end 23;
                // earlier pages always hold 10 rows.
                iStartElem = iCurrPage * icObjPerPage;
                if (iCurrPage == icPages - 1)
                    iCountPerPage = iRowsCount - iStartElem;
                else
                    iCountPerPage = icObjPerPage;

                iEndElem = iStartElem + iCountPerPage;
                string strCaption = Resources.tiportal.Form_PageText + strColon + strSpace;
                lblCap1G.Text = strCaption;
                strCaption = strSpace + Resources.tiportal.Form_FromText + strSpace
                           + hfPages.Value + strSpace + Resources.tiportal.Form_PagesText;
                lblCap2G.Text = strCaption;

                // Without a common scale, the maxima of only this page's rows are written to the
                // hidden fields and Scale runs again, so each page gets its own unit. These values
                // persist to the next postback.
                if (!cbScale.Checked)
                {
                    DataRow[] rows = dv.Table.Select();
                    double dMaxRx = 0.0;
                    double dMaxTx = 0.0;
                    double dRx = 0.0;
                    double dTx = 0.0;
                    for (int ix = iStartElem; ix < iEndElem; ix++)
                    {
                        dRx = double.Parse((string)rows[ix]["NetStatLog_Rx"]);
                        if (dRx > dMaxRx)
                            dMaxRx = dRx;
                        dTx = double.Parse((string)rows[ix]["NetStatLog_Tx"]);
                        if (dTx > dMaxTx)
                            dMaxTx = dTx;
                    }
                    hfMaxRx.Value = dMaxRx.ToString();
                    hfMaxTx.Value = dMaxTx.ToString();
                    strUnit = Scale(out ulfactor);
                }
                else
                {
                    // With a common scale, the maximum over the whole result picks the unit, and
                    // FloorMax turns it into the axis top that OnRenderGisto applies on every
                    // page.
                    ulong ulM = GetMax();
                    TIPortal.TiUtil.GetUnit(ulM, out ulfactor);
                    dMaxX = (double)ulM / ulfactor;
                    dMaxXFloor = FloorMax(dMaxX);
                    this.divNavBarG.Visible = true;
                }
            }
            else
            {
                // With one page or none, all rows are drawn; iStartElem keeps its default of 0
                // because each request has a new page instance.
                iCountPerPage = iRowsCount;
                iEndElem = iRowsCount;
                hfPages.Value = icPages.ToString();
                this.divNavBarG.Visible = false;
            }
        }
        else if (gsView.Value == svCircle)
        {
            if (dv != null && dv.Table != null)
            {
                // The pie draws at most the first 10 rows, starting at row 0.
                if (dv.Table.Rows.Count > icObjPerPage)
                {
                    iEndElem = iCountPerPage = icObjPerPage;
                }
                else
                {
                    iEndElem = iCountPerPage = dv.Table.Rows.Count;
                }
            }
        }
    }

    /// <summary>
    /// Adds headroom to a chart maximum: it rounds to an integer, finds the leading digit and its
    /// place value, and adds the leading digit times a tenth of that place. For 347.2: rounded 347,
    /// leading digit 3, place 100, so the result is 347.2 + 30 = 377.2.
    /// </summary>
    private double FloorMax(double dMax)
    {
        byte bFloor = 0;
        ulong ull = (ulong)dMax;
        ulong ulm = 1;
        // A fractional part above one half rounds up, so 9.6 counts as 10 with leading digit 1 and
        // place 10, giving 9.6 + 1 = 10.6.
        if ((dMax - ull) > 0.5)
            ull++;
        // Each pass drops the last digit; ulm grows by ten only while digits remain, so it ends at
        // the leading digit's place value.
        do
        {
            bFloor = (byte)(ull % 10);
            ull /= 10;
            if (ull > 0)
                ulm *= 10;
        }
        while (ull > 0);
        // A value below 0.5 rounds to 0 and comes back unchanged; OnRenderGisto applies the axis
        // top only when it is above 0.
        return dMax + (((double)bFloor * ulm) / 10.0);
    }

    private void Sort()
    {
        gvRepNetStat.Sort("Id", SortDirection.Ascending);
    }

    /// <summary>
    /// Copies the MaxRx and MaxTx attributes of the first MaxValues element anywhere in the service
    /// XML into the hidden fields; without that element the fields keep their earlier values.
    /// </summary>
    private void BindMaxValues(string TrafXmlData)
    {
        XmlDocument doc = new XmlDocument();
        // With no resolver the parser does not fetch external resources such as DTDs while
        // loading.
        doc.XmlResolver = null;
        doc.LoadXml(TrafXmlData);
        XmlNode NodeMaxVal = doc.DocumentElement.SelectSingleNode("//MaxValues");

        if (NodeMaxVal != null)
        {
            this.hfMaxRx.Value = NodeMaxVal.Attributes.GetNamedItem("MaxRx").Value;
            this.hfMaxTx.Value = NodeMaxVal.Attributes.GetNamedItem("MaxTx").Value;
        }
    }

    /// <summary>
    /// Picks the unit for the current view from the maxima in the hidden fields and returns its
    /// label, with the matching divisor in ulfactor. An unexpected sort index leaves an empty label
    /// and a factor of 1.
    /// </summary>
    private string Scale(out ulong ulfactor)
    {
        string strUnit = "";
        ulfactor = 1;
        ulong ulMaxRx = ulong.Parse(hfMaxRx.Value);
        ulong ulMaxTx = ulong.Parse(hfMaxTx.Value);
        // Charts show only the sorted value, so the unit follows that value; the grid shows both
        // Rx and Tx, so it follows the larger maximum.
        if (gsView.Value != svTable)
        {
            switch (this.ddListSort.SelectedIndex)
            {
                case 0:
                    strUnit = TiUtil.GetUnit(ulMaxRx, out ulfactor);
                    break;
                case 1:
                    strUnit = TiUtil.GetUnit(ulMaxTx, out ulfactor);
                    break;
                case 2:
                    ulong ulMaxSum = GetMaxSum(ulMaxRx, ulMaxTx);
                    strUnit = TiUtil.GetUnit(ulMaxSum, out ulfactor);
                    break;
                case 3:
                    strUnit = TiUtil.GetUnit(ulMaxRx > ulMaxTx ? ulMaxRx : ulMaxTx, out ulfactor);
                    break;
            }
        }
        else
        {
            strUnit = TiUtil.GetUnit(ulMaxRx > ulMaxTx ? ulMaxRx : ulMaxTx, out ulfactor);
        }
        return strUnit;
    }

    /// <summary>
    /// Returns the first row's Rx + Tx as the maximum sum, which is the largest sum when the rows
    /// arrive sorted by it. Adding the separate maxima can overstate it: rows (Rx 900, Tx 10) and
    /// (Rx 10, Tx 800) give 1700, while no row exceeds 910.
    /// </summary>
    private ulong GetMaxSum(ulong ulMaxRx, ulong ulMaxTx)
    {
        try
        {
            //To make scale more adequate. 
            return ulong.Parse(dv.Table.Rows[0]["NetStatLog_Rx"].ToString()) +
                     ulong.Parse(dv.Table.Rows[0]["NetStatLog_Tx"].ToString());
        }
        catch
        {
            // Used when dv or its table is null, the table has no rows, or a value does not parse.
            return ulMaxRx + ulMaxTx;
        }
    }

    /// <summary>
    /// Same choice of value as Scale but returns the raw byte count; it returns 0 in the table view
    /// or for an unexpected sort index.
    /// </summary>
    private ulong GetMax()
    {
        ulong ulMaxRx = ulong.Parse(hfMaxRx.Value);
        ulong ulMaxTx = ulong.Parse(hfMaxTx.Value);
        ulong ulMax = 0;
        if (gsView.Value != svTable)
        {
            switch (this.ddListSort.SelectedIndex)
            {
                case 0:
                    ulMax = ulMaxRx;
                    break;
                case 1:
                    ulMax = ulMaxTx;
                    break;
                case 2:
                    ulMax = GetMaxSum(ulMaxRx, ulMaxTx);
                    break;
                case 3:
                    ulMax = ulMaxRx > ulMaxTx ? ulMaxRx : ulMaxTx;
                    break;
            }
        }
        return ulMax;
    }

    /// <summary>
    /// The value a row is drawn with for the chosen sort: Rx, Tx, their sum or the larger of
    /// them, in the unit chosen by ShowRep.
    /// </summary>
    private double GetSortValue(DataRow row)
    {
        double dRx = double.Parse((string)row["NetStatLog_Rx"]);
        double dTx = double.Parse((string)row["NetStatLog_Tx"]);
        double dVal;
        switch (ddListSort.SelectedIndex)
        {
            case 1:
                dVal = dTx;
                break;
            case 2:
                dVal = dRx + dTx;
                break;
            case 3:
                dVal = dRx > dTx ? dRx : dTx;
                break;
            default:
                dVal = dRx;
                break;
        }
        return dVal / ulfactor;
    }

    /// <summary>
    /// Draws a chart of the rows ShowRep left in dv: on ccCSG the histogram of the current page
    /// (rows iStartElem to iEndElem), on one scale for every page (dMaxXFloor) when cbScale is
    /// checked; on ccCSD the pie of the first iEndElem rows. With no rows the pane stays empty.
    /// </summary>
    protected void OnRenderGisto(ZedGraphWeb webObject, Graphics g, ZedGraph.MasterPane pane)
    {
        // The fields read here were set by ShowRep in this page instance; if it never reached a
        // view, iEndElem is still 0 and the guard returns with an empty pane.
        ZedGraph.GraphPane myPane = pane[0];
        myPane.Legend.IsVisible = false;
        if (dv == null || dv.Table == null || iEndElem <= iStartElem)
            return;
        myPane.Title.Text = Resources.tiportal.MasterMenu_AdminNetStat + strComma + ddListSort.SelectedItem.Text;

        DataRow[] rows = dv.Table.Select();
        if (webObject == ccCSD)
        {
            // Colours are chosen by index modulo 10; since the pie has at most 10 slices, each
            // slice gets its own colour.
            Color[] aColors = { Color.Blue, Color.Red, Color.Green, Color.Orange, Color.Purple,
                                Color.Teal, Color.Magenta, Color.Olive, Color.Navy, Color.Maroon };
            for (int i = 0; i < iEndElem; i++)
            {
                ZedGraph.PieItem slice = myPane.AddPieSlice(GetSortValue(rows[i]), aColors[i % aColors.Length], 0.0,
                    (string)rows[i]["HostInfo"] + strSpace + (string)rows[i]["NetStatLog_Object"]);
                slice.Fill = new ZedGraph.Fill(aColors[i % aColors.Length]);
                slice.LabelType = ZedGraph.PieLabelType.Name_Percent;
            }
            return;
        }

        Color clr;
        // The bar colour follows the sort value, with Rx (blue) for index 0 and any unexpected
        // index.
        switch (ddListSort.SelectedIndex)
        {
            case 1:
                clr = Color.Red;
                break;
            case 2:
                clr = Color.Green;
                break;
            case 3:
                clr = Color.Orange;
                break;
            default:
                clr = Color.Blue;
                break;
        }
        // The arrays hold only the current page, so their index is shifted by iStartElem.
        double[] aValues = new double[iEndElem - iStartElem];
        string[] aLabels = new string[iEndElem - iStartElem];
        for (int i = iStartElem; i < iEndElem; i++)
        {
            aValues[i - iStartElem] = GetSortValue(rows[i]);
            aLabels[i - iStartElem] = (string)rows[i]["HostInfo"] + "\n" + (string)rows[i]["NetStatLog_Object"];
        }
        // With no X values and a text X axis, bars are placed in order at the positions of the
        // labels.
        ZedGraph.BarItem bar = myPane.AddBar(string.Empty, null, aValues, clr);
        bar.Bar.Fill = new ZedGraph.Fill(clr);
        myPane.XAxis.Type = ZedGraph.AxisType.Text;
        myPane.XAxis.Scale.TextLabels = aLabels;
        myPane.XAxis.Scale.FontSpec.Size = 8;
        myPane.XAxis.Title.Text = Resources.tiportal.Rep_Host;
        myPane.YAxis.Title.Text = strUnit;
        // One scale for every page: the axis ends at the overall maximum with FloorMax's headroom.
        if (cbScale.Checked && dMaxXFloor > 0)
        {
            myPane.YAxis.Scale.Min = 0;
            myPane.YAxis.Scale.Max = dMaxXFloor;
        }
        ZedGraph.BarItem.CreateBarLabels(myPane, false, Resources.tiportal.CurFormatString);
    }

    /// <summary>
    /// Fills ddList2 with an "All" entry followed by the accounts of the given list type, each with
    /// its display name as text and its GUID as value.
    /// </summary>
    protected void SetExtCount(TrafInsp.APIListType ExtCountType)
    {
        lblList2Title.Text = Resources.tiportal.Form_AccountTitle + strColon;
        ddList2.Items.Add(Resources.tiportal.Form_AllText);
        string DataOut = (string)Serv.APIGetListXML(ExtCountType, null, null, 2);
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(DataOut);
        XmlNode root = doc.DocumentElement;
        XmlNodeList listAccounts = null;
        // Any other list type leaves the list null, so only the "All" entry is added.
        if (ExtCountType == TrafInsp.APIListType.extc)
        {
            listAccounts = root.SelectNodes("ExtCont");
        }
        else if (ExtCountType == TrafInsp.APIListType.extinf)
        {
            listAccounts = root.SelectNodes("ExtInfo");
        }
        if (listAccounts != null && listAccounts.Count > 0)
        {
            for (int i = 0; i < listAccounts.Count; i++)
            {
                XmlNode nodeAccount = listAccounts.Item(i);
                string s_Name = nodeAccount.Attributes.GetNamedItem("DisplayName").Value;
                string s_GUID = nodeAccount.Attributes.GetNamedItem("GUID").Value;
                ddList2.Items.Add(new ListItem(s_Name, s_GUID));
            }
        }
    }

    protected void ddlTypeRep_Index_Changed(object sender, EventArgs e)
    {
        // The list is cleared first so entries do not pile up; no report runs until Show is
        // pressed.
        this.ddList2.Items.Clear();
        if (ddListTypeRep.SelectedIndex == 0 || ddListTypeRep.SelectedIndex == 3)
        {
            lblUserGroup.Visible = true;
            ddlUserGroup.Visible = true;
            lblList2Title.Text = Resources.tiportal.Form_UserTitle + strColon;
            GroupUI.FillUserList(ddList2, ddlUserGroup.SelectedValue);
        }
        else if (ddListTypeRep.SelectedIndex == 1)
        {
            lblUserGroup.Visible = false;
            ddlUserGroup.Visible = false;
            SetExtCount(TrafInsp.APIListType.extc);
        }
        else if (ddListTypeRep.SelectedIndex == 2)
        {
            lblUserGroup.Visible = false;
            ddlUserGroup.Visible = false;
            SetExtCount(TrafInsp.APIListType.extinf);
        }
    }

    /// <summary>
    /// Hides the results until Show is pressed again and reloads the user list for the chosen
    /// group.
    /// </summary>
    protected void ddlUserGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        this.Tabs.Visible = false;
        GroupUI.FillUserList(ddList2, ddlUserGroup.SelectedValue);
    }

    /// <summary>
    /// Applies the chosen grid page size (25, 50 or 100) or turns paging off for "All", then
    /// rebinds.
    /// </summary>
    protected void ddlDataAmount_Index_Changed(object sender, EventArgs e)
    {
        if (ddListDataAmount.SelectedIndex != 3)
        {
            gvRepNetStat.AllowPaging = true;
            gvRepNetStat.PageSize = Int32.Parse(ddListDataAmount.SelectedItem.Text);
        }
        else
        {
            gvRepNetStat.AllowPaging = false;
        }

        ShowRep();
    }

    /// <summary>
    /// Enables the navigation buttons by position: the first page disables Start and Prev, the last
    /// disables Next and End; a single page counts as the first.
    /// </summary>
    protected void ddlCurrPage_SelectedIndexChanged(object sender, EventArgs e)
    {
        int iCurrPage = ddlCurrPageG.SelectedIndex;
        int iPages = int.Parse(hfPages.Value);
        if (iCurrPage == 0)
        {
            btnStartG.Enabled = false;
            btnPrevG.Enabled = false;
            btnNextG.Enabled = true;
            btnEndG.Enabled = true;
        }
        else if (iCurrPage == iPages - 1)
        {
            btnStartG.Enabled = true;
            btnPrevG.Enabled = true;
            btnNextG.Enabled = false;
            btnEndG.Enabled = false;
        }
        else
        {
            btnStartG.Enabled = true;
            btnPrevG.Enabled = true;
            btnNextG.Enabled = true;
            btnEndG.Enabled = true;
        }
        hfCurrPage.Value = string.Format("{0}", iCurrPage);
        ShowRep();
    }

    /// <summary>
    /// Localises the header and, for each data row, draws a proportional bar in cell 0, links the
    /// host in cell 1, writes the scaled Rx/Tx, the cost and the active period.
    /// </summary>
    protected void gvRepNetStat_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Cell 0 holds the bar and gets no header text.
        if (e.Row.RowType == DataControlRowType.Header)
        {
            e.Row.Cells[1].Text = Resources.tiportal.Rep_Host;
            e.Row.Cells[2].Text = Resources.tiportal.Rep_Protocol;
            e.Row.Cells[3].Text = Resources.tiportal.Rep_RxTitle;
            e.Row.Cells[4].Text = Resources.tiportal.Rep_TxTitle;
            e.Row.Cells[5].Text = Resources.tiportal.Rep_CostAttr;
            e.Row.Cells[6].Text = Resources.tiportal.Rep_ObjectText;
            e.Row.Cells[7].Text = Resources.tiportal.Rep_Period;
        }
        else if (e.Row.RowType == DataControlRowType.DataRow)
        {
            string strRx = (string)(System.Web.UI.DataBinder.Eval(e.Row.DataItem, "NetStatLog_Rx"));
            double dRx = double.Parse(strRx);
            string strTx = (string)(System.Web.UI.DataBinder.Eval(e.Row.DataItem, "NetStatLog_Tx"));
            double dTx = double.Parse(strTx);
            double dWidth = 0.0;
            System.Web.UI.WebControls.Image img = new System.Web.UI.WebControls.Image();
            double dMaxRx = double.Parse(hfMaxRx.Value);
            double dMaxTx = double.Parse(hfMaxTx.Value);
            // Width is proportional to the row's value against the maximum of that value: Rx 300
            // with MaxRx 1200 gives 50 * 300 / 1200 = 12.5, drawn as 12 px coloured and 38 px
            // white.
            if (ddListSort.SelectedIndex == 0)
            {
                dWidth = Maxwidth * dRx / dMaxRx;
                img.ImageUrl = @"~/Images/rx.gif";
            }
            else if (ddListSort.SelectedIndex == 1)
            {
                dWidth = Maxwidth * dTx / dMaxTx;
                img.ImageUrl = @"~/Images/tx.gif";
            }
            else if (ddListSort.SelectedIndex == 2)
            {
                // For the sum the maxima are added, so the widest bar can be narrower than 50 px
                // when the largest Rx and Tx belong to different rows.
                dWidth = Maxwidth * (dRx + dTx) / (dMaxRx + dMaxTx);
                img.ImageUrl = @"~/Images/sum.gif";
            }
            else if (ddListSort.SelectedIndex == 3)
            {
                // The row's larger value is measured against the larger of the two maxima.
                double dMax = dMaxRx > dMaxTx ? dMaxRx : dMaxTx;
                if (dRx > dTx)
                {
                    dWidth = Maxwidth * dRx / dMax;
                }
                else
                {
                    dWidth = Maxwidth * dTx / dMax;
                }
                img.ImageUrl = @"~/Images/max.gif";
            }

            // The coloured image is drawn only when at least 1 px wide and is capped at 50 px.
            if (dWidth >= 1)
            {
                img.Height = Unit.Pixel(Imgheight);
                if (dWidth <= Maxwidth)
                    img.Width = Unit.Pixel((int)dWidth);
                else
                    img.Width = Unit.Pixel(Maxwidth);
                img.BorderColor = System.Drawing.Color.Black;
                img.BorderWidth = Unit.Pixel(1);
                e.Row.Cells[0].Controls.Add(img);
            }
            // The white filler completes the row to 50 px; its left border is drawn only when no
            // coloured image precedes it.
            if (dWidth < Maxwidth)
            {
                System.Web.UI.WebControls.Image imgwhite = new System.Web.UI.WebControls.Image();
                imgwhite.ImageUrl = @"~/Images/white.gif";
                imgwhite.Height = Unit.Pixel(Imgheight);
                imgwhite.Width = Unit.Pixel(Maxwidth - (int)dWidth);
                imgwhite.BorderColor = System.Drawing.Color.Black;
                imgwhite.Style.Add("border-top", "1px solid black");
                imgwhite.Style.Add("border-right", "1px solid black");
                imgwhite.Style.Add("border-bottom", "1px solid black");
                if (dWidth < 1)
                {
                    imgwhite.Style.Add("border-left", "1px solid black");
                }
                e.Row.Cells[0].Controls.Add(imgwhite);
            }

            // The link starts from the host column when the row has a data item.
            string hostUrl = "";
            bool bFound;
            System.Web.UI.DataBinder.GetDataItem(e.Row, out bFound);
            if (bFound)
            {
                hostUrl = (string)(System.Web.UI.DataBinder.Eval(e.Row.DataItem, "NetStatLog_Host"));
            }

            string strHostPort = (string)(System.Web.UI.DataBinder.Eval(e.Row.DataItem, "NetStatLog_PeerPort"));
            if (strHostPort != "" )
            {
                if (hostUrl.Trim().Length > 0)
                {
                    if (!hostUrl.StartsWith("http://"))
                        hostUrl = "http://" + hostUrl + ":" + strHostPort;
                }
                else
                {
                    string strHostIP = (string)(System.Web.UI.DataBinder.Eval(e.Row.DataItem, "NetStatLog_PeerIP"));

                    hostUrl = "http://" + strHostIP + ":" + strHostPort;
                }
            }

            Uri hostUri;
            // An absolute address with a scheme other than http or https gets an empty link; a
            // string that does not parse as absolute is kept as it is.
            if (Uri.TryCreate(hostUrl, UriKind.Absolute, out hostUri) &&
                hostUri.Scheme != Uri.UriSchemeHttp && hostUri.Scheme != Uri.UriSchemeHttps)
            {
                hostUrl = "";
            }

            string strHostInfo = (string)(System.Web.UI.DataBinder.Eval(e.Row.DataItem, "HostInfo"));
            HyperLink hl = new HyperLink();
            // The host text is HTML-encoded before it is shown.
            hl.Text = HttpUtility.HtmlEncode(strHostInfo);
            hl.NavigateUrl = hostUrl;
            hl.Target = "_blank";
            e.Row.Cells[1].Controls.Add(hl);

            // Values are divided by the factor Scale chose for the grid, that of the larger
            // maximum.
            e.Row.Cells[3].Text = (dRx / ulfactor).ToString(Resources.tiportal.CurFormatString);
            e.Row.Cells[4].Text = (dTx / ulfactor).ToString(Resources.tiportal.CurFormatString);

            string stCost;
            int ICost = int.Parse((System.Web.UI.DataBinder.Eval(e.Row.DataItem, "NetStatLog_Cost")).ToString());
            int ICostTx = int.Parse((System.Web.UI.DataBinder.Eval(e.Row.DataItem, "NetStatLog_CostTx")).ToString());
            // Rx and Tx costs are shown separately only when both are non-zero and different: 20
            // and 30 give "20%/30%", 20 and 0 give "20%", 0 and 30 give "30%", and equal costs
            // give one value.
            if (ICost != ICostTx)
            {
                if (ICost != 0 && ICostTx != 0)
                {
                    stCost = ICost.ToString() + "%/" + ICostTx.ToString() + "%";
                }
                else if (ICost != 0)
                {
                    stCost = ICost.ToString() + "%";
                }
                else
                {
                    stCost = ICostTx.ToString() + "%";
                }
            }
            else
            {
                stCost = ICost.ToString() + "%";
            }
            e.Row.Cells[5].Text = stCost;   
            string strStart = (string)(System.Web.UI.DataBinder.Eval(e.Row.DataItem, "LastWrite"));
            string strStop = (string)(System.Web.UI.DataBinder.Eval(e.Row.DataItem, "LastActive"));
            // The period runs from the LastWrite value to the LastActive value.
            e.Row.Cells[7].Text = strStart + " - " + strStop;
        }
    }

    /// <summary>
    /// Rebinds the grid through ShowRep when its page changes.
    /// </summary>
    protected void gvRepNetStat_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        ShowRep();
    }

    /// <summary>
    /// Checks the vgNetStat group and, for user reports, that groups exist; on failure it shows the
    /// messages, hides the tabs and returns false.
    /// </summary>
    private bool vgNetStatValidate()
    {
        string strErrorMessage = "";
        bool bUserError = false;
        bool bDateError = false;
        Page.Validate("vgNetStat");
        if (!Page.IsValid)
        {
            // Any invalid validator adds the date message once, however many validators fail.
            foreach (BaseValidator val in Validators)
            {
                if (!val.IsValid)
                {
                    if (!bDateError)
                    {
                        strErrorMessage = strErrorMessage + "- " + Resources.tiportal.Form_DateError + '\n';
                        bDateError = true;
                    }
                }
            }
        }
        if (ddListTypeRep.SelectedIndex == 0 || ddListTypeRep.SelectedIndex == 3)
        {
            if (ddlUserGroup.Items.Count == 0)
            {
                strErrorMessage = strErrorMessage + "- " + Resources.tiportal.Form_ErrorNoUsers + '\n';
                bUserError = true;
            }
        }
        if (bUserError || bDateError)
        {
            MsgShow(strErrorMessage);
            Tabs.Visible = false;
            return false;
        }
        return true;
    }

    private void MsgShow(string strMsg)
    {
        lblNoInfo.Text = strMsg;
        lblNoInfo.Visible = true;
    }

    /// <summary>
    /// Starts a new report on the grid's first page and reuses the tab handler, which sets the view
    /// mode and calls ShowRep.
    /// </summary>
    protected void btnShow_Click(object sender, EventArgs e)
    {
        if (vgNetStatValidate())
        {
            gvRepNetStat.PageIndex = 0;
            Tabs_ActiveTabChanged(sender, e);

            Tabs.Visible = true;
        }
    }

    /// <summary>
    /// Today to tomorrow; "d" formatting drops the time of day.
    /// </summary>
    protected void btnDateNow_Click(object sender, EventArgs e)
    {
        DateTime Dt = DateTime.Now;
        txbFDateStart.Text = Dt.ToString("d");
        DateTime Dtmax = DateTime.Now.AddDays(1);
        txbFDateEnd.Text = Dtmax.ToString("d");
        btnShow_Click(sender, e);
    }

    /// <summary>
    /// Yesterday to today.
    /// </summary>
    protected void btnDateYest_Click(object sender, EventArgs e)
    {
        DateTime Dt = DateTime.Now.AddDays(-1);
        txbFDateStart.Text = Dt.ToString("d");
        DateTime Dtmax = DateTime.Now;
        txbFDateEnd.Text = Dtmax.ToString("d");
        btnShow_Click(sender, e);
    }

    protected void btnThisMonth_Click(object sender, EventArgs e)
    {
        // AddDays(1 - Day) moves to the first of the month, for example the 17th minus 16 days;
        // the range ends tomorrow.
        DateTime Dt = DateTime.Now.AddDays(1 - DateTime.Now.Day);
        txbFDateStart.Text = Dt.ToString("d");
        DateTime Dtmax = DateTime.Now.AddDays(1);
        txbFDateEnd.Text = Dtmax.ToString("d");
        btnShow_Click(sender, e);
    }

    protected void btnLastMonth_Click(object sender, EventArgs e)
    {
        // From the first of last month to the first of this month.
        DateTime Dt = DateTime.Now.AddDays(1 - DateTime.Now.Day);
        DateTime DtStart = Dt.AddMonths(-1);
        txbFDateStart.Text = DtStart.ToString("d");
        txbFDateEnd.Text = Dt.ToString("d");
        btnShow_Click(sender, e);
    }

    /// <summary>
    /// Maps the active tab to a view mode and shows only that view's controls and parameter rows;
    /// an unknown tab ID leaves the mode unchanged before ShowRep runs.
    /// </summary>
    protected void Tabs_ActiveTabChanged(object sender, EventArgs e)
    {
        switch (Tabs.ActiveTab.ID)
        {
            case "Panel1":
                gsView.Value = svTable;
                TPR5Amount.Visible = true;
                TPR6Scale.Visible = false;
                gvRepNetStat.Visible = true;
                ccCSG.Visible = false;
                ccCSD.Visible = false;
                divNavBarG.Visible = false;
                break;
            case "Panel2":
                gsView.Value = svGisto;
                TPR5Amount.Visible = false;
                TPR6Scale.Visible = true;
                gvRepNetStat.Visible = false;
                ccCSD.Visible = false;
                ccCSG.Visible = true;
                divNavBarG.Visible = true;
                break;
            case "Panel3":
                gsView.Value = svCircle;
                TPR5Amount.Visible = false;
                TPR6Scale.Visible = false;
                gvRepNetStat.Visible = false;
                divNavBarG.Visible = false;
                ccCSG.Visible = false;
                ccCSD.Visible = true;
                break;
        }
        ShowRep();
    }

    /// <summary>
    /// Steps back one page and updates the buttons; ShowRep then draws the page saved in
    /// hfCurrPage.
    /// </summary>
    protected void btnPrev_Click(object sender, EventArgs e)
    {
        int iCurrPage = int.Parse(hfCurrPage.Value);
        int iPages = int.Parse(hfPages.Value);
        iCurrPage--;
        hfCurrPage.Value = iCurrPage.ToString();
        if (iCurrPage == 0)
        {
            btnStartG.Enabled = false;
            btnPrevG.Enabled = false;
        }
        if (iCurrPage < iPages - 1)
        {
            btnNextG.Enabled = true;
            btnEndG.Enabled = true;
        }
        ShowRep();
    }

    /// <summary>
    /// Steps forward one page, disabling Next and End on the last page.
    /// </summary>
    protected void btnNext_Click(object sender, EventArgs e)
    {
        int iCurrPage = int.Parse(hfCurrPage.Value);
        int iPages = int.Parse(hfPages.Value);
        iCurrPage++;
        hfCurrPage.Value = iCurrPage.ToString();
        if (iCurrPage > 0)
        {
            btnStartG.Enabled = true;
            btnPrevG.Enabled = true;
        }
        if (iCurrPage == iPages - 1)
        {
            btnEndG.Enabled = false;
            btnNextG.Enabled = false;
        }
        ShowRep();
    }

    /// <summary>
    /// Returns to the first page and disables Start and Prev.
    /// </summary>
    protected void btnStart_Click(object sender, EventArgs e)
    {
        hfCurrPage.Value = string.Format("{0}", 0);
        btnStartG.Enabled = false;
        btnPrevG.Enabled = false;
        btnNextG.Enabled = true;
        btnEndG.Enabled = true;
        ShowRep(); // bind
    }

    /// <summary>
    /// Jumps to the last page, taken from the page count ShowRep saved in hfPages.
    /// </summary>
    protected void btnEnd_Click(object sender, EventArgs e)
    {
        int iPages = int.Parse(hfPages.Value);
        iPages--;
        hfCurrPage.Value = iPages.ToString();
        btnEndG.Enabled = false;
        btnNextG.Enabled = false;
        btnPrevG.Enabled = true;
        btnStartG.Enabled = true;
        ShowRep(); // bind
    }
}
