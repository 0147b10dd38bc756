// Batch Edit (023) through the host on a farm the test writes: the selected items of a list with content approval
// approved, or rejected with a comment, on _layouts/15/ElriFen.ListManagement.BatchEdit/BatchApprovalPage.aspx in its
// dialog (the approval status and comment are then in the farm file); the auto-complete handler's suggestions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace ElriFen.Tests
{
    public class BatchEditHostTests : IDisposable
    {
        const string ListId = "7a0c2b1e-2d4b-4c55-9a0e-3b1e2f002301";
        const string LibraryId = "7a0c2b1e-2d4b-4c55-9a0e-3b1e2f002303";

        readonly RunningHost host = new RunningHost(Farm);

        public void Dispose()
        {
            host.Dispose();
        }

        // Opens the page for the items, chooses the status (0 approved, 1 rejected) and posts it; returns the dialog's reply.
        string Decide(string ids, string status, string comment)
        {
            string page = "_layouts/15/ElriFen.ListManagement.BatchEdit/BatchApprovalPage.aspx?List=" + ListId + "&ID=" + ids + "&IsDlg=1";
            string form = host.Get(page);
            var fields = new Dictionary<string, string>();
            foreach (Match hidden in Regex.Matches(form, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                fields[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            string radio = Regex.Match(form, "<input id=\"[^\"]*RadioBtnApprovalStatus_0\" type=\"radio\" name=\"([^\"]+)\"").Groups[1].Value;
            string comments = Regex.Match(form, "<textarea[^>]*name=\"([^\"]+Comments)\"").Groups[1].Value;
            string submit = Regex.Match(form, "<input type=\"submit\" name=\"([^\"]+BtnSubmit)\"").Groups[1].Value;
            Assert.NotEqual("", radio);
            Assert.NotEqual("", comments);
            fields[radio] = status;
            fields[comments] = comment;
            fields[submit] = "OK";
            string body = string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
            return host.Post(page, "application/x-www-form-urlencoded", body, request => request.AllowAutoRedirect = false);
        }

        string Stored(int id, string name)
        {
            XElement item = XDocument.Load(host.FarmPath).Descendants("List").Single(l => (string)l.Attribute("Id") == ListId)
                .Descendants("Item").Single(i => (int)i.Attribute("ID") == id);
            return item.Elements("Value").Where(v => (string)v.Attribute("Name") == name).Select(v => v.Value).SingleOrDefault();
        }

        [Fact]
        public void SelectedItemsAreApprovedAndOthersStayPending()
        {
            string reply = Decide("1,2", "0", "fine");
            Assert.Contains("commonModalDialogClose(1, 'Batch approval page dealing success: 2||')", reply);
            Assert.Equal("0", Stored(1, "_ModerationStatus"));
            Assert.Equal("0", Stored(2, "_ModerationStatus"));
            Assert.Equal("fine", Stored(2, "_ModerationComments"));
            Assert.Equal("2", Stored(3, "_ModerationStatus"));
        }

        [Fact]
        public void SelectedItemIsRejectedWithTheComment()
        {
            string reply = Decide("3", "1", "missing figures");
            Assert.Contains("Batch approval page dealing success: 1", reply);
            Assert.Equal("1", Stored(3, "_ModerationStatus"));
            Assert.Equal("missing figures", Stored(3, "_ModerationComments"));
            Assert.Equal("2", Stored(1, "_ModerationStatus"));
        }

        [Fact]
        public void AutoCompleteHandlerAnswersTheValuesOfASwitchedOnColumnThatBeginWithTheKeyword()
        {
            string handler = "_layouts/15/ElriFen.ListManagement.AutoComplete/AjaxHandler.aspx?List=" + ListId;
            Assert.Equal("[\"Claim 1\",\"Claim 2\",\"Claim 3\"]", host.Get(handler + "&field=Title&keyword=Cl"));
            Assert.Equal("[\"Claim 2\"]", host.Get(handler + "&field=Title&keyword=Claim%202"));
            Assert.Equal("[]", host.Get(handler + "&field=Title&keyword=Note"));
            // A column the list's auto-complete settings leave off gets nothing.
            Assert.Equal("", host.Get(handler + "&field=Remark&keyword=Re"));
        }

        [Fact]
        public void TheRibbonsApproveCommandOpensForPendingItemsOnly()
        {
            string handler = "_layouts/15/ElriFen.ListManagement.BatchEdit/ActionHandler.aspx?List=" + ListId;
            string open = host.Post(handler, "application/x-www-form-urlencoded", "command=BatchApprovalReject&param=1%2C2", request => { });
            Assert.Contains("\"Succeed\":true", open);
            string none = host.Post(handler, "application/x-www-form-urlencoded", "command=BatchApprovalReject&param=9", request => { });
            Assert.Contains("\"Succeed\":false", none);
            Assert.Contains("Batch approval page has no item to approval", none);
        }

        [Fact]
        public void CheckedOutDocumentsAreCheckedInOnTheCheckInPage()
        {
            string page = "_layouts/15/ElriFen.ListManagement.BatchEdit/CheckinPage.aspx?List=" + LibraryId + "&items=1|2|3";
            string form = host.Get(page);
            var fields = new Dictionary<string, string>();
            foreach (Match hidden in Regex.Matches(form, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                fields[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            string keep = Regex.Match(form, "<input id=\"[^\"]*CheckOutSwitchRadioButtonList_1\" type=\"radio\" name=\"([^\"]+)\"").Groups[1].Value;
            string comment = Regex.Match(form, "<textarea[^>]*name=\"([^\"]+CommentTextBox)\"").Groups[1].Value;
            string ok = Regex.Match(form, "<input type=\"submit\" name=\"([^\"]+OKButton)\"").Groups[1].Value;
            Assert.NotEqual("", keep);
            fields[keep] = "No";
            fields[comment] = "all done";
            fields[ok] = "OK";
            string body = string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
            string reply = host.Post(page, "application/x-www-form-urlencoded", body, request => request.AllowAutoRedirect = false);

            Assert.Contains("commitPopup('Check in page dealing success: 2 Check in page no item check in count message: 1')", reply);
            XElement library = XDocument.Load(host.FarmPath).Descendants("List").Single(l => (string)l.Attribute("Id") == LibraryId);
            Func<int, XElement> file = id => library.Descendants("Item").Single(i => (int)i.Attribute("ID") == id).Element("File");
            Assert.Null(file(1).Attribute("CheckedOutBy"));
            Assert.Null(file(2).Attribute("CheckedOutBy"));
            Assert.NotNull(file(4).Attribute("CheckedOutBy"));
        }

        [Fact]
        public void TheClientScriptTellsTheRibbonTheTrialIsValidOnAFreshFarm()
        {
            string script = host.Get("_layouts/15/ElriFen.ListManagement.BatchEdit/jeRender.aspx");
            Assert.Contains("ElriFen.ListManagement.BatchEdit = ElriFen.ListManagement.BatchEdit || {};", script);
            Assert.Contains("ElriFen.ListManagement.BatchEdit.LicenseValid = 'True';", script);
            Assert.Contains("ElriFen.ListManagement.BatchEdit.InvalidLicenseMessage = 'Invalid license message';", script);
        }

        static string Farm(string url)
        {
            string items = string.Concat(Enumerable.Range(1, 3).Select(id =>
                "<Item ID='" + id + "' UniqueId='" + Guid.NewGuid() + "'><Value Name='Title'>Claim " + id + "</Value><Value Name='Remark'>Remark " + id + "</Value><Value Name='_ModerationStatus'>2</Value></Item>"));
            // Documents 1, 2 and 4 are checked out, 3 is not.
            string files = string.Concat(Enumerable.Range(1, 4).Select(id =>
                "<Item ID='" + id + "' UniqueId='" + Guid.NewGuid() + "' FSObjType='0' Folder='' Name='paper" + id + ".txt'><Value Name='Title'>Paper " + id + "</Value>" +
                "<File" + (id == 3 ? "" : " CheckedOutBy='1;#Administrator' CheckOutType='Online'") + "><Content>" + Convert.ToBase64String(new byte[] { 65, (byte)(48 + id) }) + "</Content></File></Item>"));
            return @"<?xml version=""1.0"" encoding=""utf-8""?>
<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='ELRIFEN\administrator'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='" + url + @"'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/' Owner='ELRIFEN\administrator'>
      <Features><Feature Id='136bda4d-b10d-4502-b72c-dd586155b12b' Version='3.10.1.901' /></Features>
      <Users><User ID='1' LoginName='ELRIFEN\administrator' Name='Administrator' IsSiteAdmin='TRUE' /></Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Root' Language='1033' Locale='1033' UIVersion='15'>
        <List Id='" + ListId + @"' Title='Claims' Url='Lists/Claims' BaseTemplate='100' BaseType='0' EnableModeration='TRUE' NextId='4'>
          <Properties><Property Key='SPBClassifier_AutoComplete_Setting' Value='&lt;Setting&gt;&lt;Fields&gt;&lt;string&gt;Title&lt;/string&gt;&lt;/Fields&gt;&lt;/Setting&gt;' /></Properties>
          <Fields><Field ID='{fa564e0f-0c70-4ab9-b863-0177e6ddd247}' Name='Title' StaticName='Title' DisplayName='Title' Type='Text' />
            <Field ID='{0a0c2b1e-2d4b-4c55-9a0e-3b1e2f002302}' Name='Remark' StaticName='Remark' DisplayName='Remark' Type='Text' /></Fields>
          <Items>" + items + @"</Items>
        </List>
        <List Id='" + LibraryId + @"' Title='Papers' Url='Papers' BaseTemplate='101' BaseType='1' EnableVersioning='TRUE' NextId='5'>
          <Fields><Field ID='{fa564e0f-0c70-4ab9-b863-0177e6ddd247}' Name='Title' StaticName='Title' DisplayName='Title' Type='Text' /></Fields>
          <Items>" + files + @"</Items>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>";
        }
    }
}
