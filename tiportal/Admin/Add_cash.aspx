<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeFile="Add_cash.aspx.cs" Inherits="Admin_Add_cash" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Label ID="lblNoInfo" runat="server" />
    <table>
        <tr id="tblrowAddResult" runat="server">
            <td colspan="2"><asp:Label ID="AddResult" runat="server" ForeColor="Green" /></td>
        </tr>
        <tr>
            <td colspan="2"><asp:Label ID="ChAbonTitle" runat="server" Font-Bold="true" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="UserGroupTitle" runat="server" /></td>
            <td><asp:DropDownList ID="ddlUserGroup" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUserGroup_SelectedIndexChanged" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="FChAbonTitle" runat="server" /></td>
            <td>
                <asp:DropDownList ID="ddlFChAbon" runat="server" />
                <asp:Button ID="btnChoose" runat="server" OnClick="btnChoose_Click" ValidationGroup="Choose" />
                <asp:RequiredFieldValidator ID="valFChAbon" runat="server" ControlToValidate="ddlFChAbon" Display="Dynamic" ValidationGroup="Choose" />
            </td>
        </tr>
        <tr>
            <td colspan="2"><asp:Label ID="ClientTitle" runat="server" Font-Bold="true" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="DisplayNameTitle" runat="server" /></td>
            <td><asp:Label ID="DisplayName" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="TarifGroup" runat="server" /></td>
            <td><asp:Label ID="UserGroupName" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="UserStatusTitle" runat="server" /></td>
            <td><asp:Label ID="UserStatus" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="TarifCashTitle" runat="server" /></td>
            <td><asp:Label ID="TarifCash" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="TarifBalanceTitle" runat="server" /></td>
            <td><asp:Label ID="TarifBalance" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="InfoBtnText" runat="server" /></td>
            <td>
                <asp:TextBox ID="txbFCashToAdd" runat="server" />
                <asp:RequiredFieldValidator ID="valCashToAdd1" runat="server" ControlToValidate="txbFCashToAdd" Display="Dynamic" ValidationGroup="Cash" />
                <asp:CompareValidator ID="valCashToAdd2" runat="server" ControlToValidate="txbFCashToAdd" Operator="GreaterThan" ValueToCompare="0" Type="Double" Display="Dynamic" ValidationGroup="Cash" />
                <asp:RegularExpressionValidator ID="valCashToAdd3" runat="server" ControlToValidate="txbFCashToAdd" ValidationExpression="\d+(\.\d+)?" Display="Dynamic" ValidationGroup="Cash" />
            </td>
        </tr>
        <tr>
            <td><asp:Label ID="NoteTitle" runat="server" /></td>
            <td>
                <textarea id="AdmNote" runat="server" rows="3" cols="40" maxlength="255" onkeyup="document.getElementById('NoteLen').value = 255 - this.value.length;"></textarea><br />
                <asp:Label ID="InfoComText" runat="server" />. <asp:Label ID="CharRem" runat="server" /> <input id="NoteLen" type="text" size="4" readonly="readonly" value="255" />
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btnAddCash" runat="server" OnClick="btnAddCash_Click" ValidationGroup="Cash" /></td>
        </tr>
        <tr>
            <td colspan="2"><asp:Label ID="AddCashPageCom" runat="server" /></td>
        </tr>
    </table>
</asp:Content>
