/*
 * Shows admins a grid of current network statistics. OnInit fills the report-type list, the client
 * list and the texts. ShowRep, driven by the hidden field gsView, calls SetParameters to turn the
 * two list selections into altType and ObjID, asks the service for statistics XML, copies the
 * root's receive and send maxima into hidden fields, and binds the grid. gvRepNetStat_RowDataBound
 * then rewrites each data row into a bar scaled against those maxima, a host link, a protocol
 * label, megabyte values, a cost text and a time range. Changing the report type refills the
 * second list before the report is reloaded.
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
using System.Drawing;
using System.Drawing.Drawing2D;
using ZedGraph;
using ZedGraph.Web;

public partial class Admin_CurrStat : System.Web.UI.Page
{
    /// <summary>
    /// The service connection is taken from the current identity for each page instance. ShowRep,
    /// both list fillers and every data row use it, the last one to turn protocol numbers into
    /// names.
    /// </summary>
    TrafInsp.ITrafInspAdmin Serv = TrafInsp.TIIdentity.Current.TIService();
    /// <summary>
    /// ShowRep binds only when the view field holds this value. svGisto and svCircle are never
    /// compared in this class.
    /// </summary>
    private const string svTable = "svTable";
    private const string svGisto = "svGisto";
    private const string svCircle = "svCircle";
    /// <summary>
    /// Null means all objects, which is the first list item; otherwise it holds the GUID value of
    /// the selected item.
    /// </summary>
    private string ObjID;
    private TrafInsp.APIListType altType;

    protected override void OnInit(EventArgs e)
    {
        Master.Page.Title = TIPortal.PageUI.GetCaption(Resources.tiportal.MasterMenu_AdminCurrStat);

        // Non-admins get only the no-info label, so the lists, the grid caption and the refresh
        // button stay unset.
        if (TIPortal.TI.IsAdmin())
        {
            lblParam.Text = Resources.tiportal.Form_ParamTitle;
            lblTypeRepTitle.Text = Resources.tiportal.Form_RepTypeTitle + ":";
            // The order of these four items defines indexes 0 to 3 (clients, control accounts,
            // info accounts, policy violations). SetParameters, RowDataBound and
            // ddlTypeRep_Index_Changed all rely on those indexes.
            ddListTypeRep.Items.Add(Resources.tiportal.Rep_ClientText);
            ddListTypeRep.Items.Add(Resources.tiportal.Form_CtrlAccount);
            ddListTypeRep.Items.Add(Resources.tiportal.Form_InfAccount);
            ddListTypeRep.Items.Add(Resources.tiportal.Form_PolViolation);
            // The report type starts at index 0 (clients), so the second list is first filled with
            // users.
            SetUsers();
            gvRepNetStat.Caption = Resources.tiportal.MasterMenu_AdminCurrStat;
            // The caption is wrapped as an extra table row spanning eight columns, matching header
            // cells 0 to 7 set in RowDataBound.
            gvRepNetStat.Caption = "<tr><td colspan='8' class='lbtitle'>" + gvRepNetStat.Caption + "</td></tr>";
            btnRefresh.Visible = true;
            btnRefresh.Text = Resources.tiportal.Form_btnRefreshText;
        }
        else
        {
            TIPortal.PageUI.PutNoInfo(lblNoInfo);
        }
        base.OnInit(e);
    }
    protected void Page_Load(object sender, EventArgs e)
    {
    }

    private void SetParameters()
    {
        // An index outside 0 to 3 leaves altType at whatever value it already holds.
        switch (ddListTypeRep.SelectedIndex)
        {
            case 0:
                altType = TrafInsp.APIListType.TypeClientsNetStat;
                break;
            case 1:
                altType = TrafInsp.APIListType.TypeCtrlExCountNetStat;
                break;
            case 2:
                altType = TrafInsp.APIListType.TypeInfExCountNetStat;
                break;
            case 3:
                altType = TrafInsp.APIListType.TypeViolTrafInfNetStat;
                break;
        }
        // Index 0 is always the "All" item, which SetUsers and SetExtCount add first.
        if (ddList2.SelectedIndex == 0)
        { ObjID = null; }
        else
        { ObjID = ddList2.SelectedValue; }
    }

    private void ShowRep(HiddenField stView)
    {
        gsView = stView;
        // Only the table view fetches data; any other value just hides the grid.
        if (stView.Value == svTable)
        {
            SetParameters();
            // BindMaxValues must run before the grid binds, because RowDataBound reads hfMaxRx and
            // hfMaxTx for every row.
            string XMLStr = (string)Serv.APIGetNetStat((int)altType, ObjID);
            BindMaxValues(XMLStr);
            dsRepNetStat.Data = XMLStr;
            dsRepNetStat.DataBind();
            gvRepNetStat.DataBind();
            gvRepNetStat.Visible = true;
        }
        else
        {
            gvRepNetStat.Visible = false;
        }
    }

    private void BindMaxValues(string TrafXmlData)
    {
        XmlDocument TrafMax = new XmlDocument();
        // With no resolver, external DTDs and entities in the service XML are not fetched.
        TrafMax.XmlResolver = null;
        TrafMax.LoadXml(TrafXmlData);
        XmlNode rootNode = TrafMax.DocumentElement;
        // An empty document leaves the hidden fields holding their previous values.
        if (rootNode != null)
        {
            hfMaxRx.Value = rootNode.Attributes.GetNamedItem("MaxRxBytes").Value;
            hfMaxTx.Value = rootNode.Attributes.GetNamedItem("MaxTxBytes").Value;
        }
    }

    protected void gvRepNetStat_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Paging refetches the whole report from the service through ShowRep.
        ShowRep(gsView);
    }
    protected void gvRepNetStat_RowDataBound(object sender, GridViewRowEventArgs e)
    {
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
            // Byte counts arrive as strings and are parsed with the current culture, as are the
            // hidden maxima below.
            string RxStr = (string)DataBinder.Eval(e.Row.DataItem, "NetStatLog_Rx");
            double dRx = double.Parse(RxStr);
            string TxStr = (string)DataBinder.Eval(e.Row.DataItem, "NetStatLog_Tx");
            double dTx = double.Parse(TxStr);
            double BarVal = 0;
            //Добавляем картинку перед значением трафика
            System.Web.UI.WebControls.Image imgInLab = new System.Web.UI.WebControls.Image();
            double dMaxRx = double.Parse(hfMaxRx.Value);
            double dMaxTx = double.Parse(hfMaxTx.Value);
            imgInLab.ImageUrl = "~/Images/rx.gif";
            // The bar is 50 px at full scale. For example, receive 200 with a maximum of 1000
            // gives BarVal 10, which draws a 10 px rx bar plus a 40 px white filler. A value above
            // the maximum is capped at 50 px, and below 1 no rx image is drawn.
            BarVal = (dRx / dMaxRx) * 50;
            if (BarVal >= 1)
            {
                imgInLab.Height = 7;
                if (BarVal <= 50)
                { imgInLab.Width = (int)BarVal; }
                else
                { imgInLab.Width = 50; }
                imgInLab.BorderColor = System.Drawing.Color.Black;
                imgInLab.BorderWidth = 1;
                e.Row.Cells[0].Controls.Add(imgInLab);
            }
            // The filler tops the row up to 50 px. It gets a left border only when no rx bar
            // stands before it, so the outline stays closed.
            if (BarVal < 50)
            {
                System.Web.UI.WebControls.Image imgEmptyLab = new System.Web.UI.WebControls.Image();
                imgEmptyLab.ImageUrl = "~/Images/white.gif";
                imgEmptyLab.Height = 7;
                imgEmptyLab.Width = 50 - (int)BarVal;
                imgEmptyLab.BorderColor = System.Drawing.Color.Black;
                imgEmptyLab.Style.Add("border-top", "1px solid black");
                imgEmptyLab.Style.Add("border-right", "1px solid black");
                imgEmptyLab.Style.Add("border-bottom", "1px solid black");
                if (BarVal < 1)
                { imgEmptyLab.Style.Add("border-left", "1px solid black"); }
                e.Row.Cells[0].Controls.Add(imgEmptyLab);
            }
            bool IsHTTPHost = true;
            //Модификация имени и ссылки
            string HostIPStr = (string)DataBinder.Eval(e.Row.DataItem, "HTTPHost");
            // The host name falls back from HTTPHost to Host to PeerIP, with "" and "???" treated
            // as absent. Only a name from the first two sources later gets the peer IP appended.
            if ((HostIPStr == "") || (HostIPStr == "???"))
            {
                HostIPStr = (string)DataBinder.Eval(e.Row.DataItem, "Host");
            }
            if ((HostIPStr == "") || (HostIPStr == "???"))
            {
                IsHTTPHost = false;
                HostIPStr = (string)DataBinder.Eval(e.Row.DataItem, "PeerIP");
            }
            string portStr = (string)DataBinder.Eval(e.Row.DataItem, "PeerPort");
            string WebSite = HostIPStr;
            if (HostIPStr.Trim().Length > 0)
            {
                if (!HostIPStr.StartsWith("http://"))
                    WebSite = "http://" + HostIPStr;
                if (portStr != "")
                {
                    HostIPStr = HostIPStr + ":" + portStr;
                    WebSite = WebSite + ":" + portStr;
                }
                if (IsHTTPHost)
                {
                    HostIPStr = HostIPStr + " <" + (string)DataBinder.Eval(e.Row.DataItem, "PeerIP") + ">";
                }
            }
            HyperLink WebLink = new HyperLink();
            // Encoding is needed because the text can contain the angle brackets around the peer
            // IP.
            WebLink.Text = HttpUtility.HtmlEncode(HostIPStr);
            WebLink.NavigateUrl = WebSite;
            WebLink.Target = "_blank";
            e.Row.Cells[1].Controls.Add(WebLink);
 
            //Преобразование числовых значений
            int iProto = int.Parse(e.Row.Cells[2].Text);
            //Вычисление протокола
            string ProtoName = (string)Serv.APIIPProtoAsString(iProto);
            // Cell 2 first holds the bound protocol number. Direction "2" becomes " > " and "1"
            // becomes " < "; other non-empty values stay as they are. Port 80 adds "/HTTP", so
            // with service name TCP, direction 2 and port 80 the label is "TCP/HTTP > 80". An
            // empty direction with a port gets " > " prepended to the port below.
            string IpProtoStr = ProtoName;
            string DirectionType = (string)DataBinder.Eval(e.Row.DataItem, "Direction");
            if (DirectionType.Trim().Length > 0)
            {
                if (DirectionType == "2")
                { DirectionType = " > "; }
                else if (DirectionType == "1")
                { DirectionType = " < "; }
                if (portStr != "")
                {
                    if (portStr == "80")
                    { IpProtoStr = IpProtoStr + "/HTTP" + DirectionType + portStr; }
                    else
                    { IpProtoStr = IpProtoStr + DirectionType + portStr; }
                }
            }
            // For protocol 17 the ports 123, 137 and 138 are shown as "port - port" in place of the
            // direction and port, e.g. "UDP 137 - 137" where the service name is UDP.
            if (iProto == 17 && (portStr == "123" || portStr == "137" || portStr == "138"))
            {
                IpProtoStr = ProtoName + " " + portStr + " - " + portStr;
            }
            else if (DirectionType == "" && portStr != "")
                IpProtoStr = IpProtoStr + " > " + portStr;
            // Encoded because the label can contain > and < characters.
            e.Row.Cells[2].Text = HttpUtility.HtmlEncode(IpProtoStr);
            //Для "значений трафика" подставляем МБ
            if (dRx >= TIPortal.TiUtil.ulcMb)
            {
                // Only values of at least ulcMb are divided and formatted with the resource format
                // string; smaller values keep the raw bound text.
                double dRxMB = dRx / TIPortal.TiUtil.ulcMb;
                e.Row.Cells[3].Text = dRxMB.ToString(Resources.tiportal.MbFormatString);
            }

            if (dTx >= TIPortal.TiUtil.ulcMb)
            {
                double dTxMB = dTx / TIPortal.TiUtil.ulcMb;
                e.Row.Cells[4].Text = dTxMB.ToString(Resources.tiportal.MbFormatString);
            }

            //подставление атрибутов
            string CostAttrStr = ((DataBinder.Eval(e.Row.DataItem, "NetStatLog_Cost")).ToString());
            // The meaning of the cost column depends on the report type. For clients, receive and
            // send cost percents are combined: Rx 30 and Tx 0 gives "30%", Rx 30 and Tx 50 gives
            // "30%/50%", and equal values, zeros included, give one figure. Types 1 and 2 show the
            // control-attribute label for "1" and otherwise nothing; type 3 keeps the raw value.
            if (ddListTypeRep.SelectedIndex == 0)
            {
                int Rx = 0;
                if ((CostAttrStr == "") || (CostAttrStr == null)) { Rx = 0; }
                else { Rx = int.Parse(CostAttrStr); }
                CostAttrStr = (DataBinder.Eval(e.Row.DataItem, "TxCost")).ToString();
                int Tx = 0;
                if ((CostAttrStr == "") || (CostAttrStr == null)) { Tx = 0; }
                else { Tx = int.Parse(CostAttrStr); }
                if (Rx != Tx)
                {
                    if (Rx != 0 && Tx != 0)
                        CostAttrStr = Rx.ToString() + "%/" + Tx.ToString() + "%";
                    else if (Rx != 0)
                        CostAttrStr = Rx.ToString() + "%";
                    else
                        CostAttrStr = Tx.ToString() + "%";
                }
                else
                    CostAttrStr = Rx.ToString() + "%";
            }
            else if (ddListTypeRep.SelectedIndex != 3)
            {
                CostAttrStr = (CostAttrStr == "1") ? Resources.tiportal.Rep_NetStatCtrlAttr : "";
            }
            e.Row.Cells[5].Text = CostAttrStr;

            //Для последнего поля подставляем название периода
            string LastWriteStr = (string)DataBinder.Eval(e.Row.DataItem, "LastWrite");
            string LastActiveStr = (string)DataBinder.Eval(e.Row.DataItem, "LastActive");
            // Both stamps are parsed with the current culture, and only their time of day is
            // shown, so the dates are dropped.
            DateTime DT1 = DateTime.Parse(LastWriteStr);
            DateTime DT2 = DateTime.Parse(LastActiveStr);
            e.Row.Cells[7].Text = DT1.TimeOfDay.ToString() + " - " + DT2.TimeOfDay.ToString();
        }
    }

    /// <summary>
    /// Each entry returned by APIGetBillProp for an empty group is an array whose element 0 is the
    /// user name and element 1 its GUID. These become the text and value of each list item after
    /// "All".
    /// </summary>
    protected void SetUsers()
    {
        lblList2Title.Text = Resources.tiportal.Rep_ClientText + ":";
        ddList2.Items.Add(Resources.tiportal.Form_AllText);
        object[] ent;
        ent = (object[])(Serv.APIGetBillProp((TrafInsp.APIObjectType)TrafInsp.TIIdentity.APIObjectTypes.TypeUser, ""));
        if (ent != null)
        {
            for (int j = 0; j < ent.GetUpperBound(0) + 1; j++)
            {
                object[] entUnit = (object[])ent[j];
                string TrafUserName = (string)entUnit[0];
                string TrafGUID = (string)entUnit[1];
                ddList2.Items.Add(new ListItem(TrafUserName, TrafGUID));

            }
        }
    }

    protected void SetExtCount(TrafInsp.APIListType ExtCountType)
    {
        lblList2Title.Text = Resources.tiportal.Form_AccountTitle + ":";
        ddList2.Items.Add(Resources.tiportal.Form_AllText);
        // The root's ExtCont or ExtInfo children are read depending on the type. Any other type
        // leaves Accounts null, so the list keeps only "All".
        string ExtCountList = (string)Serv.APIGetListXML(ExtCountType, null, null, 2);
        XmlDocument ExtCount = new XmlDocument();
        ExtCount.XmlResolver = null;
        ExtCount.LoadXml(ExtCountList);
        XmlNode rootNode = ExtCount.DocumentElement;
        XmlNodeList Accounts = null;
        if (ExtCountType == TrafInsp.APIListType.TypeCtrlExCountNetStat)
            { Accounts = rootNode.SelectNodes("ExtCont"); }
        else if (ExtCountType == TrafInsp.APIListType.TypeInfExCountNetStat)
            { Accounts = rootNode.SelectNodes("ExtInfo"); }

        if (Accounts != null && Accounts.Count > 0)
        {
            for (int i = 0; i < Accounts.Count; i++)
            {
                XmlNode Account = Accounts.Item(i);
                string AccName = Account.Attributes.GetNamedItem("DisplayName").Value;
                string AccGUID = Account.Attributes.GetNamedItem("GUID").Value;
                ddList2.Items.Add(new ListItem(AccName, AccGUID));
            }
        }
    }
    protected void ddlTypeRep_Index_Changed(object sender, EventArgs e)
    {
        // The list is cleared first so that entries for the old type are not kept. Types 0 and 3
        // both list users.
        ddList2.Items.Clear();
        if ((ddListTypeRep.SelectedIndex == 0) || ((ddListTypeRep.SelectedIndex == 3))) SetUsers();
        else if (ddListTypeRep.SelectedIndex == 1) SetExtCount(TrafInsp.APIListType.TypeCtrlExCountNetStat);
        else if (ddListTypeRep.SelectedIndex == 2) SetExtCount(TrafInsp.APIListType.TypeInfExCountNetStat);
        gvRepNetStat.Visible = false;
        // The report is reloaded for the new type with "All" selected, because the refilled list
        // starts at index 0.
        ShowRep(gsView);
    }
    protected void btnRefresh_Click(object sender, EventArgs e)
    {
        ShowRep(gsView);
    }
}
