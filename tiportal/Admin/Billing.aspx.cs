/*
 * Renders an admin billing page: a drill-down table of user groups or of one group's clients, with
 * optional per-row and total cash, charge and balance figures, and a billing log report for one
 * client in an All, Pay or Work view. The hidden field hfObjectType holds the current drill path
 * as concatenated GUIDs, each starting with "{", and hfRepType holds the chosen report view.
 * Together with the two drop-down lists, these fields carry navigation state across postbacks.
 * Page_Load rebuilds the table on every postback so that the link buttons created in
 * FillPnlSummary exist when their click events fire, and the event handlers then rebuild it for
 * the new level. ShowRep fetches the log XML, sets UserCurr and binds the grid, and its
 * RowDataBound handler formats each row from the bound fields.
 */
using TIPortal;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using TrafInsp;
using AjaxControlToolkit; 
using System.Xml; 

public partial class Admin_Billing : System.Web.UI.Page
{
// Поля константы
    const string strRight = "right";
    /// <summary>
    /// Numeric format for amounts in the summary table: fixed point with two decimals, so 1234.5 is
    /// shown as "1234.50", using the current culture's decimal separator.
    /// </summary>
    const string strFF2 = "f2";
    /// <summary>
    /// Count of leading cells in each table row (icon and link). Summary therefore starts its
    /// numeric cells at this index, and the totals caption cell spans this many columns.
    /// </summary>
    const int iColSpan = 2; 
// Поля соединения и пользователя
    private ITrafInspAdmin Serv = TIIdentity.Current.TIService();
    /// <summary>
    /// Fields are not kept between requests. This is set on postback from ddlUser.SelectedValue in
    /// Page_Load, or by lnkBtn_Click, and ShowRep passes it to the service as the client whose log
    /// is read.
    /// </summary>
    private String UserID;
    /// <summary>
    /// Empty until ShowRep reads the client's currency, which it does before DataBind so that every
    /// amount formatted in gvRepBilling_RowDataBound gets this suffix.
    /// </summary>
    private string UserCurr = "";

// Загрузка страницы
    protected void Page_Load(object sender, EventArgs e)
    {
        Master.Page.Title = TIPortal.PageUI.GetCaption(Resources.tiportal.MasterMenu_AdminBilling);
        // Проверяем права доступа на страницу , работа пользователя с этого IP
        if (TIPortal.TI.IsAdmin())	// Начало блока 1
        {
        // Блок одноразовых действий при первой загрузки страницы
            if (!IsPostBack)
            {
                // блоки выбора группы и пользователя
                lblParam.Text = Resources.tiportal.Form_ParamTitle; 
                lblUserGroup.Text = Resources.tiportal.Form_GroupTitle + ":";
                TIPortal.GroupUI.FillGroupList(ddlUserGroup);
                // Сообщение об отсутствии в системе пользователей и групп
                if (ddlUserGroup.Items.Count == 0)
                {
                    // With no groups there is nothing to browse, so the parameter and summary
                    // panels are hidden and the rest of the first-load setup, including the date
                    // defaults, is skipped.
                    TIPortal.PageUI.SetInfo(lblNoInfo, Resources.tiportal.Form_ErrorNoUsers);
                    pnlParamHeader.Visible = false;
                    pnlParam.Visible = false;
                    pnlSummary.Visible = false;
                    return;
                }
                // Загружаем список пользователей
                lblUser.Text = Resources.tiportal.Rep_ClientText + ":";
                // The client list starts with the clients of the first group entry, matching the
                // group list's initial selection.
                FillUserListWithOutAllItem(ddlUserGroup.Items[0].Value);

            // Блоки работы с датами

                FormFromDate.Text = Resources.tiportal.Form_FromDateShort + ":";
                FormToDate.Text = Resources.tiportal.Form_ToDateShort + ":";
                FormToDate.ToolTip = Resources.tiportal.Form_ToDateToolTip;
                // работа с кнопками
                btnPayShow.Text = Resources.tiportal.Form_btnPayTitle;
                btnWorkShow.Text = Resources.tiportal.Form_btnWorkTitle;
                btnAllShow.Text = Resources.tiportal.Form_btnAllTitle;
                
                // Defaults are applied only when both date boxes are empty, so dates that are
                // already posted are not overwritten.
                if (txbFDateStart.Text == "" && txbFDateEnd.Text == "")
                {
                    // Start is the first day of the current month: on the 17th, AddDays(1 - 17)
                    // moves back 16 days to the 1st. The "d" short date format drops the time of
                    // day, and ShowRep later parses the text back with the same culture.
                    System.DateTime dtStart = System.DateTime.Now.AddDays(1 - System.DateTime.Now.Day);
                    txbFDateStart.Text = dtStart.ToString("d");
                    // End is tomorrow, so the range takes in the whole of today.
                    System.DateTime dtEnd = System.DateTime.Now.AddDays(1);
                    txbFDateEnd.Text = dtEnd.ToString("d");
                }

                valFromDate1.ErrorMessage = Resources.tiportal.Form_DateError;
                valFromDate2.ErrorMessage = Resources.tiportal.Form_DateError;
                valToDate1.ErrorMessage = Resources.tiportal.Form_DateError;
                valToDate2.ErrorMessage = Resources.tiportal.Form_DateError;

            // Восстанавливаем сохраненное состояние флажка расчета
                string strCalcSumm = TIPortal.TiUtil.GetCookieXmlString(Request, "Bill", "cbCalcSumm");
                // With no cookie the checkbox keeps its markup default. bool.Parse accepts the
                // "True"/"False" text that FillPnlSummary writes with bool.ToString.
                if (strCalcSumm != null)
                {
                    cbCalcSumm.Checked = bool.Parse(strCalcSumm);
                }

                // The first view always lists groups.
                FillPnlSummary(ddlUserGroup);
            }
            else //Это после первой загрузки страницы
            {
                // Сохраняем id выбранного пользователя
                UserID = ddlUser.SelectedValue;
                // Dynamic link buttons are recreated here, before the postback's events run, so
                // lnkBtn_Click can be raised for the one that was clicked. The level is taken from
                // the stored path, not from the lists.
                if (pnlSummary.Visible)
                {
                    // A root path rebuilds the group list, and any other path rebuilds the current
                    // group's client list. A handler that runs afterwards may rebuild it again for
                    // the new level.
                    string strLastLevGuid = GetLastLevelGuid();
                    if (IsRootLevelGuid(strLastLevGuid))
                        FillPnlSummary(ddlUserGroup);
                    else
                        FillPnlSummary(ddlUser);
                }
            }
        } // Конец блока 1
        else
        {
            // Users who are not admins only get the no-info message, and no control on the page is
            // filled.
            TIPortal.PageUI.PutNoInfo(lblNoInfo);
            return;
        }
    }

// работа со списками ID
    // Функция извлечения  ID
    protected string GetLastLevelGuid()
    {
        // Returns the last GUID of the path, taken from its last "{". For "{G}{C}" that is "{C}",
        // and for an empty path it is "".
        string retStr = "";
        if (hfObjectType.Value != retStr)
        {
            string strTemp = hfObjectType.Value;
            int iPos = strTemp.LastIndexOf("{");
            retStr = strTemp.Substring(iPos);
        }
        return retStr;
    }

    /// <summary>
    /// Drops the last GUID from hfObjectType and returns the new last one, so this changes the
    /// stored path. "{G}{C}" becomes "{G}" and returns "{G}", while "{G}" becomes "" and returns
    /// "".
    /// </summary>
    protected string GetUpLevelGuid()
    {
        string strLastLevelGuid = GetLastLevelGuid();
        string retStr = "";
        if (strLastLevelGuid != retStr)
        {
            string strTemp = hfObjectType.Value;
            // Replace removes every occurrence of the GUID text in the path, not only the final
            // one.
            strTemp = strTemp.Replace(strLastLevelGuid, "");
            hfObjectType.Value = strTemp;
            retStr = GetLastLevelGuid();
        }
        return retStr;
    }

    /// <summary>
    /// Appends one drill level, for example "{G}" plus "{C}" gives "{G}{C}". GetLastLevelGuid and
    /// GetUpLevelGuid read the levels back.
    /// </summary>
    protected void AddLevelGuid(string strGuid)
    {
                hfObjectType.Value += strGuid;
    }

    /// <summary>
    /// Rebuilds the whole path from a single selection. A value found in the group list becomes the
    /// path on its own. Any other value is treated as a client and is prefixed with its
    /// "User_Group" attribute, so client "{C}" in group "{G}" gives "{G}{C}".
    /// </summary>
    protected void FillLevelsGuid(string strGuid)
    {
        ListItem tstItem = ddlUserGroup.Items.FindByValue(strGuid);
        if (tstItem != null)
            hfObjectType.Value = strGuid;
        else
        {
            string strGrGuid = (string)TIPortal.ClientUI.GetAttr(strGuid, "User_Group");
            hfObjectType.Value = strGrGuid + strGuid;
        }
    }

    // Блок обработки событий списка
    protected void lbtnGoHome_Click(object sender, EventArgs e)
    {
        // Returns to the root: the first group entry is selected, the path is cleared, and the
        // group table is shown.
        ddlUserGroup.SelectedIndex = 0;
        hfObjectType.Value = "";
        FillUserListWithOutAllItem(ddlUserGroup.SelectedValue);
        FillPnlSummary(ddlUserGroup);
    }

    /// <summary>
    /// Handler for the links built in FillPnlSummary. CommandArgument carries the item's GUID,
    /// which is appended to the path before the code decides whether the item is a group or a
    /// client.
    /// </summary>
    protected void lnkBtn_Click(object sender, EventArgs e)
    {
        LinkButton lnkBtn = (LinkButton)sender;
        string strGuid = lnkBtn.CommandArgument;
        lbtnGoUpLevel.CommandArgument = GetLastLevelGuid();
        AddLevelGuid(strGuid);
        // A group link opens that group's client list. A client link instead hides the table and
        // shows that client's report.
        ListItem tstItem = ddlUserGroup.Items.FindByValue(strGuid);
        if (tstItem != null)
        {
            ddlUserGroup.SelectedValue = tstItem.Value;
            FillUserListWithOutAllItem(tstItem.Value);
            FillPnlSummary(ddlUser);
        }
        else
        {
            // The client is looked up in ddlUser, which still holds the clients of the group being
            // viewed. UserID is set here because Page_Load read the old selection before this
            // handler ran.
            tstItem = ddlUser.Items.FindByValue(strGuid);
            if (tstItem != null)
            {
                ddlUser.SelectedValue = tstItem.Value;
                UserID = tstItem.Value;
                FillPnlSummary(null);
                ShowRep();
            }
        }
    }
// Блок настройки панели PnlSummary
    // Общая функция настройки панели для работы со списками
    private void FillPnlSummary(DropDownList ddList)
    {
    // Установка заголовков
        lbtnGoHome.Text = Resources.tiportal.Form_GoHomeText;
        lbtnGoUpLevel.Text = Resources.tiportal.Rep_GoUpLevelText;
        btnSumm.Text = Resources.tiportal.Form_CalcText;
        cbCalcSumm.Text = Resources.tiportal.Form_CalcSummText;

        // ddList picks the mode. ddlUserGroup lists groups and disables navigation, ddlUser lists
        // the selected group's clients, and null means a single client whose report replaces the
        // table.
        if (ddList == ddlUserGroup)
        {
            lblHeader.Text = Resources.tiportal.Form_GroupsText + ":";
            lbtnGoHome.Enabled = false;
            lbtnGoUpLevel.Enabled = false;
    }
        
        else if (ddList == ddlUser)
        {

            lblHeader.Text = Resources.tiportal.AdminMonitor_HeaderGroup + ": " + ddlUserGroup.SelectedItem.Text;
            lbtnGoHome.Enabled = true;
            lbtnGoUpLevel.Enabled = true;
        }
        else
        {

            lblHeader.Text = Resources.tiportal.Rep_ClientText + ": " + ddlUser.SelectedItem.Text;
            lbtnGoHome.Enabled = true;
            lbtnGoUpLevel.Enabled = true;
        }
        // In client mode the method returns before any rows or captions are built and before the
        // cookie is written.
        if (ddList == null)
        {
            tblContent.Visible = false;
            btnSumm.Visible = false;
            pBillingRep.Visible = true; 
            return;
        }
        else
        {
            // In list mode the report panel is hidden, and the table is then cut back to its first
            // row so that rows from an earlier build are not kept.
            pBillingRep.Visible = false;
            btnSumm.Visible = true;
            tblContent.Visible = true;
        }

    // Уборка предыдущих результатов
        if (tblContent.Rows.Count > 1)
            while (tblContent.Rows.Count > 1)
                tblContent.Rows.RemoveAt(tblContent.Rows.Count - 1);

    // Оформление панели
        HtmlTableRow htRow;
        HtmlTableCell htCell;

        // The two arrays are matched by position: each header label in lblArr gets the caption at
        // the same index in arrDef, followed by ":".
        String[] arrDef = { Resources.tiportal.AdminMonitor_HeaderCash,
                            Resources.tiportal.UserDefault_PriceTimeTab3,
                            Resources.tiportal.Rep_Balance,
                            Resources.tiportal.Rep_CurrencyText        };
        Label[] lblArr  = { lblPay, lblSumm, lblBal, lblUnit };
        for (int i = 0; i < arrDef.Length; i++)
            lblArr[i].Text = arrDef[i] + ":";

    // Оформление содержимого панели
        foreach (ListItem item in ddList.Items)
        {
            // Items with an empty value get no row, so the table holds one row per real group or
            // client, in list order. Summary relies on that order.
            if (item.Value != "")
            {
                htRow = new HtmlTableRow();
                Image imgAdmin = new Image();
                if (ddList == ddlUserGroup)
                {
                    imgAdmin.ImageUrl = "~/Images/group.gif";
                }
                else
                {
                    imgAdmin.ImageUrl = "~/Images/user.gif";
                }
                htCell = new HtmlTableCell();
                htCell.Width = "20px";
                htCell.Controls.Add(imgAdmin);
                htRow.Cells.Add(htCell);

                LinkButton lnkBtn = new LinkButton();
                // The button ID is the item's GUID, which stays unique when two items share a name.
                lnkBtn.ID = item.Value;
                lnkBtn.Text = item.Text;
                lnkBtn.CommandArgument = item.Value;
                // The handler is attached on every build. Because Page_Load rebuilds the table on
                // postback, the clicked button exists again with the same ID and its event can be
                // raised.
                lnkBtn.Click += new EventHandler(lnkBtn_Click);
                htCell = new HtmlTableCell();
                htCell.Align = "left";
                htCell.Controls.Add(lnkBtn);
                htRow.Cells.Add(htCell);

                tblContent.Rows.Add(htRow);
            }
        }
        // Saves the checkbox state on every list build, and Page_Load restores it on the next
        // first load. When the box is ticked, totals are added straight after the rows are built.
        TIPortal.TiUtil.WriteCookieXmlString(Response, "Bill", "cbCalcSumm", cbCalcSumm.Checked.ToString());
        if (cbCalcSumm.Checked)
            Summary();
}
    // Блок заполнения при Group и Client если ""
    // Частная функция наполнения списка пользователей
    private void FillUserListWithOutAllItem(string strGrGuid)
    {
        // Fills the client list for one group and then removes the entry whose text is the "all"
        // caption, so the list holds only selectable clients.
        TIPortal.GroupUI.FillUserList(ddlUser, strGrGuid);
        // Удаление пустого значения при получении данных из базы
        ListItem foundItem = ddlUser.Items.FindByText(Resources.tiportal.Form_AllText);
        if (foundItem != null)
        {
            ddlUser.Items.Remove(foundItem);
        }
    }

    protected void ddlUserGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The group's clients are shown by default. An empty group value switches back to the
        // group list, and the path becomes "" through FillLevelsGuid.
        DropDownList ddList = ddlUser;
        FillUserListWithOutAllItem(ddlUserGroup.SelectedValue);
        FillLevelsGuid(ddlUserGroup.SelectedValue);
        if (ddlUserGroup.SelectedValue == "")
            ddList = ddlUserGroup;
        FillPnlSummary(ddList);
        gvRepBilling.Visible = false; 
    }

    protected void ddlUser_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Postback data is loaded before Page_Load, so UserID already holds this new selection.
        // The path becomes the client's group GUID plus the client GUID.
        FillLevelsGuid(ddlUser.SelectedValue);
        FillPnlSummary(null);
        ShowRep();
    }
// работа с данными
    // Получение данных атрибутов клиента
    protected void GetClientValues(string strClient, double[] dArr)
    {
        // Adds one client's attribute values into dArr, which the caller must zero first because
        // the values accumulate. The casts need every attribute to be a boxed double.
        object[] objValues  = TIPortal.ClientUI.GetAttr(strClient, "User_Cash", "User_BillSumma",
                                                     "User_BillSummaTime", "User_BillBall");
        dArr[0] = dArr[0] + (double)objValues[0];
        // The charge column combines both billed amounts: with cash 10, BillSumma 3, BillSummaTime
        // 2 and BillBall 5, the slots grow by 10, 5 and 5.
        dArr[1] = dArr[1] + (double)objValues[1] + (double)objValues[2];
        dArr[2] = dArr[2] + (double)objValues[3];

    }

    // Оформление ячейки снятия
    protected void AddCellStyleLbTitle2(HtmlTableCell htCell)
    {
        // Cell style used only for the totals row that Summary appends.
        htCell.Style.Add("background-image", "url(/portal/Images/tab_lblue.gif)");
        htCell.Style.Add("background-color", "#D9ECF3");
        htCell.Style.Add("color", "#151C77");
        htCell.Style.Add("font-weight", "bold");
        htCell.Style.Add("text-align", strRight);
        htCell.Style.Add("white-space", "nowrap");
    }

    protected bool IsRootLevelGuid(string strGuid)
    {
        // The path counts as root when it is empty and the group list has a single entry. It also
        // counts as root when the GUID matches a group entry whose value is empty, which is how ""
        // resolves when the list has several entries.
        if (strGuid == "" && ddlUserGroup.Items.Count == 1)
            return true;
        ListItem tstItem = ddlUserGroup.Items.FindByValue(strGuid);
        if ((tstItem != null) && (tstItem.Value == ""))
            return true;
        return false;
    }

    protected void Summary()
    {
        ListItemCollection itemCol;
        // A totals row left by an earlier call is recognised by its ID and removed, so that
        // repeated calls do not stack totals rows.
        HtmlTableRow htRowDel = tblContent.Rows[tblContent.Rows.Count - 1];
        double[] dArrTemp = new double[3];
        double[] dArrSumm = new double[3];
        string strClientCurr = "";
        string strClientCurrTemp;
        string strSummID = "TRSumm";
        bool alt = false;
        bool bCurr = true;
        int iRow = 0;

    // Убираем строку суммарного результата для перезаписи
        if (htRowDel.ID == strSummID)
            tblContent.Rows.Remove(htRowDel);

    // Обнуляем массив суммарных данных
        for (int i = 0; i < dArrSumm.Length; i++)
            dArrSumm.SetValue(0, i);

        // Проверка входит ли пользователь на нулевой уровень
        if (IsRootLevelGuid(GetLastLevelGuid()))
            itemCol = ddlUserGroup.Items;
        else
            itemCol = ddlUser.Items;

        // iRow maps a list index to a table row, where row 0 is the header. When the first list
        // entry has an empty value and is skipped, the item at index k already sits at row k.
        // Otherwise the index is one behind its row and iRow is incremented, for example client
        // index 0 goes to row 1.
        for (int ItIndex = 0; ItIndex < itemCol.Count; ItIndex++)
        {
            // Keeps the previous row's currency so that a change can be detected after this row is
            // processed.
            strClientCurrTemp = strClientCurr;
            if (itemCol[ItIndex].Value != "")
            {
                iRow = ItIndex;
            // Обнуляем массив данных строки
                for (int i = 0; i < dArrTemp.Length; i++)
                    dArrTemp.SetValue(0, i);
                if (itemCol == ddlUserGroup.Items)
                {
                // Добавляем проверку без Все
                    ListItemCollection grClients;
                    bool bGroupCurr = true;
                    // A group row sums the figures of all clients in the group, using the group's
                    // client list without the "all" entry.
                    grClients = TIPortal.GroupUI.GetUserList(itemCol[ItIndex].Value);
                    ListItem foundItem = grClients.FindByText(Resources.tiportal.Form_AllText);
                    if (foundItem != null)
                    {
                        grClients.Remove(foundItem);
                    }
                // Обработка результата принадлежности валюте клиентов
                    for (int i = 0; i < grClients.Count; i++)
                    {
                        if (bGroupCurr)
                        {
                            string strGroupCurrTemp = strClientCurr;
                            // The first client sets the row's currency, and each later client must
                            // match the client before it.
                            strClientCurr = (string)TIPortal.ClientUI.GetAttr(grClients[i].Value, "User_Currency");
                        // Вывод сообщения о наличии различной валюты
                            if (i > 0 && strClientCurr != strGroupCurrTemp)
                            {
                                // Mixed currencies cannot be summed. The row shows the
                                // varied-currency text with blank amounts and the loop stops. For
                                // clients in RUB, RUB and USD, the mismatch at the third client
                                // clears the figures already added.
                                strClientCurr = Resources.tiportal.AdminBilling_VariedCurr;
                                for (int j = 0; j < dArrTemp.Length; j++)
                                    dArrTemp.SetValue(0, j);
                                bGroupCurr = false;
                                break;
                            }
                            GetClientValues(grClients[i].Value, dArrTemp);
                        }
                    }   // Конец тела цикла
                    // With a single group entry there is no skipped empty entry, so the group at
                    // index 0 sits at table row 1.
                    if (ddlUserGroup.Items.Count == 1)
                        iRow++;
                }
                else
                {
                    // Client rows take their figures and currency directly. The index is always
                    // one behind the row, because the "all" entry was removed from this list.
                    GetClientValues(itemCol[ItIndex].Value, dArrTemp);
                    strClientCurr = (string)TIPortal.ClientUI.GetAttr(itemCol[ItIndex].Value, "User_Currency");
                    iRow++;
                }
                // Once any row from the second one on has a currency different from the row before
                // it, accumulation stops and no totals row is added. For example, RUB followed by
                // USD clears bCurr.
                if (bCurr && iRow > 1 && strClientCurr != strClientCurrTemp)
                    bCurr = false;
                // Alternate shading: the first data row is left plain, the second is shaded, and
                // so on.
                if (alt)
                {
                    tblContent.Rows[iRow].BgColor = "#F7ECEA";
                    alt = false;
                }
                else
                    alt = true;
                int iCellIndex = 0;
                // Adds the three figures at cell indexes 2, 3 and 4. A zero value leaves its cell
                // empty rather than showing "0.00".
                for (int i = 0; i < 3; i++)
                {
                    iCellIndex = i + iColSpan;
                    tblContent.Rows[iRow].Cells.Add(new HtmlTableCell());
                    tblContent.Rows[iRow].Cells[iCellIndex].Align = strRight;
                    if (dArrTemp[i] != 0)
                        tblContent.Rows[iRow].Cells[iCellIndex].InnerText = dArrTemp[i].ToString(strFF2);
                }

                // After the loop iCellIndex is 4, so the currency goes into cell 5, the last
                // column.
                tblContent.Rows[iRow].Cells.Add(new HtmlTableCell());
                tblContent.Rows[iRow].Cells[iCellIndex + 1].Align = strRight;
                tblContent.Rows[iRow].Cells[iCellIndex + 1].InnerText = strClientCurr;

            // Подсчет суммарных результатов
                if (bCurr)
                {
                    for (int i = 0; i < dArrSumm.Length; i++)
                    {
                        dArrSumm[i] = dArrSumm[i] + dArrTemp[i];
                    }
                }
            }
        }
        // The totals row is added only when all currencies matched and the last data row is at
        // index 2 or higher, that is, when there are at least two rows.
        if (bCurr && iRow > 1)
        {
        // Добавляем строку суммарных результатов
            HtmlTableRow htRow = new HtmlTableRow();
            HtmlTableCell htCell = new HtmlTableCell();
            // The caption spans the icon and link columns so that the sums line up under the
            // per-row figures. The last cell stays empty, under the currency column.
            htCell.ColSpan = iColSpan;
            AddCellStyleLbTitle2(htCell);
            htCell.InnerText = Resources.tiportal.Rep_SummaryCapText + ":";
            htRow.Cells.Add(htCell);

        // Добавляем ячейки к элементу tr
            for (int i = 0; i < dArrSumm.Length; i++)
            {
                htCell = new HtmlTableCell();
                AddCellStyleLbTitle2(htCell);
                if (dArrSumm[i] != 0)
                    htCell.InnerText = dArrSumm[i].ToString(strFF2);
                htRow.Cells.Add(htCell);
            }

            htCell = new HtmlTableCell();
            AddCellStyleLbTitle2(htCell);
            htRow.Cells.Add(htCell);
            // This ID lets the next Summary call find and remove the row.
            htRow.ID = strSummID;
            tblContent.Rows.Add(htRow);
        }

    }
    // Обработка события расчета
    protected void btnSumm_Click(object sender, EventArgs e)
    {
        // With the box ticked, Page_Load's rebuild has already added the totals.
        if (!cbCalcSumm.Checked)
            Summary();
    }
    // Обработка события возвращения на верхний уровень
    protected void lbtnGoUpLevel_Click(object sender, EventArgs e)
    {
        // Pops one level off the path. From "{G}{C}" the target is "{G}", and from "{G}" it is "",
        // the root.
        string strGuid = GetUpLevelGuid();
        // The group list is moved to the parent only when it has more than one entry.
        if (ddlUserGroup.Items.Count > 1)
            ddlUserGroup.SelectedValue = strGuid;
        FillUserListWithOutAllItem(strGuid);
        // A root target shows the group list. A target found among the groups shows that group's
        // clients.
        if (IsRootLevelGuid(strGuid))
        {
            FillPnlSummary(ddlUserGroup);
            return;
        }
        ListItem tstItem = ddlUserGroup.Items.FindByValue(strGuid);
        if (tstItem != null)
        {
            FillUserListWithOutAllItem(strGuid);
            FillPnlSummary(ddlUser);
            return;
        }
    }
// Формирование отчета
    // Настройка заголовка описаний колонок таблицы
    protected void gvRepBilling_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // The Work view formats four columns: date, status icon, time and status text.
        if (hfRepType.Value == "Work")
        {
            if (e.Row.RowType == DataControlRowType.Header)
            {
                e.Row.Cells[0].Text = Resources.tiportal.Rep_DateTitle;
                Image imUser = new Image();
                imUser.ImageUrl = "~/Images/user.gif";
                e.Row.Cells[1].Controls.Add(imUser);
                e.Row.Cells[2].Text = Resources.tiportal.Rep_TimeTitle;
                e.Row.Cells[3].Text = Resources.tiportal.Rep_Event;
                return;
            }
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                try
                {
                    // Only rows where WorkXmlBuild added a Date element have this field. On other
                    // rows Eval throws and the catch leaves the cell empty, so the date appears
                    // only when the day changes.
                    string strEvTime = (string)DataBinder.Eval(e.Row.DataItem, "Date");
                    Label lbEvDate = new Label();
                    lbEvDate.ForeColor = System.Drawing.Color.Navy;
                    lbEvDate.Text = strEvTime;
                    e.Row.Cells[0].Controls.Add(lbEvDate);
                }
                catch { }

                Image imUserActive = new Image();
                // A value of "0" is shown as inactive and anything else as active.
                string strUserActive = (string)DataBinder.Eval(e.Row.DataItem, "UserLog_Active");
                Label lbUserActive = new Label();
                lbUserActive.Font.Bold = true;
                if (strUserActive == "0")
                {
                    imUserActive.ImageUrl = "~/Images/user_inactive.gif";
                    lbUserActive.ForeColor = System.Drawing.Color.Gray;
                    lbUserActive.Text = Resources.tiportal.Rep_InactiveText;
                }
                else
                {
                    imUserActive.ImageUrl = "~/Images/user_active.gif";
                    lbUserActive.ForeColor = System.Drawing.Color.Green;
                    lbUserActive.Text = Resources.tiportal.Rep_ActiveText;
                }
                e.Row.Cells[1].Controls.Add(imUserActive);                
                Label lbUserActiveTi = new Label();
                string strUserActiveTi = (string)DataBinder.Eval(e.Row.DataItem, "UserLog_Time");
                // Shows the time text from its tenth character on. WorkXmlBuild uses the first
                // eight characters as the day key.
                lbUserActiveTi.Text = strUserActiveTi.Substring(9);
                e.Row.Cells[2].Controls.Add(lbUserActiveTi);
                e.Row.Cells[3].Controls.Add(lbUserActive);

                return;
            }
        }
        else
        {
            // The All and Pay views fill ten columns: event icon, status, time, event, balance,
            // payment, traffic, traffic cost, time cost and comment.
            if (e.Row.RowType == DataControlRowType.Header)
            {
        // Добавление иконок в заголовок таблицы
                Image imEvent = new Image();
                imEvent.ImageUrl = "~/Images/event.gif";
                e.Row.Cells[0].Controls.Add(imEvent);
                Image imUser = new Image();
                imUser.ImageUrl = "~/Images/user.gif";
                e.Row.Cells[1].Controls.Add(imUser);
        // Добавление текстового описания столбца
                e.Row.Cells[2].Text = Resources.tiportal.Rep_TimeTitle;
                e.Row.Cells[3].Text = Resources.tiportal.Rep_Event;
                e.Row.Cells[4].Text = Resources.tiportal.Rep_Balance;
                e.Row.Cells[5].Text = Resources.tiportal.Rep_Pay;
                e.Row.Cells[6].Text = Resources.tiportal.Rep_Trafic;
                e.Row.Cells[7].Text = Resources.tiportal.Rep_TrafCost;
                e.Row.Cells[8].Text = Resources.tiportal.Rep_TimeCost;
                e.Row.Cells[9].Text = Resources.tiportal.Rep_Comment;
                return;
            }
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
        // Вывод или скрытие некоторых типов строк в зависимости от выбранного отчета
                string strEvType = (string)DataBinder.Eval(e.Row.DataItem, "EventType");
                // Event type drives both row filtering and formatting. int.Parse throws when the
                // field is not an integer.
                int iEvType = int.Parse(strEvType);
        // Платежи
                if (hfRepType.Value == "Pay" && (iEvType != 2 && iEvType != 6))
                {
                    e.Row.Visible = false;
                    return;
                }
        // Все и Работа
                if (hfRepType.Value == "All" || hfRepType.Value == "Work")
                {
                    // In this branch, rows of type 9 are hidden in the All view.
                    if (iEvType == 9)
                    {
                        e.Row.Visible = false;
                        return;
                    }
                }
        // Вывод иконок в ячейки
                Image imEvent = new Image();
                string strUserActive = (string)DataBinder.Eval(e.Row.DataItem, "UserLog_BillState");
                int iUserActive = int.Parse(strUserActive);
                // Default icon, kept for event types that the switch below does not set. For such
                // types the event label stays empty.
                imEvent.ImageUrl = "~/Images/bill_ev.gif";

        // Установка событий в зависимости от типов и записывание ToolTip
                Label lbEvent = new Label();
                lbEvent.Font.Bold = true;
                // Each known event type sets a tooltip, an icon and a coloured label. Types 3 and
                // 5 also choose their text from a second field.
                switch (iEvType)
                {
                    case 1:
                        imEvent.ToolTip = Resources.tiportal.Rep_EventTypeInfo1;
                        imEvent.ImageUrl = "~/Images/b_stop.gif";
                        lbEvent.ForeColor = System.Drawing.Color.Red;
                        lbEvent.Text = Resources.tiportal.Rep_EventTypeInfo1;
                        break;
                    case 2:
                        imEvent.ToolTip = Resources.tiportal.Rep_EventTypeInfo2;
                        imEvent.ImageUrl = "~/Images/b_play.gif";
                        lbEvent.ForeColor = System.Drawing.Color.Green;
                        lbEvent.Text = Resources.tiportal.Rep_EventTypeInfo2;
                        break;
                    case 3:
                        imEvent.ToolTip = Resources.tiportal.Rep_EventTypeInfo3;
                        // Type 3 takes its icon and text from the billing state: 0 is stopped, 1
                        // is paused and 2 is running. Any other state keeps only the tooltip and
                        // the default icon.
                        switch (iUserActive)
                        {
                            case 0:
                                imEvent.ImageUrl = "~/Images/b_stop.gif";
                                lbEvent.ForeColor = System.Drawing.Color.Red;
                                lbEvent.Text = Resources.tiportal.Rep_BillStateInfo0;
                                break;
                            case 1:
                                imEvent.ImageUrl = "~/Images/b_pause.gif";
                                lbEvent.ForeColor = System.Drawing.Color.Red;
                                lbEvent.Text = Resources.tiportal.Rep_BillStateInfo1;
                                break;
                            case 2:
                                imEvent.ImageUrl = "~/Images/b_play.gif";
                                lbEvent.ForeColor = System.Drawing.Color.Green;
                                lbEvent.Text = Resources.tiportal.Rep_BillStateInfo2;
                                break;
                        }
                        break;
                    case 4:
                        imEvent.ToolTip = Resources.tiportal.Rep_EventTypeInfo4;
                        imEvent.ImageUrl = "~/Images/b_tarif.gif";
                        lbEvent.ForeColor = System.Drawing.Color.Navy;
                        lbEvent.Text = Resources.tiportal.Rep_EventTypeInfo4;
                        break;
                    case 5:
                        imEvent.ToolTip = Resources.tiportal.Rep_EventTypeInfo5;
                        imEvent.ImageUrl = "~/Images/bill_ev.gif";
                        string strBlockReas = (string)DataBinder.Eval(e.Row.DataItem, "UserLog_BlockReason");
                        int iBlockReas = int.Parse(strBlockReas);

                        // Block reasons 0 to 10 each have their own text. Reason 0 is green,
                        // reason 5 is gray and the rest are red. An unknown reason leaves the
                        // label empty.
                        switch (iBlockReas)
                        {
                            case 0:
                                lbEvent.ForeColor = System.Drawing.Color.Green;
                                lbEvent.Text = Resources.tiportal.UserDefault_BlockReasonInfo0;
                                break;
                            case 1:
                                lbEvent.ForeColor = System.Drawing.Color.Red;
                                lbEvent.Text = Resources.tiportal.UserDefault_BlockReasonInfo1;
                                break;
                            case 2:
                                lbEvent.ForeColor = System.Drawing.Color.Red;
                                lbEvent.Text = Resources.tiportal.UserDefault_BlockReasonInfo2;
                                break;
                            case 3:
                                lbEvent.ForeColor = System.Drawing.Color.Red;
                                lbEvent.Text = Resources.tiportal.UserDefault_BlockReasonInfo3;
                                break;
                            case 4:
                                lbEvent.ForeColor = System.Drawing.Color.Red;
                                lbEvent.Text = Resources.tiportal.UserDefault_BlockReasonInfo4;
                                break;
                            case 5:
                                lbEvent.ForeColor = System.Drawing.Color.Gray;
                                lbEvent.Text = Resources.tiportal.UserDefault_BlockReasonInfo5;
                                break;
                            case 6:
                                lbEvent.ForeColor = System.Drawing.Color.Red;
                                lbEvent.Text = Resources.tiportal.UserDefault_BlockReasonInfo6;
                                break;
                            case 7:
                                lbEvent.ForeColor = System.Drawing.Color.Red;
                                lbEvent.Text = Resources.tiportal.UserDefault_BlockReasonInfo7;
                                break;
                            case 8:
                                lbEvent.ForeColor = System.Drawing.Color.Red;
                                lbEvent.Text = Resources.tiportal.UserDefault_BlockReasonInfo8;
                                break;
                            case 9:
                                lbEvent.ForeColor = System.Drawing.Color.Red;
                                lbEvent.Text = Resources.tiportal.UserDefault_BlockReasonInfo9;
                                break;
                            case 10:
                                lbEvent.ForeColor = System.Drawing.Color.Red;
                                lbEvent.Text = Resources.tiportal.UserDefault_BlockReasonInfo10;
                                break;
                        }                        
                        break;
                    case 6:
                        imEvent.ToolTip = Resources.tiportal.Rep_EventTypeInfo6;
                        imEvent.ImageUrl = "~/Images/b_cash.gif";
                        string strUserNCash= (string)DataBinder.Eval(e.Row.DataItem, "UserLog_NewCash");
                        double dbUserNCash = Double.Parse(strUserNCash);
                        // A positive new cash value is green. Zero and negative values are red.
                        if (dbUserNCash > 0)
                        {
                            lbEvent.ForeColor = System.Drawing.Color.Green;
                        }
                        else
                        {
                            lbEvent.ForeColor = System.Drawing.Color.Red;
                        }
                        lbEvent.Text = Resources.tiportal.Rep_EventTypeInfo6;
                        // Only the All view appends the amount and currency to the label, since
                        // the Pay view shows that amount in the payment column instead.
                        if (hfRepType.Value == "All")
                            lbEvent.Text = lbEvent.Text + ": " + dbUserNCash.ToString(Resources.tiportal.CurFormatString) + " " + UserCurr;
                        break;
                    case 7:
                        imEvent.ToolTip = Resources.tiportal.Rep_EventTypeInfo7;
                        imEvent.ImageUrl = "~/Images/b_credit.gif";
                        lbEvent.ForeColor = System.Drawing.Color.Red;
                        lbEvent.Text = Resources.tiportal.Rep_EventTypeInfo7;
                        break;
                    case 8:
                        imEvent.ToolTip = Resources.tiportal.Rep_EventTypeInfo8;
                        imEvent.ImageUrl = "~/Images/b_clock.gif";
                        lbEvent.ForeColor = System.Drawing.Color.Navy;
                        lbEvent.Text = Resources.tiportal.Rep_EventTypeInfo8;

                                // Both optional dates are read in separate try blocks, so one that
                                // is missing does not drop the other. The label text holds raw
                                // HTML, which a Label renders as markup.
                                try
                                {
                                    string strTimeData1 = (string)DataBinder.Eval(e.Row.DataItem, "UserLog_Date1");
                                    lbEvent.Text = lbEvent.Text + "<font size='-2' color='navy'><br/>" + "От - " + strTimeData1 + "</font>";
                                }
                                catch { }

                                try
                                {
                                    string strTimeData2 = (string)DataBinder.Eval(e.Row.DataItem, "UserLog_Date2");
                                    lbEvent.Text = lbEvent.Text + "<font size='-2' color='navy'><br/>" + "До - " + strTimeData2 + "</font>";
                                }
                                catch { }
                        break;
                }
                // Column 0 gets the event icon and column 3 gets the event label.
                e.Row.Cells[0].Controls.Add(imEvent);
       // Статус
                Image imUserActive = new Image();
                string strUserActiveState = (string)DataBinder.Eval(e.Row.DataItem, "UserLog_Active");
                if (strUserActiveState == "0")
                {
                    imUserActive.ImageUrl = "~/Images/user_inactive.gif";
                }
                else
                {
                    imUserActive.ImageUrl = "~/Images/user_active.gif";
                }
                e.Row.Cells[1].Controls.Add(imUserActive);
        // Время
                Label lbUserActiveTi = new Label();
                lbUserActiveTi.Text = (string)DataBinder.Eval(e.Row.DataItem, "UserLog_Time");
                e.Row.Cells[2].Controls.Add(lbUserActiveTi);
        // Тип события
                e.Row.Cells[3].Controls.Add(lbEvent);
        // Тариф
                string strTarif = (string)DataBinder.Eval(e.Row.DataItem, "Id");
                // Tariff details are added under the event text when the row's Id is "0" or the
                // event type is 2 or 4. They list the bill type, the traffic price, the excluded
                // megabytes and the time price, in a smaller font.
                if (strTarif == "0" || iEvType == 2 || iEvType == 4)
                {
                    Label lbTarN = new Label();
                    lbTarN.ForeColor = System.Drawing.Color.Navy;
                    lbTarN.Text = Resources.tiportal.UserDefault_TarifBillType + " - ";
                    string strTarBType = (string)DataBinder.Eval(e.Row.DataItem, "UserLog_BillType");
                    switch (strTarBType)
                    {
                        case "0":
                            lbTarN.Text = lbTarN.Text + Resources.tiportal.UserDefault_TarifBillTypeInfo0;
                            break;
                        case "1":
                            lbTarN.Text = lbTarN.Text + Resources.tiportal.UserDefault_TarifBillTypeInfo1;
                            break;
                        case "2":
                            lbTarN.Text = lbTarN.Text + Resources.tiportal.UserDefault_TarifBillTypeInfo2;
                            break;
                        case "3":
                            lbTarN.Text = lbTarN.Text + Resources.tiportal.UserDefault_TarifBillTypeInfo3;
                            break;
                    }
                    lbTarN.Text = lbTarN.Text + "<br/>" + Resources.tiportal.Rep_TarPerTraff + " - ";

                    string strTarPrc = (string)DataBinder.Eval(e.Row.DataItem, "UserLog_Price");
                    double dbTarPrc = Double.Parse(strTarPrc);
                    lbTarN.Text = lbTarN.Text + dbTarPrc.ToString(Resources.tiportal.CurFormatString) +
                        " " + UserCurr;

                    lbTarN.Text = lbTarN.Text + "<br/>" + Resources.tiportal.UserDefault_TarExTitle + " - ";
                    string strTarMb = (string)DataBinder.Eval(e.Row.DataItem, "UserLog_TrafExclude");
                    lbTarN.Text = lbTarN.Text + strTarMb + " " + Resources.tiportal.Tarif_Mb;

                    lbTarN.Text = lbTarN.Text + "<br/>" + Resources.tiportal.UserDefault_PriceTimeTitle + " - ";
                    string strTarPriceTime = (string)DataBinder.Eval(e.Row.DataItem, "UserLog_PriceTime");
                    Double dbTarPriceTime = Double.Parse(strTarPriceTime);
                    lbTarN.Text = lbTarN.Text + dbTarPriceTime.ToString(Resources.tiportal.CurFormatString) +
                        " " + UserCurr;

                    // The whole tariff block is wrapped in one small-font element and added after
                    // the event label in the same cell.
                    lbTarN.Text = "<font size='-2'><br/>" + lbTarN.Text + "</font>";
                    e.Row.Cells[3].Controls.Add(lbTarN);
                }
    // Баланс
                Label lbBal = new Label();
                string strBall = (string)DataBinder.Eval(e.Row.DataItem, "UserLog_BillBall");
                double dbBall = Double.Parse(strBall);
                // A positive balance is green, while zero and negative balances are red.
                if (dbBall > 0)
                {
                    lbBal.ForeColor = System.Drawing.Color.Green;
                }
                else
                {
                    lbBal.ForeColor = System.Drawing.Color.Red;
                }
                lbBal.Text = dbBall.ToString(Resources.tiportal.CurFormatString) + " " + UserCurr;
                e.Row.Cells[4].Controls.Add(lbBal);

    // Сумма платежа
                Label lbPay = new Label();
                string strPay = (string)DataBinder.Eval(e.Row.DataItem, "UserLog_Cash");
                double dbPay = Double.Parse(strPay);
                lbPay.Text = dbPay.ToString(Resources.tiportal.CurFormatString) + " " + UserCurr;
                // Types 2 and 6 are shown as payments in green, and all other types are shown in
                // gray.
                if (iEvType == 2 || iEvType == 6)
                {
                    lbPay.ForeColor = System.Drawing.Color.Green;
                    if (hfRepType.Value == "Pay")
                    {
                        // In the Pay view a type 6 row shows its new cash value instead of
                        // UserLog_Cash, and the value is red when it is negative.
                        if (iEvType == 6)
                        {
                            string strNewCash = (string)DataBinder.Eval(e.Row.DataItem, "UserLog_NewCash");
                            double dbNewCash = Double.Parse(strNewCash);
                            lbPay.Text = dbNewCash.ToString(Resources.tiportal.CurFormatString) + " " + UserCurr;
                            if (dbNewCash < 0)
                            {
                                lbPay.ForeColor = System.Drawing.Color.Red;
                            }
                        }
                        // A negative UserLog_Cash also turns the label red, even on a type 6 row
                        // whose text shows the new cash value.
                        if (dbPay < 0)
                        {
                            lbPay.ForeColor = System.Drawing.Color.Red;
                        }
                    }
                    lbPay.Text = "<font size='-1'>" + lbPay.Text + "</font>";
                }
                else
                {
                    lbPay.ForeColor = System.Drawing.Color.Gray;
                }
                e.Row.Cells[5].Controls.Add(lbPay);

        // Стоимость трафика
                Label lbPriceTraf = new Label();
                string strPriceTraf = (string)DataBinder.Eval(e.Row.DataItem, "UserLog_Price");
                Double dbPriceTraf = Double.Parse(strPriceTraf);
                lbPriceTraf.Text = dbPriceTraf.ToString(Resources.tiportal.CurFormatString) + " " + UserCurr;
                e.Row.Cells[7].Controls.Add(lbPriceTraf);
        // Стоимость времени
                Label lbPriceTime = new Label();
                string strPriceTime = (string)DataBinder.Eval(e.Row.DataItem, "UserLog_PriceTime");
                Double dbPriceTime = Double.Parse(strPriceTime);
                // Time cost is shown only when it is above zero, so zero-cost rows leave cell 8
                // empty.
                if (dbPriceTime > 0)
                {
                    lbPriceTime.Text = dbPriceTime.ToString(Resources.tiportal.CurFormatString) + " " + UserCurr;
                    e.Row.Cells[8].Controls.Add(lbPriceTime);
                }
        // Комментарий
                Label lbNote = new Label();
                string strNote = (string)DataBinder.Eval(e.Row.DataItem, "UserLog_AdminNote");
                // Only notes that start with "!" are shown, without that first character: "!late"
                // is shown as "late".
                if (strNote.StartsWith("!"))
                {
                    lbNote.Text = strNote.Substring(1);
                    e.Row.Cells[9].Controls.Add(lbNote);
                }
            }
        }
    }
// Работа с отчетом
    private void ShowRep()
    {
        // A client link or the client list reaches here without a validated button, so the report
        // is built only for dates the validators accept.
        Validate();
        if (!IsValid)
        {
            pBillingRep.Visible = false;
            return;
        }
        string strXmlData;
        // Each view sets paging and column visibility, then wraps the caption in a header row
        // whose colspan matches the number of visible columns: 10 for All, 5 for Pay and 4 for
        // Work. When hfRepType matches none of the three, nothing here changes.
        if (hfRepType.Value == "All")
        {
            gvRepBilling.AllowPaging = true;
            int[] iColNums = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
            foreach (int iColNum in iColNums)
            {
                gvRepBilling.Columns[iColNum].Visible = true;
            }
            gvRepBilling.Caption = Resources.tiportal.Form_btnAllTitle + " " + txbFDateStart.Text + " - " + txbFDateEnd.Text;
            gvRepBilling.Caption = "<tr><td colspan='10' class='lgtitle'>" + gvRepBilling.Caption + "</td></tr>";
        }
        else if (hfRepType.Value == "Pay")
        {
            // The Pay view turns paging off, so all payment rows are shown on one page.
            gvRepBilling.AllowPaging = false;
            int[] iColInv = { 0, 1, 6, 7, 8 };
            foreach (int iColNum in iColInv)
            {
                gvRepBilling.Columns[iColNum].Visible = false;
            }
            int[] iColVis = { 2, 3, 4, 5, 9};
            foreach (int iColNum in iColVis)
            {
                gvRepBilling.Columns[iColNum].Visible = true;
            }
            gvRepBilling.Caption = Resources.tiportal.Form_btnPayTitle + " " + txbFDateStart.Text + " - " + txbFDateEnd.Text;
            gvRepBilling.Caption = "<tr><td colspan='5' class='lgtitle'>" + gvRepBilling.Caption + "</td></tr>";
        }
        else if (hfRepType.Value == "Work")
        {
            // The Work view keeps only the date, status, time and event columns.
            gvRepBilling.AllowPaging = true;
            int[] iColInv = { 4, 5, 6, 7, 8, 9 };
            foreach (int iColNum in iColInv)
            {
                gvRepBilling.Columns[iColNum].Visible = false;
            }
            int[] iColVis = { 0, 1, 2, 3 };
            foreach (int iColNum in iColVis)
            {
                gvRepBilling.Columns[iColNum].Visible = true;
            }
            gvRepBilling.Caption = Resources.tiportal.Form_btnWorkTitle + " " + txbFDateStart.Text + " - " + txbFDateEnd.Text;
            gvRepBilling.Caption = "<tr><td colspan='4' class='lgtitle'>" + gvRepBilling.Caption + "</td></tr>";
        }

        // The date texts are parsed with the current culture, the same one used to write the
        // defaults, and are converted to OLE Automation dates for the service call.
        strXmlData = (string)Serv.APIReadLogXML2(APILogType.logBilling, DateTime.Parse(txbFDateStart.Text).ToOADate(), DateTime.Parse(txbFDateEnd.Text).ToOADate(), UserID, 1);
        // Разрезаем xml  заголовок убирается 20 символов, корневой элемент убирается 18
        if (hfRepType.Value == "Work")
            dsRepBilling.Data = WorkXmlBuild(strXmlData);
        else
            dsRepBilling.Data = strXmlData.Substring(38);

        // Element 28 of the returned state array is read as the currency. This must happen before
        // DataBind, because the row handler appends UserCurr to every amount.
        Object[] objUserState = (Object[]) Serv.APIGetUserState(UserID);
        UserCurr = (string)objUserState[28];
        dsRepBilling.DataBind();
        gvRepBilling.DataBind();
        gvRepBilling.Visible = true;
    }
    
    // Построение xml для work отчета
    private static string WorkXmlBuild(string BillXmlData)
    {
        // открываем xml данные
        XmlDocument xDocData = new XmlDocument();
        // With no resolver, LoadXml does not fetch external resources referenced by the data.
        xDocData.XmlResolver = null;
        xDocData.LoadXml(BillXmlData);
        // открываем данные каждой строки
        XmlNodeList xnList = xDocData.GetElementsByTagName("Row");
        // При пустом подключении
        if (xnList.Count < 1)
        {
            // An empty log is returned the same way ShowRep handles non-Work data.
            return BillXmlData.Substring(38);
        }
        // новый документ для рабочих данных
        XmlDocument xDocWork = new XmlDocument();
        //Создали корень
        xDocWork.LoadXml("<Root/>");
        // Перенос первого
        XmlNode xNode = xDocWork.ImportNode(xnList.Item(0), true);
        // Создаем Элемент
        XmlElement xElement = xDocWork.CreateElement("Date");
        // Добавляем текст
        xElement.InnerText = xnList.Item(0).SelectSingleNode("UserLog_Time").InnerText.Substring(0, 8);
        // Добавляем дату к первому элементу
        xNode.AppendChild(xElement);
        // Добавляем первый
        xDocWork.DocumentElement.AppendChild(xNode);

        // Читаем остальные данные если подключения разные то добавляем
        for (int iNum = 1; iNum < xnList.Count; iNum++)
        {
            // A source row is kept only when its UserLog_Active value differs from the source row
            // just before it, which may have been dropped. For values 1, 1, 0, 0, 1 the rows at
            // positions 0, 2 and 4 are kept, and the first row is always kept with its Date.
            if (xnList.Item(iNum).SelectSingleNode("UserLog_Active").InnerText != xnList.Item(iNum - 1).SelectSingleNode("UserLog_Active").InnerText)
            {
                // Перенос узла в работу
                xNode = xDocWork.ImportNode(xnList.Item(iNum), true);
                // Вставляем описание день если менялся день
                // The day is compared with the last row kept: it may have changed on a dropped row.
                if (xnList.Item(iNum).SelectSingleNode("UserLog_Time").InnerText.Substring(0, 8) != xDocWork.DocumentElement.LastChild.SelectSingleNode("UserLog_Time").InnerText.Substring(0, 8))
                {
                    // Создаем Элемент
                    xElement = xDocWork.CreateElement("Date");
                    // Добавляем текст
                    xElement.InnerText = xnList.Item(iNum).SelectSingleNode("UserLog_Time").InnerText.Substring(0, 8);
                    // Добавляем дату к элементу
                    xNode.AppendChild(xElement);
                }
                // Добавление в документ
                xDocWork.DocumentElement.AppendChild(xNode);
            }
        }
        // Returns the new root with the kept rows. Only rows that start a new day carry a Date
        // child, which the Work row handler shows.
        return xDocWork.InnerXml;
    }

// Обработка событий выбора типов отчета
    protected void btnAllShow_Click(object sender, EventArgs e)
    {
        // This button validates before the handler runs, so IsValid is already set. The report
        // starts on page 0, and the path is rebuilt from the selected client before the table is
        // hidden.
        if (this.Page.IsValid)
        {
            hfRepType.Value = "All";
            pBillingRep.Visible = true;
            // A new report always starts on the first page, because the earlier page index may be
            // out of range for the new data.
            gvRepBilling.PageIndex = 0;
            // The path becomes the selected client's group GUID followed by the client's own GUID.
            FillLevelsGuid(ddlUser.SelectedValue);
            FillPnlSummary(null);
            ShowRep();
        }
        else
        {
            pBillingRep.Visible = false;
        }
    }

    /// <summary>
    /// Paging keeps the current hfRepType. Validate runs explicitly, because reading Page.IsValid
    /// before any validation has run throws.
    /// </summary>
    protected void gvRepBilling_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        this.Validate();
        if (this.Page.IsValid)
        {
            pBillingRep.Visible = true;
            gvRepBilling.PageIndex = e.NewPageIndex;
            FillPnlSummary(null);
            ShowRep();
        }
        else
        {
            pBillingRep.Visible = false;
        }
    }



    /// <summary>
    /// Same steps as the All button, but for the payments view, which has no paging.
    /// </summary>
    protected void btnPayShow_Click(object sender, EventArgs e)
    {
        if (this.Page.IsValid)
        {
            hfRepType.Value = "Pay";
            pBillingRep.Visible = true;
            gvRepBilling.PageIndex = 0;
            FillLevelsGuid(ddlUser.SelectedValue);
            FillPnlSummary(null);
            ShowRep();
        }
        else
        {
            pBillingRep.Visible = false;
        }
    }

    /// <summary>
    /// Same steps as the All button, but for the Work view, which ShowRep reduces to status changes
    /// with WorkXmlBuild.
    /// </summary>
    protected void btnWorkShow_Click(object sender, EventArgs e)
    {
        if (this.Page.IsValid)
        {
            hfRepType.Value = "Work";
            pBillingRep.Visible = true;
            gvRepBilling.PageIndex = 0;
            FillLevelsGuid(ddlUser.SelectedValue);
            FillPnlSummary(null);
            ShowRep();
        }
        else
        {
            pBillingRep.Visible = false;
        }
    }
}
