<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.ElriFen.ListManagement.BatchEdit.Html5Upload" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%-- Batch Edit (023): the browser's multi-file upload into the library (?List={id}&RootFolder=...); the files are sent
     by the page's script, and OK goes on to SelectActionPage.aspx with the time the upload began. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><SharePoint:EncodedLiteral ID="EncodedLiteral1" runat="server" Text="Upload documents" /></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderAdditionalPageHead" runat="server">
  <script type="text/javascript">
    // SPB.ListManagement.Html5Upload: the files chosen in the page's file input (several at once) are sent one by one to
    // UploadEx.aspx as SharePoint's upload page takes an AJAX upload (IsAjax=1, the file as its InputFile), into the
    // library's folder (libraryUrl, and the folder typed in FolderInputId or the page's folder); OK (UploadBtnId) goes on
    // to SelectActionPage.aspx once all are sent. The page's code-behind adds the ids, texts and settings to the prototype.
    var SPB = window.SPB || {};
    SPB.ListManagement = SPB.ListManagement || {};
    SPB.ListManagement.Html5Upload = function () {
      var self = this;
      this.input = document.querySelector('input[type=file]');
      this.list = document.createElement('ul');
      this.input.parentNode.insertBefore(this.list, this.input.nextSibling);
      this.input.onchange = function () { self.showFiles(); };
      var ok = document.getElementById(this.UploadBtnId);
      this.submit = ok.onclick;
      ok.onclick = function () { self.upload(); return false; };
      document.getElementById(this.LocationpickerBtnId).onclick = function () { self.pickFolder(); return false; };
    };
    // The folder picker: SharePoint's (PickerTreeDialog.js, which the page loads where the library has folders), opened
    // on the library (currAnchor); the URL of the folder chosen (its answer's fourth value) goes into the folder box,
    // under the library.
    SPB.ListManagement.Html5Upload.prototype.pickFolder = function () {
      if (!window.LaunchPickerTreeDialog) return;
      var self = this;
      LaunchPickerTreeDialog('CbqPickerSelectFolderTitle', 'CbqPickerSelectFolderText', 'websListsFolders', this.currAnchor,
        _spPageContextInfo.webServerRelativeUrl, '', '', '', '/_layouts/images/smt_icon.gif', '', function (dest) {
          if (!dest || !dest[3]) return;
          var url = decodeURIComponent(dest[3]).replace(/^https?:\/\/[^\/]+/i, '');
          if (url.toLowerCase().indexOf(self.libraryUrl.toLowerCase()) != 0) return;
          document.getElementById(self.FolderInputId).value = url.substring(self.libraryUrl.length).replace(/^\/+/, '');
        });
    };
    SPB.ListManagement.Html5Upload.prototype.showFiles = function () {
      this.list.innerHTML = '';
      for (var i = 0; i < this.input.files.length; i++) {
        var item = document.createElement('li');
        item.textContent = this.input.files[i].name;
        this.list.appendChild(item);
      }
    };
    SPB.ListManagement.Html5Upload.prototype.upload = function () {
      var self = this, files = this.input.files, index = 0, failed = false;
      var folder = document.getElementById(this.FolderInputId).value || this.folder;
      var rootFolder = this.libraryUrl + (folder ? '/' + folder.replace(/^\/+|\/+$/g, '') : '');
      var list = (/[?&]List=([^&#]*)/i.exec(location.search) || [])[1];
      function next() {
        if (index == files.length) {
          if (!failed) self.submit.call(document.getElementById(self.UploadBtnId));
          return;
        }
        var file = files[index], item = self.list.childNodes[index];
        if (/[\\/:*?"<>|#%]/.test(file.name)) {
          item.textContent = file.name + ' - ' + self.resources.FilenameInvalid;
          failed = true; index++; next(); return;
        }
        item.textContent = file.name + ' - ' + self.resources.UploadProgress;
        var data = new FormData();
        data.append('ctl00$PlaceHolderMain$InputFile', file);
        var request = new XMLHttpRequest();
        request.open('POST', 'UploadEx.aspx?List=' + list + '&RootFolder=' + encodeURIComponent(rootFolder) + '&IsAjax=1');
        request.onload = function () {
          if (request.status == 200) {
            item.textContent = file.name + ' - ' + self.resources.Done;
          } else {
            item.textContent = file.name + ' - ' + self.resources.Failed + ': ' + self.resources.UploadError;
            failed = true;
          }
          index++; next();
        };
        request.onerror = function () {
          item.textContent = file.name + ' - ' + self.resources.Failed + ': ' + self.resources.UploadError;
          failed = true; index++; next();
        };
        request.send(data);
      }
      next();
    };
    window.addEventListener('load', function () { new SPB.ListManagement.Html5Upload(); });
  </script>
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:ScriptLink ID="ScriptLink2" runat="server" Name="SP.js" />
  <SharePoint:ScriptLink ID="ScriptLink11" runat="server" Name="SP.Runtime.js" />
  <SharePoint:EncodedLiteral ID="EncodedLiteral2" runat="server" />
  <input type="file" multiple="multiple" />
  <asp:CheckBox ID="Overwrite" runat="server" Checked="true" />
  <SharePoint:InputFormSection ID="LocationPickerSectionMultiple" runat="server" />
  <asp:Literal ID="TargetLocationDesc" runat="server" />
  <SharePoint:InputFormTextBox ID="Folderpath" runat="server" />
  <asp:Button ID="Locationpicker" runat="server" OnClientClick="return false;" />
  <asp:HiddenField ID="UpdateTime" runat="server" />
  <input type="button" id="btnOK" runat="server" value="OK" onserverclick="OnSubmit" />
  <input type="button" id="btnCancel" runat="server" value="Cancel" onclick="window.frameElement.cancelPopUp();" />
</asp:Content>
