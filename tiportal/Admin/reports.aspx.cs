/*
 * Lets admins pick a report. For them, the texts of four links and their descriptions (traffic,
 * network statistics, billing and proxy) are set on the first load; others see only the no-info
 * label.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Admin_reports : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Master.Page.Title = TIPortal.PageUI.GetCaption(Resources.tiportal.MasterMenu_AdminReports);

        if (TIPortal.TI.IsAdmin())
        {
            // Texts are set only on the first load and are expected to persist across postbacks.
            if (!IsPostBack)
            {
                hlTraf.Text = Resources.tiportal.MasterMenu_AdminTraffic;
                lblTraf.Text = Resources.tiportal.Rep_AboutTrafRepText;
                hlNetStat.Text = Resources.tiportal.MasterMenu_AdminNetStat;
                lblNetStat.Text = Resources.tiportal.Rep_AboutNetStatRepText;
                hlBill.Text = Resources.tiportal.MasterMenu_AdminBilling;
                lblBill.Text = Resources.tiportal.Rep_AboutBillRepText;
                hlProxy.Text = Resources.tiportal.MasterMenu_AdminProxy;
                lblProxy.Text = Resources.tiportal.Rep_AboutProxyRepText;
            }
        }
        else
        {
            TIPortal.PageUI.PutNoInfo(lblNoInfo);
        }
    }
}
