/*
 * Sets the page title from a resource caption, then, for admins on first load only, fills the spam
 * letters and spam rules links and their descriptions; any other user instead gets a no-info
 * message in lblNoInfo.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class Admin_antispam : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Master.Page.Title = TIPortal.PageUI.GetCaption(Resources.tiportal.MasterMenu_AdminAntispam);
        // The title is set before this check, so non-admins still see it.
        if (TIPortal.TI.IsAdmin())
        {
            if (!IsPostBack)
            {
                hlSpamLetters.Text = Resources.tiportal.MasterMenu_AdminSpamLetters;
                lblSpamLetters.Text = Resources.tiportal.Rep_AboutSpamLetters;
                hlSpamRules.Text = Resources.tiportal.MasterMenu_AdminSpamRules;
                lblSpamRules.Text = Resources.tiportal.Rep_AboutSpamRules;
            }
        }
        else
            TIPortal.PageUI.PutNoInfo(lblNoInfo);
    }
}
