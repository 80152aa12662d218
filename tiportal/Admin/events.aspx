<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeFile="events.aspx.cs" Inherits="Admin_events" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Label ID="lblNoInfo" runat="server" Visible="false" />
    <asp:Label ID="lblEventsType" runat="server" />
    <asp:DropDownList ID="ddlEventsType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlEventsType_SelectedIndexChanged" />
    <asp:Button ID="btnRefresh" runat="server" Text="<%$ Resources:tiportal, Form_btnRefreshText %>" OnClick="btnRefresh_Click" />
    <asp:ObjectDataSource ID="odsRep" runat="server" TypeName="TIEvents.edata" SelectMethod="GetEvents" SortParameterName="sortExpression" OnObjectCreated="odsRep_ObjectCreated" />
    <asp:GridView ID="gvRep" runat="server" DataSourceID="odsRep" AutoGenerateColumns="false" AllowSorting="true" OnRowDataBound="gvRep_RowDataBound">
        <Columns>
            <asp:BoundField DataField="Type" HeaderText="Type" SortExpression="Type" />
            <asp:BoundField DataField="Time" HeaderText="Time" SortExpression="Time" />
            <asp:BoundField DataField="Descr" HeaderText="Description" SortExpression="Descr" />
        </Columns>
    </asp:GridView>
</asp:Content>
