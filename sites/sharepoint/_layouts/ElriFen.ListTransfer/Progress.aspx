<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.ListTransfer.Layouts.Progress, ElriFen" %>
<%@ Register TagPrefix="ElriFenWeb" Namespace="ElriFen.Web.UI.WebControls" Assembly="ElriFen" %>
<%-- List Transfer's progress page (?ProgressId=&List=&IsMove=&TargetUrl=): its script (Progress.js) polls
     ListTransferHandler.ashx?Type=Progress&ProgressId= and offers Cancel (Type=CancelProgress) and the target. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <ElriFenWeb:ClientObjectRegister ID="ClientScriptRegister" runat="server" />
  <script type="text/javascript" src="/_layouts/15/ElriFen.ListTransfer/Progress.js"></script>
  <div id="SPBListTransferProgress"></div>
  <input type="button" id="Stop" runat="server" />
  <input type="button" id="GoToTarget" runat="server" />
</asp:Content>
