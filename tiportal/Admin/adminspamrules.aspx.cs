using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls; 

using tiantispam; 

public partial class Admin_spamrules : System.Web.UI.Page
{

    /// <summary>
    /// Fetched again on every request, because page fields do not survive postbacks.
    /// </summary>
    private TrafInsp.ITrafInspAdmin Serv =
    TrafInsp.TIIdentity.Current.TIService();
    //интерфейс плагина
    private ITIAntiSpamController Plgn; 

    private string strGoodUrl = "~/Images/allow_rule.gif";
    private string strUnDefUrl = "~/Images/excl.gif";
    private string strBadUrl = "~/Images/block_rule.gif";
                      

    //запоминает действие, совершенное над репутацией
    private enum UCmd {Select, Edit, Delete};
    /// <summary>
    /// Plain field, not kept in view state. gvLst_RowCommand sets it and gvLst_SelectedIndexChanged
    /// reads it within the same postback, because the grid raises RowCommand first. On any other
    /// request it holds its default, Select.
    /// </summary>
    private UCmd SelCmd;

    protected void Page_Load(object sender, EventArgs e)
    {
        Master.Page.Title = 
            TIPortal.PageUI.GetCaption(Resources.tiportal.
                                       MasterMenu_AdminSpamLetters);

        if (TIPortal.TI.IsAdmin())
        {
            try
            {
                // The plugin interface is taken on every request for the same reason as Serv. If
                // this fails, the list and its buttons are hidden, and no handler should rely on
                // Plgn afterwards.
                Plgn = (ITIAntiSpamController)Serv.APIGetPluginIntf(7);
            }
            catch (Exception ex) 
            {
                SetInfo(ex.Message);
                gvLst.Visible = false;
                btnAddRule.Visible = false;
                btnUpRule.Visible = false;
                btnDownRule.Visible = false;
                return;
            }

            if (!IsPostBack)
            {
                // hfNewRule is "1" while the form holds a new rule and "0" while it edits the
                // selected one. Being a hidden field, it survives postbacks.
                hfNewRule.Value = "0";
                SelCmd = UCmd.Select;
                btnAddRule.Text = Resources.tiportal.Form_btnAddCashTitle;
                btnUpRule.Text = Resources.tiportal.Form_UpText;
                btnDownRule.Text = Resources.tiportal.Form_DownText;
                pnlRuleParam.GroupingText = Resources.tiportal.Form_ParamTitle;
                pnlContentRule.GroupingText = 
                    Resources.tiportal.AdminSpamRules_SearchInFields + ":";
                cbReceiver.Text = Resources.tiportal.Rep_Receiver;
                cbSender.Text = Resources.tiportal.Rep_Sender;
                cbSubject.Text = Resources.tiportal.Rep_Subject;
                cbBody.Text = Resources.tiportal.Rep_Content;            
                lblExpr.Text = Resources.tiportal.Rep_ExprText+":";
                pnlTag.GroupingText =
                    Resources.tiportal.AdminSpamRules_SetTagText+":";             
                // Item values follow the tag codes, -1 for bad and 1 for good. Index 0 is bad, and
                // save maps the index back to these codes.
                rblTag.Items.Add(
                    new ListItem(
                        Resources.tiportal.AdminAntispam_TagBad, "-1"));
                rblTag.Items.Add(
                    new ListItem
                        (Resources.tiportal.AdminAntispam_TagGood, "1"));
                rblTag.SelectedIndex = 0; 
                btnSaveRule.Text = Resources.tiportal.Rep_SaveText;
                btnNoSaveRule.Text = Resources.tiportal.Rep_CancelText;
                ShowRep();//отображаем репутацию
            }
        }
        else
        {
            TIPortal.PageUI.PutNoInfo(lblNoInfo);
        }
    }

    protected void ShowRep()
    {
        //интерфейс не заполняет строку - они будут пустыми в gv
        String strLst = Plgn.ListRules("", "");
        //передаем источнику данных XMLfile данные типа строки
        this.xdsLst.Data = strLst;
        gvLst.Caption = Resources.tiportal.MasterMenu_AdminSpamRules;
        // The caption is wrapped in its own table row spanning the grid's five columns, so the
        // resource text is written as raw markup.
        gvLst.Caption = "<tr><td colspan='5' class='lbtitle'>" +
        gvLst.Caption + "</td></tr>";
        this.DataBind();
        // After a rebind with no selection, or one past the last row, the first row is selected, so
        // the up, down and edit paths always have a SelectedDataKey when rows exist.
        if ((gvLst.Rows.Count > 0) && (gvLst.SelectedIndex == -1 || gvLst.SelectedIndex >= gvLst.Rows.Count)) {
            gvLst.SelectedIndex = 0;
        }
    }

    //заполняем параметры правила на панелях
    protected void FillRuleDlg()
    {
        if (gvLst.Rows.Count > 0)
        {
            // The selected row's DataKey holds the context bits at index 0 and the rule id at
            // index 1.
            GridViewRow Rw = gvLst.SelectedRow;
            //выч-ся контекст проверки 
            int iCon = Int32.Parse((string)gvLst.SelectedDataKey[0]);
            //данные из ячейки
            LinkButton lb = (LinkButton)Rw.Cells[1].Controls[0];          
            // The expression is read back from the link button text in column 1, not from the data
            // source.
            tbExpr.Text = lb.Text;
            //используя побитовое И проверяем, установлен ли первый бит
            if ((iCon & 0x00000001) == 0x00000001) {
                cbBody.Checked = true;
            }
            else {
                cbBody.Checked = false;
            }
            //2 бит - если установлен - то контекст - тема
            if ((iCon & 0x00000002) == 0x00000002)
            {
                cbSubject.Checked = true;
            }
            else 
            {
                cbSubject.Checked = false;
            }
            // 3 бит - если установлен - то контекст - отправитель
            if ((iCon & 0x00000004) == 0x00000004)
            {
                cbSender.Checked = true;
            }
            else
            {
                cbSender.Checked = false;
            }
            //4 бит - установлен- в конт-те -получатель
            if ((iCon & 0x00000008) == 0x00000008)
            {
                cbReceiver.Checked = true;
            }
            else
            {
                cbReceiver.Checked = false;
            }

            // Column 3 still holds the raw tag text here. Only "1" means good; anything else shows
            // as bad in the form.
            if (Rw.Cells[3].Text == "1")//в этой ячейке по индексу-тэг
            {
                rblTag.SelectedIndex = 1;
            }
            else
            {
                rblTag.SelectedIndex = 0;
            }
        }
        else 
        { 
            //если путое правило - открываем для добавления нового 
            FillNewRule();
        }

    }

    //делаем недосупными элементы недоступными для выбора
    protected void DisableRuleLst()
    {
        pnlRuleParam.Visible = true;
        gvLst.Enabled = false;
        btnUpRule.Enabled = false;
        btnDownRule.Enabled = false;
        btnAddRule.Enabled = false;
    }

    //разблокируем элементы
    protected void DisableRuleForm()
    {
        hfNewRule.Value = "0";
        gvLst.Enabled = true;
        btnUpRule.Enabled = true;
        btnDownRule.Enabled = true;
        btnAddRule.Enabled = true;
        pnlRuleParam.Visible = false;
    }

    //заполнение параметров нового правила на дефолтовые значения
    protected void FillNewRule()
    {
        // The new-rule defaults are all four fields checked, an empty expression and the bad tag.
        hfNewRule.Value = "1";
        cbBody.Checked = true;
        cbReceiver.Checked = true;
        cbSender.Checked = true;
        cbSubject.Checked = true;
        tbExpr.Text = "";
        rblTag.SelectedIndex = 0;
        DisableRuleLst();
    }

    protected void gvLst_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Edit opens the form filled from the chosen row. Delete removes it by id at once, without
        // a confirmation step.
        if (SelCmd == UCmd.Edit)
        {
            DisableRuleLst();
            FillRuleDlg();
        }
        else if (SelCmd == UCmd.Delete)
        {
            string strRuleId = (string) 
                               gvLst.SelectedDataKey[1];
            if (! Plgn.RemoveRule(strRuleId))
            {
                SetInfo(Resources.tiportal.AdminSpamRules_ErrDelText);
            }
        }

        ShowRep(); //обновляем отображение 
    }

    //подсчет контекста проверки
    protected int CalcContexts()
    {
        // Context bits: 1 body, 2 subject, 4 sender, 8 receiver. For example, body and sender give
        // 1 | 4 = 5. A result of 0 means no field is checked.
        int iCon = 0;
        if (cbBody.Checked)
        { 
            iCon |= 0x00000001; //на том месте где стоит 1в числе
        }                       //смотрим выставили ли
        if (cbSubject.Checked)  //флаг контекста 
        {
            iCon |= 0x00000002;//присваиваем по тому же принципу второй бит        
        }
        if (cbSender.Checked)
        {
            iCon |= 0x00000004;             
        }
        if (cbReceiver.Checked)
        {
            iCon |= 0x00000008; 
        }
        return iCon;
    }

    /// <summary>
    /// A rule needs at least one search field and a non-empty expression. A blank expression is
    /// rejected, but whitespace is accepted.
    /// </summary>
    protected bool IsFillFields()
    {
        if (CalcContexts() == 0) 
        {
            return false;
        }
        if (tbExpr.Text == "") 
        {
            return false;
        }
        return true;
    }

    protected void btnAddRule_Click(object sender, EventArgs e)
    {
        FillNewRule();
    }

    protected void btnSaveRule_Click(object sender, EventArgs e)
    {
        if (IsFillFields())
        {
            string strRuleId;

            int iCon = CalcContexts();
            // "1" means a new rule, and AddRule returns its id. Otherwise the selected row's id is
            // changed in place.
            if (hfNewRule.Value=="1")
            {
                strRuleId = Plgn.AddRule("", iCon, tbExpr.Text,
                    (rblTag.SelectedIndex == 0) ? -1 : 1, "");
            }
            else //редактируемые параметры не заполняем
            {
                strRuleId = (string) 
                                gvLst.SelectedDataKey[1];
                if (!Plgn.ChangeRule(strRuleId, iCon, tbExpr.Text, 
                     (rblTag.SelectedIndex == 0) ? -1 : 1, 0, ""))
                {
                    SetInfo(Resources.tiportal.AdminSpamRules_ErrEditText);
                    // The all-zero id is used as the failure marker for both paths, so a failed
                    // edit also keeps the form open, with its own message.
                    strRuleId = TIPortal.TiUtil.strVoidGuid;
                }              
            }

            // The form is closed only on success. On failure it stays open with the entered
            // values.
            if (strRuleId != TIPortal.TiUtil.strVoidGuid)
            {
                DisableRuleForm();
            }
            else if (hfNewRule.Value == "1")
            {
                SetInfo(Resources.tiportal.AdminSpamRules_ErrAddText);
            }
        }
        else
        {
            SetInfo(Resources.tiportal.Err_FillFields);
        }
        ShowRep();
    }

    protected void btnNoSaveRule_Click(object sender, EventArgs e)
    {
        DisableRuleForm();
        ShowRep();
    }

    //перемещаем по списку
    protected void btnUpRule_Click(object sender, EventArgs e)
    {
        // The first row cannot move up.
        if (gvLst.SelectedIndex > 0)
        {
            string strRuleId = (string)
                               gvLst.SelectedDataKey[1];
            // The form fields are reloaded from the selected row first, so ChangeRule resends the
            // rule's own context, expression and tag along with the move. Save passes 0 in this
            // argument, up passes 1 and down passes -1.
            FillRuleDlg();
            if (!Plgn.ChangeRule(strRuleId, 
                CalcContexts(), tbExpr.Text,   
                (rblTag.SelectedIndex == 0) ? -1 : 1, 1, ""))
            {
                SetInfo(Resources.tiportal.AdminSpamRules_ErrEditText);
            }
            else
            {
                //перемещаем UI на строчку вверх чтобы совпадало с отображением в БД
                gvLst.SelectedIndex--;
            }
        }
        ShowRep();
    }

    protected void btnDownRule_Click(object sender, EventArgs e)
    {
        // The last row on the page cannot move down.
        if (gvLst.SelectedIndex < gvLst.Rows.Count - 1)
        {
            string strRuleId = (string)
                gvLst.SelectedDataKey[1];
            FillRuleDlg();
            if (!Plgn.ChangeRule(strRuleId, 
                 CalcContexts(), tbExpr.Text, 
                (rblTag.SelectedIndex == 0) ? -1 : 1, -1, ""))
            {
                SetInfo(Resources.tiportal.AdminSpamRules_ErrEditText);
            }
            else
            {
                //перемещаем UI на строчку вниз чтобы совпадало с отображением в БД
                gvLst.SelectedIndex++; 
            }
        }
        ShowRep();
    }

    protected void gvLst_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        if ((string) e.CommandArgument == "EditRule")
        {
            SelCmd = UCmd.Edit;
        }
        else if ((string) e.CommandArgument == "DeleteRule")
        {
            SelCmd = UCmd.Delete;
        }
        else
        {
            SelCmd = UCmd.Select;
        }
        // Mono's grid reads the argument of a Select command as a row index, so the Edit and
        // Delete buttons carry their own command name and select their row here.
        if (SelCmd != UCmd.Select)
        {
            gvLst.SelectedIndex = ((GridViewRow)((Control)e.CommandSource).NamingContainer).RowIndex;
            gvLst_SelectedIndexChanged(sender, e);
        }
    }

    protected void SetInfo(string strInfo)
    {
        lblNoInfo.Visible = true;
        lblNoInfo.ForeColor = System.Drawing.Color.Red;
        lblNoInfo.Text = strInfo;
    }

    //отображение содержимого таблицы
    protected void gvLst_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        //если это заголовок
        if (e.Row.RowType == DataControlRowType.Header)
        {
            e.Row.Cells[1].Text = Resources.tiportal.Rep_ExprText;
            e.Row.Cells[2].Text =
                Resources.tiportal.AdminSpamRules_SearchInFields;
            e.Row.Cells[3].Text = Resources.tiportal.Rep_TagText;
        }
        else if (e.Row.RowType == DataControlRowType.DataRow)
        {
            //контекст поиска и содержание тэга лежат в одной ячейке-пытаемся 
            //и раздробить на составляющие в другие ячейки
            string Dlmtr = ", ";
            bool bDlmtr = false;
            // The cell holds the numeric context bits before it is overwritten with names. Names
            // are listed as receiver, sender, subject, body, and the ", " separator is added only
            // between names. For example, 10 gives "receiver, subject".
            int iCon = int.Parse( e.Row.Cells[2].Text);
            e.Row.Cells[2].Text = "";
            if ((iCon & 0x00000008) == 0x00000008)
            {
                e.Row.Cells[2].Text+= Resources.tiportal.Rep_Receiver;
                bDlmtr = true;
            }
            if ((iCon & 0x00000004) == 0x00000004)
            {
                //если после предыдущего контекста уже были вставлены символы 
                //разделителя - надо их разместить чтобы не прилипал контекст 
                //к символам разделителя предыдущего контекста
                if (bDlmtr) 
                {
                    e.Row.Cells[2].Text += Dlmtr;
                }
                e.Row.Cells[2].Text += Resources.tiportal.Rep_Sender;
                bDlmtr = true;
            }
            if ((iCon & 0x00000002) == 0x00000002) 
            {
                if (bDlmtr) 
                { 
                    e.Row.Cells[2].Text += Dlmtr; 
                }
                e.Row.Cells[2].Text += Resources.tiportal.Rep_Subject;
                bDlmtr = true;
            }
            if ((iCon & 0x00000001) == 0x00000001) 
            {
                if (bDlmtr) 
                {
                    e.Row.Cells[2].Text += Dlmtr;
                }
                e.Row.Cells[2].Text += Resources.tiportal.Rep_Content;
                bDlmtr = true;
            }
            //тэг-по картинке
            Image imgTagType = new Image();
            // The tag is read from the data item, because column 3's text is replaced by an image.
            // A value of 0 shows the undefined icon, and other values get no image URL.
            int TagInfo = int.Parse((string)DataBinder.Eval(e.Row.DataItem, "tag"));
            switch (TagInfo) 
            {
                case 1: 
                    imgTagType.ImageUrl = strGoodUrl;
                    break;
                case 0:
                    imgTagType.ImageUrl = strUnDefUrl;
                    break;
                case -1:
                    imgTagType.ImageUrl = strBadUrl;
                    break;
            }

            e.Row.Cells[3].Controls.Add(imgTagType);
            e.Row.Cells[3].HorizontalAlign = HorizontalAlign.Center;
        }
    }

    protected void gvLst_PageIndexChanged(object sender, EventArgs e)
    {
        // A new page always starts with its first row selected.
        gvLst.SelectedIndex = 0;
        ShowRep(); 
    }
}
