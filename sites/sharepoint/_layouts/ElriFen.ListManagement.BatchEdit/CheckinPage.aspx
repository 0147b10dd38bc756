<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.CheckinPage" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%-- Batch Edit (023): checks in the selected checked-out documents of a library (?List={id}&items=1|2|3), with the
     version type (when the library keeps minor versions), a comment, and whether to keep them checked out. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Check In</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:InputFormSection ID="VersionSection" runat="server" Title="Version">
  </SharePoint:InputFormSection>
  <asp:RadioButtonList ID="CheckInTypeRadioButtonList" runat="server">
    <asp:ListItem Value="MinorCheckIn" Selected="True">Minor version (draft)</asp:ListItem>
    <asp:ListItem Value="MajorCheckIn">Major version (publish)</asp:ListItem>
    <asp:ListItem Value="OverwriteCheckIn">Overwrite the current minor version</asp:ListItem>
  </asp:RadioButtonList>
  <asp:RadioButtonList ID="CheckOutSwitchRadioButtonList" runat="server">
    <asp:ListItem>Yes</asp:ListItem>
    <asp:ListItem Selected="True">No</asp:ListItem>
  </asp:RadioButtonList>
  <asp:TextBox ID="CommentTextBox" runat="server" TextMode="MultiLine" />
  <SharePoint:FormDigest runat="server" />
  <asp:Button ID="OKButton" runat="server" Text="OK" OnClick="OKButton_Click" />
</asp:Content>
