/*
 * Sends a popup message to clients. OnInit fills the group list and the user list for the first
 * group on every request, and hides the form when there are no groups. Page_Load can preselect a
 * client stored in the session, a group change refills the user list, and btnSend_Click sends to
 * everyone, to each user of the chosen group, or to one user.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TrafInsp;

public partial class Admin_sendmsg : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            // Preselection happens only on the first load and only when the query asks for a
            // client and the session holds a client GUID.
            if (Request.QueryString["action"] == "client" && (string)Session["ClientGUID"] != null)
            {
                string clientGuid = (string)Session["ClientGUID"];
                ListItem item = ddlUser.Items.FindByValue(clientGuid);
                if (item != null)
                {
                    string groupGuid = TIPortal.GroupUI.GetGroupGuidByClientName(clientGuid);
                    ListItem groupItem = ddlUserGroup.Items.FindByValue(groupGuid);
                    // ddlUser still holds the list that OnInit filled for the first group; it is
                    // not refilled for the group chosen here.
                    ddlUserGroup.SelectedIndex = ddlUserGroup.Items.IndexOf(groupItem);
                    ddlUser.SelectedIndex = ddlUser.Items.IndexOf(item);
                }
            }
        }
    }

    /// <summary>
    /// Lists are filled in OnInit on every request, postbacks included, so the posted selections
    /// are applied against these same items.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        Master.Page.Title = TIPortal.PageUI.GetCaption(Resources.tiportal.MasterMenu_AdminProxy);
        if (TIPortal.TI.IsAdmin())
        {
            lblParam.Text = Resources.tiportal.Form_ParamTitle;
            lblUserGroup.Text = Resources.tiportal.Form_GroupTitle + ":";
            TIPortal.GroupUI.FillGroupList(ddlUserGroup);
            // With no groups, every input is hidden and only the message remains.
            if (ddlUserGroup.Items.Count == 0)
            {
                TIPortal.PageUI.SetInfo(lblNoInfo, Resources.tiportal.Form_ErrorNoUsers);
                pnlParamHeader.Visible = false;
                pnlParam.Visible = false;
                txaMsg.Visible = false;
                MsgLen.Visible = false;
                btnSend.Visible = false;
                base.OnInit(e);
                return;
            }
            lblUser.Text = Resources.tiportal.Rep_ClientText + ":";
            TIPortal.GroupUI.FillUserList(ddlUser, ddlUserGroup.Items[0].Value);
            lblCharEntered.Text = Resources.tiportal.AdminMonitor_HeaderMessPopup + ":";
            lblCharRemained.Text = Resources.tiportal.AdminAddCash_CharRem;
            btnSend.Text = Resources.tiportal.Rep_SendText;
        }
        else
            TIPortal.PageUI.PutNoInfo(lblNoInfo);
        base.OnInit(e);
    }
    protected void ddlUserGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        TIPortal.GroupUI.FillUserList(ddlUser, ddlUserGroup.SelectedValue);
    }
    private void SetInfo(string strInfo)
    {
        lblInfo.Text = strInfo;
        lblInfo.Visible = true;
    }
    protected void btnSend_Click(object sender, EventArgs e)
    {
        ITrafInspAdmin Serv = TIIdentity.Current.TIService();
        // The first user entry means "everyone in scope": with the first group entry as well, a
        // single call with a null recipient is sent; otherwise, one call is made per user in the
        // list.
        if (ddlUser.SelectedIndex == 0)
        {
            if (ddlUserGroup.SelectedIndex == 0)
            {
                Serv.APIMessPopup(null, txaMsg.Value, 0);
            }
            else
            {
                foreach (ListItem li in ddlUser.Items)
                {
                    // Entries with an empty value are skipped, so only real users receive the
                    // message.
                    if (li.Value != "")
                    {
                        Serv.APIMessPopup(li.Value, txaMsg.Value, 0);
                    }
                }
            }
        }
        else
        {
            // -1 means the user list is empty, so there is no recipient to send to.
            if (ddlUser.SelectedIndex == -1)
            {
                SetInfo(Resources.tiportal.Form_ChAbonError);
                return;
            }
            Serv.APIMessPopup(ddlUser.SelectedValue, txaMsg.Value, 0);
        }
        SetInfo(Resources.tiportal.Rep_SendMsgText);
    }
}
