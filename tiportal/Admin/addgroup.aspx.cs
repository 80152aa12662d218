/*
 * Creates a user group on the TrafInsp service and then edits its billing attributes, in two
 * stages recorded in the hidden field hfWrkMode. In mode "0", btnAdd_Click checks the entered name
 * and looks it up in the service's group list. It then either inserts a new group through AddGroup
 * or takes the GUID of an existing group with the same name, and keeps that GUID in hfGroupGuid.
 * In mode "1", the GUID is read back from hfGroupGuid and SaveData writes the form fields. Both
 * paths end in ReadData, which reloads the stored values into the form and unlocks the billing
 * tab.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using TrafInsp;
using System.Xml;

public partial class Admin_addgroup : System.Web.UI.Page
{
    /// <summary>
    /// The service interface is taken from the current identity each time a page instance is built,
    /// which happens on every request.
    /// </summary>
    private ITrafInspAdmin Serv = TIIdentity.Current.TIService();
    /// <summary>
    /// Attribute names in a fixed order: ReadData reads attrBuf by these positions, and SaveData
    /// builds its values in the same order and drops positions 2 to 7 by index, so reordering means
    /// changing all three places.
    /// </summary>
    object[] arrAttr = new object[8]
    {
        "Group_Note", "Group_BillDefault", "Group_BillType", "Group_Price", "Group_TrafExclude",
        "Group_PriceTime", "Group_TimeDaily", "Group_Currency"
    };
    /// <summary>
    /// Holds the group GUID only for the current request, because page fields do not survive a
    /// postback; btnAdd_Click sets it from AddGroup, from an existing group node or from
    /// hfGroupGuid before ReadData or SaveData use it.
    /// </summary>
    string strGroupGuid;

    protected void Page_Load(object sender, EventArgs e)
    {
        Master.Page.Title = TIPortal.PageUI.GetCaption(Resources.tiportal.MasterMenu_AdminAddGroup);
        if (TIPortal.TI.IsAdmin())
        {
            // Captions and list items are set only on the first load and come back from view state
            // afterwards; without this check, the radio lists would get duplicate items on each
            // postback.
            if (!IsPostBack)
            {
                // Первый таб - свойства группы
                Tabs.Tabs[0].HeaderText = Resources.tiportal.Form_GroupTitle;
                lblName.Text = Resources.tiportal.AdminMonitor_HeaderName + ":";
                lblNote.Text = Resources.tiportal.Admin_GrNote + ":";
                hfWrkMode.Value = "0";
                btnAdd.Text = Resources.tiportal.Form_btnAddCashTitle;
                btnCancel.Text = Resources.tiportal.Rep_CancelText;

                // Второй таб - свойства тарификации
                Tabs.Tabs[1].HeaderText = Resources.tiportal.Admin_UserTariffication;
                this.pnlBillProp.GroupingText = Resources.tiportal.AddUser_BillTrafTypeText;
                lblBillDef.Text = Resources.tiportal.AddUser_BillDefaultText + ":";
                rblBillType.Items.Clear();
                // Item values are enum member names that SaveData turns back into a bill type,
                // while ReadData selects an item by the integer attribute used as an index, so
                // this item order has to follow that numbering.
                rblBillType.Items.Add(new ListItem(Resources.tiportal.AddUser_BillTypeInText, nameof(APITraffBillType.APITraffBillTypeIn)));
                rblBillType.Items.Add(new ListItem(Resources.tiportal.AddUser_BillTypeOutText, nameof(APITraffBillType.APITraffBillTypeOut)));
                rblBillType.Items.Add(new ListItem(Resources.tiportal.AddUser_BillTypeSummText, nameof(APITraffBillType.APITraffBillTypeSumm)));
                rblBillType.Items.Add(new ListItem(Resources.tiportal.AddUser_BillTypeMaxText, nameof(APITraffBillType.APITraffBillTypeMax)));
                lblUnit.Text = Resources.tiportal.Rep_UnitText + ":";
                lblPrice.Text = Resources.tiportal.AdminMonitor_HeaderPrice + ":";
                lblTrafEx.Text = Resources.tiportal.UserDefault_TarExTitle + ":";
                pnlPriceTime.GroupingText = Resources.tiportal.UserDefault_PriceTimeTitle;
                lblPriceTime.Text = Resources.tiportal.Rep_SumText + ":";
                // Index 0 stands for hourly and index 1 for daily, which is how ReadData and
                // SaveData map the Group_TimeDaily flag (false to 0, true to 1).
                rblTimeDaily.Items.Add( new ListItem(Resources.tiportal.AddClient_HourWorkTimeText, "0"));
                rblTimeDaily.Items.Add(new ListItem(Resources.tiportal.AddClient_DaylyWorkTimeText, "1"));
                // The billing tabs stay locked until a group exists, because their fields need a
                // group GUID to read from and save to.
                for (int i = 1; i < Tabs.Tabs.Count; i++)
                {
                    Tabs.Tabs[i].Enabled = false;
                }
            }
        }
        else
            TIPortal.PageUI.PutNoInfo(lblNoInfo);
    }
    /// <summary>
    /// Builds a UserGroupList element holding one UserGroupItem and inserts it; the GUID is wrapped
    /// in braces, as in "{...}", and Note is added only when it is non-empty. On a service error,
    /// the message is shown and false is returned, but strGroupGuid has already been set.
    /// </summary>
    public bool AddGroup()
    {
        XmlDocument xmlDoc = new XmlDocument();
        XmlNode xmlList, xmlItem;
        XmlAttribute xmlAttr;
        Guid guid = Guid.NewGuid();
        xmlItem = xmlDoc.CreateNode(XmlNodeType.Element, "UserGroupItem", null);
        strGroupGuid = "{" + guid.ToString() + "}";
        xmlAttr = xmlDoc.CreateAttribute("GUID");
        xmlAttr.Value = strGroupGuid;
        xmlItem.Attributes.Append(xmlAttr);
        xmlAttr = xmlDoc.CreateAttribute("DisplayName");
        xmlAttr.Value = tbName.Text;
        xmlItem.Attributes.Append(xmlAttr);
        if (tbNote.Text.Length > 0)
        {
            xmlAttr = xmlDoc.CreateAttribute("Note");
            xmlAttr.Value = tbNote.Text;
            xmlItem.Attributes.Append(xmlAttr);
        }
        xmlList = xmlDoc.CreateNode(XmlNodeType.Element, "UserGroupList", null);
        xmlList.AppendChild(xmlItem);
        xmlDoc.AppendChild(xmlList);
        try
        {
            Serv.APIInsertListXML(APIListType.listtpUserGroups, null, xmlDoc.InnerXml);
        }
        catch (Exception ex)
        {
            TIPortal.PageUI.SetInfo(lblInfo, ex.Message); return false;
        }
        return true;
    }

    /// <summary>
    /// Returns false and shows the error if the fetch fails; otherwise the casts below assume each
    /// slot has the type matching its arrAttr name.
    /// </summary>
    public bool ReadData()
    {
        object[] attrBuf;
        try
        {
            attrBuf = (object[])Serv.APIGetAttr(APIObjectType.apiotUserGroup, strGroupGuid, arrAttr);
        }
        catch (Exception e)
        {
            TIPortal.PageUI.SetInfo(lblInfo, e.Message);
            return false;
        }
        tbNote.Text = (string)attrBuf[0];
        cbBillDefault.Checked = (bool)attrBuf[1];
        rblBillType.SelectedIndex = (int)attrBuf[2];
        ntbPrice.Text = ((double)attrBuf[3]).ToString(TIPortal.TiUtil.strFF2);
        ntbTrafEx.Text = ((double)attrBuf[4]).ToString(TIPortal.TiUtil.strFF3);
        ntbPriceTime.Text = ((double)attrBuf[5]).ToString(TIPortal.TiUtil.strFF2);
        // A stored false selects the hourly item and true selects the daily one.
        rblTimeDaily.SelectedIndex = ((bool)attrBuf[6]) == false ? 0:1;
        tbUnit.Text = (string)attrBuf[7];
        return true;
    }

    /// <summary>
    /// Sends all eight attributes, or only Note and BillDefault when default billing is checked.
    /// </summary>
    public bool SaveData()
    {
        ArrayList arrList = new ArrayList();
        ArrayList arrVal= new ArrayList();
        object[] arrData;
        object[] arrNewVal;
        
        // double.Parse follows the current culture; text it cannot read is reported and nothing
        // is saved.
        try
        {
            arrNewVal = new object[] { tbNote.Text, cbBillDefault.Checked, TIPortal.TiUtil.GetAPIBillType(rblBillType.SelectedValue), 
                double.Parse(ntbPrice.Text), double.Parse(ntbTrafEx.Text), double.Parse(ntbPriceTime.Text), (rblTimeDaily.SelectedIndex==0 ? false:true), tbUnit.Text };
        }
        catch (FormatException e)
        {
            TIPortal.PageUI.SetInfo(lblInfo, e.Message);
            return false;
        }
        arrList.AddRange(arrAttr);
        arrVal.AddRange(arrNewVal);
        // With default billing checked, names 2 to 7 are removed by value and the six values from
        // index 2 are cut, so 8 pairs shrink to 2 and the tariff fields stay unchanged on the
        // service.
        if (cbBillDefault.Checked)
        {
            arrList.Remove(arrAttr[2]);
            arrList.Remove(arrAttr[3]);
            arrList.Remove(arrAttr[4]);
            arrList.Remove(arrAttr[5]);
            arrList.Remove(arrAttr[6]);
            arrList.Remove(arrAttr[7]);
            arrVal.RemoveRange(2, 6);
        }
        arrData = arrList.ToArray();
        arrNewVal = arrVal.ToArray();
        try
        {
            Serv.APISetAttr(APIObjectType.apiotUserGroup, strGroupGuid, arrData, arrNewVal, true);
        }
        catch (Exception e)
        {
            TIPortal.PageUI.SetInfo(lblInfo, e.Message);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Handles both stages: it creates or finds the group in mode "0", saves in mode "1", and then
    /// always reloads through ReadData.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        if (hfWrkMode.Value == "0")
        {
            // Добавление группы

            // Проверка правильности группы
            if (tbName.Text.Length == 0)
            {
                TIPortal.PageUI.SetInfo(lblInfo, Resources.tiportal.Err_InputName);
                return;
            }
            lblInfo.Visible = false;

            // Проверка дублирования группы
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, LoadXml does not fetch any external resource referenced by the
            // returned list.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml((string)Serv.APIGetListXML(APIListType.listtpUserGroups, null, null, (int)APIListKind.listkindGroup));
            XmlNode xmlItem = null;
            // The comparison is exact and case-sensitive, and the first matching DisplayName wins.
            foreach (XmlNode node in xmlDoc.SelectNodes("//UserGroupList/UserGroupItem"))
            {
                XmlAttribute nameAttr = node.Attributes["DisplayName"];
                if (nameAttr != null && nameAttr.Value == tbName.Text)
                {
                    xmlItem = node;
                    break;
                }
            }
            if (xmlItem == null)
            {
                if (!AddGroup()) return;
                TIPortal.PageUI.SetInfo(lblInfo, Resources.tiportal.Rep_ElemAddedText);
            }
            else
            {
                // An existing group is opened for editing instead of creating a duplicate; no
                // insert takes place and no "added" message is shown.
                strGroupGuid = xmlItem.Attributes["GUID"].Value;
            }
            hfGroupGuid.Value = strGroupGuid;
        }
        else
        {
            strGroupGuid = hfGroupGuid.Value;
            if(!SaveData()) return;
        }
        if (!ReadData()) return;
        // The first successful pass locks the name, enables the billing tabs and switches to mode
        // "1"; later passes only report the update.
        if (hfWrkMode.Value != "1")
        {
            tbName.Enabled = false;
            for (int i = 1; i < Tabs.Tabs.Count; i++)
            {
                Tabs.Tabs[i].Enabled = true;
            }
            btnAdd.Text = Resources.tiportal.Rep_SaveText;
            btnCancel.Visible = true;
            pnlGroupInfo.Visible = true;
            hfWrkMode.Value = "1";
        }
        else
        {
            TIPortal.PageUI.SetInfo(lblInfo, Resources.tiportal.Rep_DataUpdatedText);
        }
        // The name is HTML-encoded because the label renders its text as markup.
        lblGroupName.Text = Resources.tiportal.AdminMonitor_HeaderGroup + ": " + HttpUtility.HtmlEncode(tbName.Text);
    }
    /// <summary>
    /// Returns the page to add mode without clearing field values; hfGroupGuid is left as is but is
    /// overwritten on the next add.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Tabs.ActiveTab = Tabs.Tabs[0];
        tbName.Enabled = true;
        hfWrkMode.Value = "0";
        btnAdd.Text = Resources.tiportal.Form_btnAddCashTitle;
        for (int i = 1; i < Tabs.Tabs.Count; i++)
        {
            Tabs.Tabs[i].Enabled = false;
        }
        lblInfo.Visible = false;
        btnCancel.Visible = false;
        pnlGroupInfo.Visible = false;
    }
}
