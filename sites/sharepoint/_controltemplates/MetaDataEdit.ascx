<%@ Control Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.CONTROLTEMPLATES.MetaDataEdit" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ListManagement" Assembly="ElriFen" Namespace="ElriFen.ListManagement.Core.License" %>
<%-- Batch Edit (023): the metadata-edit settings of a list, a site or the site collection (Settings.aspx): inheritance,
     the edit form's options, who may edit and who may keep the system information (Modified, Modified By); its script
     puts the people choices where the code-behind reads them (HiddenPeopleChecked, HiddenPreserve). --%>
<ListManagement:LicenseControl ID="LicenseStatusControl" runat="server" />
<asp:Panel ID="InheriteSettingPanel" runat="server">
  <SharePoint:InputFormSection ID="InheritingSettingSection" runat="server" Title="Inheritance" />
  <asp:RadioButtonList ID="InheritSettingsRadioList" runat="server" />
</asp:Panel>
<SharePoint:InputFormSection ID="MetaDataEditSection" runat="server" />
<asp:CheckBox ID="CBContainsRequire" runat="server" /><asp:Literal ID="LIContainsRequire" runat="server" /> <asp:Literal ID="ContainsRequireDescription" runat="server" />
<asp:CheckBox ID="CBFillInEmpty" runat="server" /><asp:Literal ID="LIFillInEmpty" runat="server" /> <asp:Literal ID="FillInEmptyDescription" runat="server" />
<div id="CheckInShow" runat="server"><asp:CheckBox ID="CBCheckInShow" runat="server" /><asp:Literal ID="LICheckInShow" runat="server" /> <asp:Literal ID="CheckInShowDescription" runat="server" /></div>
<asp:CheckBox ID="CBDefaultStatus" runat="server" /><asp:Literal ID="LIDefaultStatus" runat="server" /> <asp:Literal ID="DefaultStatusDescription" runat="server" />
<SharePoint:InputFormSection ID="MetadataEditEnableSection" runat="server" Title="Metadata edit" />
<asp:HiddenField ID="HiddenPeopleChecked" runat="server" Value="Everyone" />
<asp:Literal ID="Literal2" runat="server" />
<asp:RadioButtonList ID="MetaDataEnableRadioButtonList" runat="server">
  <asp:ListItem Value="1" Selected="True">Enable</asp:ListItem>
  <asp:ListItem Value="0">Disable</asp:ListItem>
</asp:RadioButtonList>
<asp:Literal ID="Literal1" runat="server" />
<asp:RadioButton ID="RadioButtonEveryOne" runat="server" GroupName="MetadataEditUsers" Text="Everyone"/>
<asp:RadioButton ID="RadioButtonSpecifiedUsers" runat="server" GroupName="MetadataEditUsers" Text="Specified users"/>
<div id="PeopleEditorSpecifiedUsersDiv" runat="server"><SharePoint:PeopleEditor ID="PeopleEditorSpecifiedUsers" runat="server" /></div>
<asp:RadioButton ID="RadioButtonBlockUsers" runat="server" GroupName="MetadataEditUsers" Text="Block users"/>
<div id="PeopleEditorBlockUsersDiv" runat="server"><SharePoint:PeopleEditor ID="PeopleEditorBlockUsers" runat="server" /></div>
<SharePoint:InputFormSection ID="MetadataPreserveSection" runat="server" Title="Preserve system information" />
<asp:HiddenField ID="HiddenPreserve" runat="server" Value="Everyone" />
<asp:Literal ID="Literal3" runat="server" />
<asp:RadioButtonList ID="RBLPreserve" runat="server">
  <asp:ListItem Value="1">Enable</asp:ListItem>
  <asp:ListItem Value="0" Selected="True">Disable</asp:ListItem>
</asp:RadioButtonList>
<asp:Literal ID="Literal4" runat="server" />
<asp:RadioButton ID="PreserveEveryOne" runat="server" GroupName="PreserveUsers" Text="Everyone"/>
<asp:RadioButton ID="PreserveSpecified" runat="server" GroupName="PreserveUsers" Text="Specified users"/>
<div id="PreserveSpecifiedUsersDiv" runat="server"><SharePoint:PeopleEditor ID="PreserveSpecifiedUsers" runat="server" /></div>
<asp:RadioButton ID="PreserveBlock" runat="server" GroupName="PreserveUsers" Text="Block users"/>
<div id="PreserveBlockUsersDiv" runat="server"><SharePoint:PeopleEditor ID="PreserveBlockUsers" runat="server" /></div>
<script type="text/javascript">
  // The people choices: the chosen radio button goes to the hidden field that the server reads (Everyone, Specified,
  // Block), and only the chosen choice's people box shows.
  (function () {
    function bind(hiddenId, choices) {
      var hidden = document.getElementById(hiddenId);
      function update() {
        for (var i = 0; i < choices.length; i++) {
          var radio = document.getElementById(choices[i][0]);
          if (radio.checked) hidden.value = choices[i][1];
          if (choices[i][2]) document.getElementById(choices[i][2]).style.display = radio.checked ? 'block' : 'none';
        }
      }
      for (var i = 0; i < choices.length; i++) document.getElementById(choices[i][0]).addEventListener('click', update);
      update();
    }
    bind('<%= HiddenPeopleChecked.ClientID %>', [['<%= RadioButtonEveryOne.ClientID %>', 'Everyone'],
      ['<%= RadioButtonSpecifiedUsers.ClientID %>', 'Specified', '<%= PeopleEditorSpecifiedUsersDiv.ClientID %>'],
      ['<%= RadioButtonBlockUsers.ClientID %>', 'Block', '<%= PeopleEditorBlockUsersDiv.ClientID %>']]);
    bind('<%= HiddenPreserve.ClientID %>', [['<%= PreserveEveryOne.ClientID %>', 'Everyone'],
      ['<%= PreserveSpecified.ClientID %>', 'Specified', '<%= PreserveSpecifiedUsersDiv.ClientID %>'],
      ['<%= PreserveBlock.ClientID %>', 'Block', '<%= PreserveBlockUsersDiv.ClientID %>']]);
  })();
</script>
<asp:Button ID="OKButton" runat="server" />
<asp:Button ID="CancelButton" runat="server" />
