<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeFile="Admin_NetStat.aspx.cs" Inherits="Admin_NetStat" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Label ID="lblNoInfo" runat="server" Visible="false" />
    <asp:Panel ID="pnlParamHeader" runat="server">
        <asp:Label ID="lblParam" runat="server" CssClass="lbtitle" />
    </asp:Panel>
    <asp:Panel ID="pnlParam" runat="server">
        <table>
            <tr id="TPR1Type" runat="server">
                <td><asp:Label ID="lblTypeRepTitle" runat="server" /></td>
                <td><asp:DropDownList ID="ddListTypeRep" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTypeRep_Index_Changed" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblUserGroup" runat="server" /></td>
                <td><asp:DropDownList ID="ddlUserGroup" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUserGroup_SelectedIndexChanged" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblList2Title" runat="server" /></td>
                <td><asp:DropDownList ID="ddList2" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblSortTitle" runat="server" /></td>
                <td><asp:DropDownList ID="ddListSort" runat="server" /></td>
            </tr>
            <tr id="TPR5Amount" runat="server">
                <td><asp:Label ID="lblDataAmount" runat="server" /></td>
                <td><asp:DropDownList ID="ddListDataAmount" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDataAmount_Index_Changed" /></td>
            </tr>
            <tr id="TPR6Scale" runat="server">
                <td><asp:Label ID="lblScale" runat="server" /></td>
                <td><asp:CheckBox ID="cbScale" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="FormFromDate" runat="server" /></td>
                <td>
                    <asp:TextBox ID="txbFDateStart" runat="server" />
                    <asp:RequiredFieldValidator ID="valFromDate1" runat="server" ControlToValidate="txbFDateStart" ValidationGroup="vgNetStat" Display="Dynamic" Text="*" />
                    <asp:CompareValidator ID="valFromDate2" runat="server" ControlToValidate="txbFDateStart" ValidationGroup="vgNetStat" Operator="DataTypeCheck" Type="Date" Display="Dynamic" Text="*" />
                </td>
            </tr>
            <tr>
                <td><asp:Label ID="FormToDate" runat="server" /></td>
                <td>
                    <asp:TextBox ID="txbFDateEnd" runat="server" />
                    <asp:RequiredFieldValidator ID="valToDate1" runat="server" ControlToValidate="txbFDateEnd" ValidationGroup="vgNetStat" Display="Dynamic" Text="*" />
                    <asp:CompareValidator ID="valToDate2" runat="server" ControlToValidate="txbFDateEnd" ValidationGroup="vgNetStat" Operator="DataTypeCheck" Type="Date" Display="Dynamic" Text="*" />
                </td>
            </tr>
        </table>
        <asp:Button ID="btnShow" runat="server" OnClick="btnShow_Click" ValidationGroup="vgNetStat" />
        <asp:Button ID="btnDateNow" runat="server" OnClick="btnDateNow_Click" CausesValidation="false" />
        <asp:Button ID="btnDateYest" runat="server" OnClick="btnDateYest_Click" CausesValidation="false" />
        <asp:Button ID="btnThisMonth" runat="server" OnClick="btnThisMonth_Click" CausesValidation="false" />
        <asp:Button ID="btnLastMonth" runat="server" OnClick="btnLastMonth_Click" CausesValidation="false" />
    </asp:Panel>
    <asp:HiddenField ID="gsView" runat="server" Value="svTable" />
    <asp:HiddenField ID="hfMaxRx" runat="server" Value="0" />
    <asp:HiddenField ID="hfMaxTx" runat="server" Value="0" />
    <asp:HiddenField ID="hfCurrPage" runat="server" Value="0" />
    <asp:HiddenField ID="hfPages" runat="server" Value="0" />
    <ajaxToolkit:TabContainer ID="Tabs" runat="server" AutoPostBack="true" OnActiveTabChanged="Tabs_ActiveTabChanged">
        <ajaxToolkit:TabPanel ID="Panel1" runat="server">
            <ContentTemplate>
                <asp:GridView ID="gvRepNetStat" runat="server" DataSourceID="dsRepNetStat" AutoGenerateColumns="false"
                    AllowPaging="true" PageSize="25" OnRowDataBound="gvRepNetStat_RowDataBound" OnPageIndexChanging="gvRepNetStat_PageIndexChanging">
                    <Columns>
                        <asp:TemplateField />
                        <asp:TemplateField />
                        <asp:BoundField DataField="NetStatLog_Proto" />
                        <asp:BoundField DataField="NetStatLog_Rx" />
                        <asp:BoundField DataField="NetStatLog_Tx" />
                        <asp:TemplateField />
                        <asp:BoundField DataField="NetStatLog_Object" />
                        <asp:TemplateField />
                    </Columns>
                </asp:GridView>
                <asp:XmlDataSource ID="dsRepNetStat" runat="server" XPath="/*/*" EnableCaching="false" />
            </ContentTemplate>
        </ajaxToolkit:TabPanel>
        <ajaxToolkit:TabPanel ID="Panel2" runat="server">
            <ContentTemplate>
                <div id="divNavBarG" runat="server">
                    <asp:Button ID="btnStartG" runat="server" Text="|&lt;" OnClick="btnStart_Click" CausesValidation="false" />
                    <asp:Button ID="btnPrevG" runat="server" Text="&lt;" OnClick="btnPrev_Click" CausesValidation="false" />
                    <asp:Label ID="lblCap1G" runat="server" />
                    <asp:DropDownList ID="ddlCurrPageG" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCurrPage_SelectedIndexChanged" />
                    <asp:Label ID="lblCap2G" runat="server" />
                    <asp:Button ID="btnNextG" runat="server" Text="&gt;" OnClick="btnNext_Click" CausesValidation="false" />
                    <asp:Button ID="btnEndG" runat="server" Text="&gt;|" OnClick="btnEnd_Click" CausesValidation="false" />
                </div>
                <zgw:ZedGraphWeb ID="ccCSG" runat="server" Width="700" Height="450" />
            </ContentTemplate>
        </ajaxToolkit:TabPanel>
        <ajaxToolkit:TabPanel ID="Panel3" runat="server">
            <ContentTemplate>
                <zgw:ZedGraphWeb ID="ccCSD" runat="server" Width="700" Height="450" />
            </ContentTemplate>
        </ajaxToolkit:TabPanel>
    </ajaxToolkit:TabContainer>
</asp:Content>
