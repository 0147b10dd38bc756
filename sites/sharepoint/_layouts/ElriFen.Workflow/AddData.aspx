<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/_layouts/ElriFen.Workflow/DialogMaster.Master" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.AddData" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%-- One piece of data the request-data step asks for (opened from RequestDataActivity.aspx). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <table>
    <tr><td><asp:Label ID="DataNameLabel" runat="server" Text="Name" /></td><td><asp:TextBox ID="TextDataName" runat="server" /><asp:Label ID="LbDataNameTip" runat="server" Visible="false" /></td></tr>
    <tr><td><asp:Label ID="LbDataType" runat="server" Text="Type" /></td><td><asp:RadioButtonList ID="DataTypeRadios" runat="server" /></td></tr>
    <tr><td><asp:Label ID="lblDataDescription" runat="server" Text="Description" /></td><td><asp:TextBox ID="txtDataDescription" runat="server" TextMode="MultiLine" /></td></tr>
    <tr><td><asp:Label ID="LbExternalValues" runat="server" Text="Choices (one per line)" /></td><td><asp:TextBox ID="TxtExternal" runat="server" TextMode="MultiLine" /><asp:Label ID="LbExternalError" runat="server" Visible="false" /></td></tr>
    <tr><td><asp:Label ID="LbDataSoreIn" runat="server" Text="Store in variable" /></td><td><asp:DropDownList ID="DDLVariables" runat="server" /></td></tr>
  </table>
  <SharePoint:EncodedLiteral ID="EncodedLiteral1" runat="server" Text="" />
</asp:Content>
