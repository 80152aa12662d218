using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using TrafInsp;

public partial class WebAg : System.Web.UI.Page
{
    /// <summary>
    /// Opens the agent launcher popup, alerts if a popup blocker stopped it, then sends this page
    /// back to the site default page.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        StringBuilder  jsFunc = new StringBuilder("");
        jsFunc.Append ("win = window.open('/user/tiagent.xml?Request=0&RespAll=1&RespHint=1', '_blank', ");
        jsFunc.Append("'resizable=yes,scrollbars=yes,status=no,toolbar=no,directories=no,menubar=no,");
        jsFunc.Append ("width=450,height=250,left=100,top=100');   ");
        jsFunc.Append("if (!win) alert('" + Resources.tiportal.Form_PopupBlockedMes + "');   ");
        // Cuts the last 10 characters of the current URL's path and appends Default.aspx, so this
        // relies on the page name being exactly 10 characters long, as "WebAg.aspx" is.
        jsFunc.Append ("loc_len = location.pathname.length;   location.href = location.pathname.substring(0, loc_len - 10) + 'Default.aspx'; ");
        this.Page.ClientScript.RegisterStartupScript (this.GetType(), "LoadWinFunc", jsFunc.ToString(), true);
    }
}
