/*
 * Lets an administrator add an amount to a client's cash balance. Page_Load fills a group list and
 * a client list, then shows the current client's data through BindUserInfo. The current client is
 * the one stored in the ClientGUID session entry by btnChoose_Click, or else the one in the list
 * or in ViewState. btnAddCash_Click reads the client's state again, writes back the summed
 * balance, and redirects to this page with the added amount in the query string, which the next
 * first load displays. UserID lives only for one request, so each Page_Load sets it before any
 * handler uses it.
 */
using System;
using System.Web.UI.WebControls;
using TrafInsp;
using System.Xml;

public partial class Admin_Add_cash : System.Web.UI.Page 
{
	/// <summary>
	/// Obtained when the page object is built and may be null; Page_Load checks it before any use.
	/// </summary>
	private ITrafInspAdmin Serv = TIIdentity.Current.TIService();
	/// <summary>
	/// Not kept between requests; Page_Load sets it from the session, from ViewState or from the
	/// client list, and BindUserInfo and btnAddCash_Click read it afterwards.
	/// </summary>
	private string UserID;

	#region [ Page Events ]
	protected void Page_Load(object sender, EventArgs e)
	{
		Master.Page.Title = TIIdentity.Current.TIServerName + 
				" - " + Resources.tiportal.MasterMenu_AdminAddCash + 
				" - \"" + TIIdentity.Current.LoginName + "\"";

		// An admin whose level is alCanBillBrowse gets the same message as a missing service,
		// chosen in the else branch.
		if ((Serv != null) && (TIIdentity.Current.AdminLevel != TIIdentity.AdminLevels.alCanBillBrowse))
		{
			lblNoInfo.Visible = false;

			#region [ Localization ]
			UserGroupTitle.Text = Resources.tiportal.UserDefault_TarifGroupe;
			FChAbonTitle.Text = Resources.tiportal.Form_ChAbonTitle;
			// Hidden by default; only a first load that carries CashAdded in the query string
			// shows it again.
			tblrowAddResult.Visible = false;
			#endregion

			#region [ Page components localization ]
			ChAbonTitle.Text = Resources.tiportal.Form_AbonChooseTitle;
			UserGroupTitle.Text = Resources.tiportal.UserDefault_TarifGroupe;
			FChAbonTitle.Text = Resources.tiportal.Form_ChAbonTitle;
			btnChoose.Text = Resources.tiportal.Form_btnSelectTitle;
			valFChAbon.ErrorMessage = "<br/>" + Resources.tiportal.Form_ChAbonError;
			#endregion


			#region [ First Choise ]
			// Set by btnChoose_Click; when present it takes precedence over whatever the client
			// list selects.
			string strClient = (string)Session["ClientGUID"];

			if (!Page.IsPostBack)
			{
				if (ddlUserGroup.Items.Capacity == 0)
					FormUserGroupList();
				
				if (strClient != null)
				{
					// The client's group selects the matching group entry; the void GUID is mapped
					// to "" so that it matches the out-of-group entry FormUserGroupList appends
					// with an empty value.
					String strUG_GUID = (string)Serv.APIGetAttr(APIObjectType.otUser, strClient, "User_Group");

					if (strUG_GUID == TIPortal.TiUtil.strVoidGuid)
						strUG_GUID = "";
				
					ddlUserGroup.SelectedValue = strUG_GUID;

					// The client list must be rebuilt for that group before the client can be
					// selected in it, since FormUserList clears the items.
					FormUserList(strUG_GUID);
					ddlFChAbon.SelectedValue = strClient;
					UserID = strClient;
				}
				else
				{
					// No chosen client: the list is built for the group selected by default, and
					// the first client in it becomes current.
					FormUserList(ddlUserGroup.SelectedValue);
					UserID = ddlFChAbon.SelectedValue;
				}

				String strCashAdded = Request.QueryString["CashAdded"];
				String strCurrAdded = Request.QueryString["CurrAdded"];

				if (strCashAdded != null)
				{
					// Both values come from the URL, so they are HTML-encoded before display.
					AddResult.Text = Resources.tiportal.Form_AddCashAddedInfo + " " + Server.HtmlEncode(strCashAdded) + 
						" " + Server.HtmlEncode(strCurrAdded) + ".";
					
					tblrowAddResult.Visible = true;
				}
			}
			else
			{
				// Without a chosen client, the client the page last showed; a group change may
				// have refilled the list since.
				if (strClient != null)
					UserID = strClient;
				else
					UserID = (string)ViewState["UserID"] ?? ddlFChAbon.SelectedValue;
			}

		    // An empty client list yields "" as SelectedValue, so nothing is bound in that case.
		    if (UserID != "" && (UserID != null))
		        BindUserInfo();
		    #endregion

		    ClientTitle.Text = Resources.tiportal.AdminAddCash_ClientTitle;
			DisplayNameTitle.Text = Resources.tiportal.AdminAddCash_DisplayNameTitle;
			TarifGroup.Text = Resources.tiportal.UserDefault_TarifGroupe;
			UserStatusTitle.Text = Resources.tiportal.Admin_UserStatus;
			TarifCashTitle.Text = Resources.tiportal.UserDefault_TarifCashTitle;
			TarifBalanceTitle.Text = Resources.tiportal.UserDefault_TarifBalanceTitle;
			btnAddCash.Text = Resources.tiportal.Form_btnAddCashTitle;
			InfoComText.Text = Resources.tiportal.AdminAddCash_InfoComText;
			CharRem.Text = Resources.tiportal.AdminAddCash_CharRem;
			NoteTitle.Text = Resources.tiportal.Form_NoteTitle;
			AddCashPageCom.Text = Resources.tiportal.AdminAddCash_PageComment;

			valCashToAdd1.ErrorMessage = Resources.tiportal.Form_AddCashError;
			valCashToAdd2.ErrorMessage = Resources.tiportal.Form_AddCashError;
			valCashToAdd3.ErrorMessage = Resources.tiportal.Form_AddCashError;
		}
		else
		{
			if (!TIIdentity.Current.IsAuthenticated)
				lblNoInfo.Text = Resources.tiportal.NoInfo_NeedAuth;
			else if (TIIdentity.Current.IsTIUser())
				lblNoInfo.Text = Resources.tiportal.NoInfo_NotTIAdmin1 + " " + TIIdentity.Current.LoginName +
									" " + Resources.tiportal.NoInfo_NotTIAdmin2;
			else
				lblNoInfo.Text = Resources.tiportal.NoInfo_NoData;
				
			lblNoInfo.Visible = true;
		}
	}
	#endregion
	#region [ Page Specific Code ]
	#region [ Helpers ]
	/// <summary>
	/// Parses the group list XML, adds one item per UserGroupItem element from its GUID and
	/// DisplayName attributes, and then appends the out-of-group item with an empty value. An
	/// element without either attribute makes GetNamedItem return null, and the Value access then
	/// throws.
	/// </summary>
	private void FormUserGroupList()
	{
		ddlUserGroup.Items.Clear();
		String strList = (String)Serv.APIGetListXML(APIListType.ltUserGroup, null, null, 0);

		XmlDocument userGroupsDoc = new XmlDocument();
		userGroupsDoc.LoadXml(strList);
		XmlNodeList groupsList = userGroupsDoc.GetElementsByTagName("UserGroupItem");       
		for (int i = 0; i < groupsList.Count; i++)
		{
			string strGUID = groupsList.Item(i).Attributes.GetNamedItem("GUID").Value;
			string strDisplayName = groupsList.Item(i).Attributes.GetNamedItem("DisplayName").Value;

			ddlUserGroup.Items.Add(new ListItem(strDisplayName, strGUID));
		}

		ddlUserGroup.Items.Add(new ListItem(Resources.tiportal.Admin_OutOfGroup, ""));
	}

	/// <summary>
	/// Each row of the returned array is itself an array: index 0 is the display name, 1 the GUID,
	/// and 2 the group. With an empty group GUID, only rows whose group is null are listed; a null
	/// result leaves the list empty.
	/// </summary>
	private void FormUserList(String GrGUID)
	{
		ddlFChAbon.Items.Clear();
	    object[] res = (object[])Serv.APIGetBillProp(APIObjectType.otUser, GrGUID);
        if (res != null)
        {
            // GetUpperBound(0) + 1 is the row count of this zero-based array.
            for (int i = 0; i < res.GetUpperBound(0) + 1; i++)
            {
                object[] User = (object[])res[i];
                string UserGUID = (string)User[1];
                string DisplayName = (string)User[0];

                if (GrGUID == "")
                {
                    //out of group
                    string UserGroup = (string)User[2];
                    
                    if (UserGroup == null)
                    {
                        ddlFChAbon.Items.Add(new ListItem(DisplayName, UserGUID));
                    }
                }
                else
                {
                    ddlFChAbon.Items.Add(new ListItem(DisplayName, UserGUID));
                }
            }
        }
	}

	/// <summary>
	/// Saves UserID in ViewState so that a postback without a session client can still find it. It
	/// then fills the labels from the state array: index 28 is the currency, 11 the block reason, 8
	/// the cash balance, 19 the credit balance and 4 the condition that gates the add button.
	/// </summary>
	private void BindUserInfo()
	{
		ViewState["UserID"] = UserID;
        object[] state = (object[])Serv.APIGetUserState(UserID);        
        
        object[] attrs =
			(object[])Serv.APIGetAttr(APIObjectType.otUser, UserID, new string[]{"User_DisplayName", "User_GroupName"});
		
        string Curr = (string)state[28];
        DisplayName.Text = (string)attrs[0];
		UserGroupName.Text = (string)attrs[1];
		UserStatus.Text = TIPortal.PubFunc.BlockReasonAsStr((int)state[11]);
		double UserCashBalance = (double)state[8];
	    TarifCash.Text = UserCashBalance.ToString(Resources.tiportal.CurFormatString) + " " + Curr;
        double UserCreditBalance = (double)state[19];
        // Negative values show red; zero and positive values show green.
        if (UserCreditBalance < 0)
        {
            TarifBalance.ForeColor = System.Drawing.Color.Red;
        }
        else
        {
            TarifBalance.ForeColor = System.Drawing.Color.Green;
        }

        TarifBalance.Text = UserCreditBalance.ToString(Resources.tiportal.CurFormatString) + " " + Curr;

		InfoBtnText.Text = Resources.tiportal.AdminAddCash_InfoBtnText + ", " + Curr;

		#region [ Set disabled state ]
		// A condition of 0 disables adding and explains why in the tooltip; any other value
		// enables it.
		int iCond = (int)state[4];
        if (iCond != 0)
        {
            btnAddCash.Enabled = true;
            btnAddCash.ToolTip = "";
        }
        else
        {
            btnAddCash.Enabled = false;
            btnAddCash.ToolTip = Resources.tiportal.Form_AddCashUserStateError;
        }
		#endregion
	}
	#endregion
	#region [ Events ]
	protected void btnAddCash_Click(object sender, EventArgs e)
	{
		if (Page.IsValid)
		{
		    // The balance of the client the page shows is read fresh and the amount is added to
		    // it here; the new total, not the increment, is sent back together with the unchanged
		    // condition.
		    double NewCash = double.Parse(txbFCashToAdd.Text);
            // For example, a stored balance of 100.5 and an entered 20 send 120.5.
            object[] state = (object[])Serv.APIGetUserState(UserID);
            string Curr = (string)state[28];
	        double CashBalance = (double)state[8];
	        CashBalance += NewCash;

            int CurCond = (int)state[4];
            string Operator = TrafInsp.TIIdentity.Current.LoginName;
            string Note = AdmNote.Value;

            // The condition read just above is passed back, so only the balance changes.
            Serv.APISetUserState(UserID, CashBalance, CurCond, Operator, Note);
 
            // The redirect turns the postback into a GET, so a browser refresh does not post the
            // amount again. Response.Redirect also ends this request.
            Response.Redirect("Add_cash.aspx?CashAdded=" + NewCash + "&CurrAdded=" + Curr);
		}
	}

	protected void ddlUserGroup_SelectedIndexChanged(object sender, EventArgs e)
	{
		// Only the client list is rebuilt; the shown client stays, by the rule in Page_Load's
		// postback branch.
		FormUserList(ddlUserGroup.SelectedValue);
	}

	protected void btnChoose_Click(object sender, EventArgs e)
	{
		String GUID = ddlFChAbon.SelectedValue;

		if (Page.IsValid)
		{
			// Kept in the session so the redirect after an addition, and later visits, come back
			// to this client.
			Session["ClientGUID"] = GUID;
			UserID = GUID;
			BindUserInfo();
		}
	}
	#endregion
	#endregion
}
