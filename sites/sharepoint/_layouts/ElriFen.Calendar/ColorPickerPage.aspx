<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.ColorPickerPage, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009): Colour picker dialog. The controls its code-behind uses, by ID. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <script type="text/javascript">var spbCR = window.spbCR || jQuery;</script>
  <SharePoint:MoreColorsPicker ID="ColorPicker" runat="server" />
  <input type="button" id="OkButton" runat="server" value="OK" />
  <input type="button" id="CancelButton" runat="server" value="Cancel" />
</asp:Content>
