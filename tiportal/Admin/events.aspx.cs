/*
 * Shows the server's event log in a grid fed by an ObjectDataSource. A dropdown chooses the event
 * type; when the data source creates its TIEvents.edata object, odsRep_ObjectCreated passes it the
 * selected type. On each bind, gvRep_RowDataBound localizes the sortable headers and puts an icon
 * in each row according to the event type. ShowRep binds the page and sorts the grid by Time,
 * newest first. Non-admins see only a message.
 */
using System;
using System.Web.UI.WebControls;

public partial class Admin_events : System.Web.UI.Page 
{
    #region [ Page Events ]
    protected void Page_Load(object sender, EventArgs e)
    {
        Master.Page.Title = TIPortal.PageUI.GetCaption(Resources.tiportal.MasterMenu_AdminEvents);
        
        // Non-admins get the no-info label, and the refresh button and grid are hidden.
        if (TIPortal.TI.IsAdmin())
		{
			if (!Page.IsPostBack)
            {
                #region [ Localization ]
                lblEventsType.Text = Resources.tiportal.MasterMenu_AdminEvents + ":";
                // The item values 0 to 5 are what odsRep_ObjectCreated parses and hands to
                // SetType; 0 is the "all" entry.
                ddlEventsType.Items.Add(new ListItem(Resources.tiportal.Form_AllText, "0"));
                ddlEventsType.Items.Add(new ListItem(Resources.tiportal.AdminEvents_InfoText, "1"));
                ddlEventsType.Items.Add(new ListItem(Resources.tiportal.AdminEvents_WarnText, "2"));
                ddlEventsType.Items.Add(new ListItem(Resources.tiportal.AdminEvents_ErrText, "3"));
                ddlEventsType.Items.Add(new ListItem(Resources.tiportal.AdminEvents_AutoText, "4"));
                ddlEventsType.Items.Add(new ListItem(Resources.tiportal.AdminEvents_BillText, "5"));
                #endregion

                ShowRep();
                
            }
            // Runs for every admin request, postbacks included.
            TIPortal.CommonUtil.GZipEncodePage();
        }
        else
        {
            TIPortal.PageUI.PutNoInfo(lblNoInfo);
            btnRefresh.Visible = false;
            gvRep.Visible = false;
        }	
	}

		
    // Grid Events
	protected void gvRep_RowDataBound(object sender, GridViewRowEventArgs e)
    {
		#region [ Set grid font ]
        if (e.Row.RowType == DataControlRowType.Header)
        {
            #region [ Localization Grid ]
            // Indexed by cell position, so the columns must be in this order: type, time,
            // description.
            String[] LocStr = { Resources.tiportal.Form_RepTypeTitle, 
                                Resources.tiportal.Rep_TimeTitle,
                                Resources.tiportal.MasterMenu_AdminDescr};

            // The caption carries a raw HTML row spanning the three columns.
            gvRep.Caption = "<tr><td colspan='3' class='lbtitle'>" +
                            Resources.tiportal.MasterMenu_AdminEvents + "</td></tr>";
            #endregion

            for (int i = 0; i < e.Row.Cells.Count; i++)
            {
                Type type = e.Row.Cells[i].Controls[0].GetType();
                // Only sortable headers hold a DataControlLinkButton; their text is replaced, and
                // other headers are left unchanged.
                if (type.Name == "DataControlLinkButton")
                {
                    LinkButton lb = (LinkButton)e.Row.Cells[i].Controls[0];
                    lb.Text = LocStr[i];
                }
            }
        }
        else if (e.Row.RowType == DataControlRowType.DataRow)
        {
            Image img = new Image();
            // The first cell holds the numeric event type; text that is not a byte makes
            // byte.Parse throw. Types outside 1 to 5 still get an Image, but with no URL.
            byte iType = byte.Parse(e.Row.Cells[0].Text);
            switch (iType)
            {
                case 1:							//Информационное
                    #region [ Info ]
                    img.ImageUrl = "~/Images/info.gif";
                    break;
                    #endregion
                case 2:							//Предупреждение
                    #region [ Warn ]
                    img.ImageUrl = "~/Images/excl.gif";
                    break;
                    #endregion
                case 3:							//Ошибка
                    #region [ Error ]
                    img.ImageUrl = "~/Images/err.gif";
                    break;
                    #endregion
                case 4:							//Авторизационное
                    #region [ Auth ]
                    img.ImageUrl = "~/Images/auto1.gif";
                    break;
                    #endregion
                case 5:							//Биллинговое
                    #region [ Bill ]
                    img.ImageUrl = "~/Images/auto2.gif";
                    break;
                    #endregion
            }
            e.Row.Cells[0].Controls.Add(img);
            e.Row.Cells[2].HorizontalAlign = HorizontalAlign.Left;

            // The description cell holds HTML-encoded text, so a line break appears as the encoded
            // tag; for example, "Start&lt;br/&gt;done" becomes "Start done".
            String strAffix = "&lt;br/&gt;";
            String str = e.Row.Cells[2].Text;
            if (str.Contains(strAffix))
                e.Row.Cells[2].Text = str.Replace(strAffix, " ");
		}
		#endregion
	}

    protected void btnRefresh_Click(object sender, EventArgs e)
    {
        ShowRep();
    }

    protected void odsRep_ObjectCreated(object sender, ObjectDataSourceEventArgs e)
    {
        // The type has to be set here, when the data source creates the object, so that the select
        // it then runs uses the dropdown's value.
        TIEvents.edata obj = (TIEvents.edata)e.ObjectInstance;
        obj.SetType(int.Parse(ddlEventsType.SelectedValue));
    }
    protected void ddlEventsType_SelectedIndexChanged(object sender, EventArgs e)
    {
        ShowRep();
    }
    private void ShowRep()
    {
        DataBind();
        // Sorting rebinds the grid, so the list is shown newest first after every refresh.
        gvRep.Sort("Time", SortDirection.Descending);
    }
	#endregion
}
