/*
 * Lists mail messages from an anti-spam plugin for a date range and lets an admin tag each one
 * good or bad. Page_Load fetches the plugin interface only to check that it is available; if that
 * fails, the parameter panels are hidden and the error is shown. The date buttons fill both text
 * boxes and go through btnShow_Click, which resets paging and calls ShowRep. ShowRep loads the XML
 * into the data source and binds the page. gvRep_RowCommand tags a message and rebinds, and
 * gvRep_RowDataBound turns each row's tag into an icon.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using TrafInsp;

public partial class Admin_letters : System.Web.UI.Page 
{
    #region [ Fields ]
    /// <summary>
    /// Compared with e.CommandName in gvRep_RowCommand; the grid's buttons must use the same names.
    /// </summary>
    private const string strcGood = "good";
    private const string strcBad = "bad";

    private ITrafInspAdmin Serv = TIIdentity.Current.TIService();
    /// <summary>
    /// Fields do not survive between requests, so each handler fetches the plugin again before
    /// using it.
    /// </summary>
    private tiantispam.ITIAntiSpamController Plgn;

    /// <summary>
    /// The same three images serve both the legend set in Page_Load and the per-row icons.
    /// </summary>
    private string strGoodUrl = "~/Images/allow_rule.gif";
    private string strUnDefUrl = "~/Images/excl.gif";
    private string strBadUrl = "~/Images/block_rule.gif";
    private string strAffix = " - ";
	#endregion

	#region [ Page Events ]
	protected void Page_Load(object sender, EventArgs e)
    {
        Master.Page.Title = TIPortal.PageUI.GetCaption(Resources.tiportal.MasterMenu_AdminSpamLetters);

        if (TIPortal.TI.IsAdmin())        
        {
            #region [ Check plugin is installed ]
            try
            {
                // A failure here shows the exception message in red and returns before any
                // localization or binding.
                Plgn = (tiantispam.ITIAntiSpamController)Serv.APIGetPluginIntf(7);
            }
            catch (Exception err)
            {
                SetInfo(err.Message);
                pnlParamHeader.Visible = false;
                pnlParam.Visible = false;
                return;
            }
            #endregion

            if (!this.IsPostBack)
            {
                #region [ Localization ]
	            lblParam.Text = Resources.tiportal.Form_ParamTitle;
                FormFromDate.Text = Resources.tiportal.Form_FromDateShort + ":";
                // The default range runs from today to tomorrow, in the current culture's short
                // date format, which DateTime.Parse reads back in ShowRep.
                txbFDateStart.Text = DateTime.Now.Date.ToShortDateString();
                FormToDate.Text = Resources.tiportal.Form_ToDateShort + ":";
                FormToDate.ToolTip = Resources.tiportal.Form_ToDateToolTip;
                txbFDateEnd.Text = DateTime.Now.Date.AddDays(1).ToShortDateString();
                btnShow.Text = Resources.tiportal.Form_btnShowTitle;
                btnDateNow.Text = Resources.tiportal.Form_btnDateNowTitle;
                btnDateYest.Text = Resources.tiportal.Form_btnDateYestTitle;
                btnThisMonth.Text = Resources.tiportal.Form_btnThisMonthTitle;
                btnLastMonth.Text = Resources.tiportal.Form_btnLastMonthTitle;
                valFromDate1.ErrorMessage = Resources.tiportal.Form_DateError;
                valFromDate2.ErrorMessage = Resources.tiportal.Form_DateError;
                valToDate1.ErrorMessage = Resources.tiportal.Form_DateError;
                valToDate2.ErrorMessage = Resources.tiportal.Form_DateError;
                imGood.ImageUrl = strGoodUrl;
                lblGood.Text = strAffix + Resources.tiportal.AdminAntispam_TagGood;
                imBad.ImageUrl = strBadUrl;
                lblBad.Text = strAffix + Resources.tiportal.AdminAntispam_TagBad;
                imUnDef.ImageUrl = strUnDefUrl;
                lblUnDef.Text = strAffix + Resources.tiportal.AdminAntispam_TagNoDef;
                #endregion
            }
		}
        else
        {
            TIPortal.PageUI.PutNoInfo(lblNoInfo);
        }	
	}
	#endregion
	#region [ Page Specific Code ]
    /// <summary>
    /// Fetches the period's messages as XML from the plugin and binds the whole page; paging and
    /// tagging cause no validation, so the dates are validated here before they are parsed.
    /// </summary>
    protected void ShowRep()
    {
        Validate();
        // The result panel is hidden when the dates fail validation.
        pnlRep.Visible = IsValid;
        if (!IsValid)
            return;
        Plgn = (tiantispam.ITIAntiSpamController)Serv.APIGetPluginIntf(7);

        string strXml = Plgn.ListMessages(DateTime.Parse(txbFDateStart.Text),
                                          DateTime.Parse(txbFDateEnd.Text),
                                          "", "");
        // The raw XML string becomes the grid's data source; no parsing happens here.
        dsRep.Data = strXml;
        gvRep.Caption = Resources.tiportal.AdminAntispamTitle +
                        " " + txbFDateStart.Text + " - " + txbFDateEnd.Text;
        
        // The caption becomes a raw HTML row spanning the eight grid columns.
        gvRep.Caption = "<tr><td colspan='8' class='lbtitle'>" + gvRep.Caption +
                        "</td></tr>";
        this.DataBind();
    }
    protected void SetInfo(string strInfo)
    {
        lblNoInfo.Visible = true;
        lblNoInfo.ForeColor = System.Drawing.Color.Red;
        lblNoInfo.Text = strInfo;
    }
	#endregion

    #region [ Events ]
    protected void gvRep_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // The grid is rebuilt from a fresh plugin query on every page change.
        ShowRep();
    }
    protected void gvRep_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        Plgn = (tiantispam.ITIAntiSpamController)Serv.APIGetPluginIntf(7);

        // A good tag is sent as 1 and a bad one as -1; CommandArgument carries the row's message
        // key. Any other command tags nothing, but the grid is still rebound.
        if (e.CommandName == strcGood)
            Plgn.TagMessage(e.CommandArgument.ToString(), 1);
        else if (e.CommandName == strcBad)
            Plgn.TagMessage(e.CommandArgument.ToString(), -1);

        ShowRep();
    }
    protected void gvRep_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        #region [ Set grid font ]
        // Localization Grid
        if (e.Row.RowType == DataControlRowType.Header)
        {
            // Only cells 2 to 7 get localized headers; cells 0 and 1 keep their own.
            e.Row.Cells[2].Text = Resources.tiportal.Rep_TagText;
            e.Row.Cells[3].Text = Resources.tiportal.Rep_TagChangeText;
            e.Row.Cells[4].Text = Resources.tiportal.Rep_DateTitle;
            e.Row.Cells[5].Text = Resources.tiportal.Rep_Sender;
            e.Row.Cells[6].Text = Resources.tiportal.Rep_Subject;
            e.Row.Cells[7].Text = Resources.tiportal.Rep_Receiver;
        }

        else if (e.Row.RowType == DataControlRowType.DataRow)
        {
            int i;
            Image img = new Image();
            // The tag is read as a string from the XML item; a value that is not an integer makes
            // int.Parse throw, and values other than 1, 0 and -1 get an empty image.
            int res = int.Parse((String)DataBinder.Eval(e.Row.DataItem, "tag"));
            switch (res)
            {
                case 1:
                    #region [ Good ]
                    img.ImageUrl = strGoodUrl;
                    // The good button is hidden for a message already tagged good, so only the
                    // opposite action remains.
                    for (i = 0; i < e.Row.Cells[3].Controls.Count; i++)
                    {
                        if (e.Row.Cells[3].Controls[i].ID == "iBtnGood")
                        {
                            e.Row.Cells[3].Controls[i].Visible = false;
                            break;
                        }
                    }
                    break;
                    #endregion
                case 0:
                    #region [ Undefined ]
                    img.ImageUrl = strUnDefUrl;
                    break;
                    #endregion
                case -1:
                    #region [ Bad ]
                    img.ImageUrl = strBadUrl;
                    for (i = 0; i < e.Row.Cells[3].Controls.Count; i++)
                    {
                        if (e.Row.Cells[3].Controls[i].ID == "iBtnBad")
                        {
                            e.Row.Cells[3].Controls[i].Visible = false;
                            break;
                        }
                    }
                    break;	
                    #endregion
            }
            e.Row.Cells[2].Controls.Add(img);
        }
        #endregion
    }
    
    // Buttons
    protected void btnShow_Click(object sender, EventArgs e)
    {
        // The new range may have fewer pages, so paging starts again at the first page.
        gvRep.PageIndex = 0;
        ShowRep();
    }
    protected void btnDateNow_Click(object sender, EventArgs e)
    {
		DateTime dt = DateTime.Now;
		txbFDateStart.Text = dt.ToString("d");
        DateTime dt2 = DateTime.Now.AddDays(1);
        txbFDateEnd.Text = dt2.ToString("d");
        btnShow_Click(sender, e);
    }
    protected void btnDateYest_Click(object sender, EventArgs e)
    {
		// Yesterday to today.
		DateTime dt = DateTime.Now.AddDays(-1);
		txbFDateStart.Text = dt.ToString("d");
        DateTime dt2 = DateTime.Now;
        txbFDateEnd.Text = dt2.ToString("d");
        btnShow_Click(sender, e);
    }
    protected void btnThisMonth_Click(object sender, EventArgs e)
    {
        DateTime dt1 = DateTime.Now;
        // Subtracting the day of the month minus one lands on the 1st; for example, the 17th minus
        // 16 days is the 1st. Format "d" drops the time of day.
        dt1 = dt1.AddDays(1 - DateTime.Now.Day);
        txbFDateStart.Text = dt1.ToString("d");
        DateTime dt2 = DateTime.Now.AddDays(1);
        txbFDateEnd.Text = dt2.ToString("d");
        btnShow_Click(sender, e);
    }
    protected void btnLastMonth_Click(object sender, EventArgs e)
    {
        DateTime dt1 = DateTime.Now;
        dt1 = dt1.AddDays(1 - DateTime.Now.Day);
        // From the first day of the previous month to the first day of this month; for example, on
        // 17 March the range runs from 1 February to 1 March.
        DateTime dt2 = dt1.AddMonths(-1);
        txbFDateStart.Text = dt2.ToString("d");
        txbFDateEnd.Text = dt1.ToString("d");
        btnShow_Click(sender, e);
    }
	#endregion
}
