// Batch Edit (023) through the host on a farm the test writes: the selected items of a list with content approval
// approved, or rejected with a comment, on _layouts/15/ElriFen.ListManagement.BatchEdit/BatchApprovalPage.aspx in its
// dialog (the approval status and comment are then in the farm file); the auto-complete handler's suggestions; an upload
// on UploadEx.aspx going on, through SelectActionPage.aspx, to the edit of the documents just uploaded; tags and notes
// on TagAndNotePage.aspx (kept in the farm file's SocialData); the list's switches on SettingPage.aspx and its
// metadata-edit settings on Settings.aspx, shown again when the page is opened anew; the edit of many items on
// BatchEdit.aspx (the ticked column written, or another column copied, to the selected items only) and one by one on ListItemEditOneByOnePage.aspx
// and EditOneByOne.aspx from a browser's first visit; the ribbon on the list pages and the auto-complete on their forms;
// the edit form's column markers and their script, files sent as AJAX uploads, an edit run's summary in a browser;
// two items approved in the ribbon's approve dialog, which closes with its counts, and with none ticked its message and
// no dialog; the licence message after the trial; SharePoint's access-denied page, with its link back, for a user
// without rights on the setting page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ElriFen.License;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// Each test gets its own RunningHost built from Farm, and Dispose throws it away, so every
    /// test starts from three Claims items that all have _ModerationStatus 2 and from four Papers
    /// documents, three of them checked out.
    /// </summary>
    public class BatchEditHostTests : IDisposable
    {
        /// <summary>
        /// These are the ids the farm XML gives the Claims list and the Papers library; the pages'
        /// List and listId query values must match them.
        /// </summary>
        const string ListId = "7a0c2b1e-2d4b-4c55-9a0e-3b1e2f002301";
        const string LibraryId = "7a0c2b1e-2d4b-4c55-9a0e-3b1e2f002303";

        /// <summary>
        /// The host is given Farm as a function of its own URL, because the farm XML embeds the web
        /// application's URL.
        /// </summary>
        readonly RunningHost host = new RunningHost(Farm);

        public void Dispose()
        {
            host.Dispose();
        }

        // Opens the page for the items, chooses the status (0 approved, 1 rejected) and posts it; returns the dialog's reply.
        string Decide(string ids, string status, string comment)
        {
            // IsDlg=1 asks for the page in its dialog form, whose reply on success holds the
            // commonModalDialogClose call that the approval tests check.
            string page = "_layouts/15/ElriFen.ListManagement.BatchEdit/BatchApprovalPage.aspx?List=" + ListId + "&ID=" + ids + "&IsDlg=1";
            string form = host.Get(page);
            var fields = new Dictionary<string, string>();
            // Every hidden input is carried back, HTML-decoded, so the post round-trips the page's
            // view state like the page's own postback would.
            foreach (Match hidden in Regex.Matches(form, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                fields[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            // Control names carry generated prefixes, so they are read off the markup; the name of
            // the _0 radio button is the name of the whole radio list, which takes the chosen
            // status.
            string radio = Regex.Match(form, "<input id=\"[^\"]*RadioBtnApprovalStatus_0\" type=\"radio\" name=\"([^\"]+)\"").Groups[1].Value;
            string comments = Regex.Match(form, "<textarea[^>]*name=\"([^\"]+Comments)\"").Groups[1].Value;
            string submit = Regex.Match(form, "<input type=\"submit\" name=\"([^\"]+BtnSubmit)\"").Groups[1].Value;
            // An empty name would mean a regex missed the markup, and the post would then lack the
            // status or the comment without any error.
            Assert.NotEqual("", radio);
            Assert.NotEqual("", comments);
            fields[radio] = status;
            fields[comments] = comment;
            // The submit button's name and value must be in the body for WebForms to raise its
            // click handler.
            fields[submit] = "OK";
            string body = string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
            // Redirects are not followed, so the returned text is the page's own reply with its
            // closing script.
            return host.Post(page, "application/x-www-form-urlencoded", body, request => request.AllowAutoRedirect = false);
        }

        /// <summary>
        /// Does the same hidden-field scan as Decide; a hidden input name that appears twice keeps
        /// the last value.
        /// </summary>
        static Dictionary<string, string> HiddenFields(string form)
        {
            var fields = new Dictionary<string, string>();
            foreach (Match hidden in Regex.Matches(form, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                fields[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            return fields;
        }

        /// <summary>
        /// Form-urlencodes every pair; EscapeDataString turns the $ in control names into %24,
        /// which the server decodes back.
        /// </summary>
        static string Encoded(Dictionary<string, string> fields)
        {
            return string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
        }

        /// <summary>
        /// Posts without following redirects, so callers can assert on the redirect's target, such
        /// as the progress page or the list settings page.
        /// </summary>
        string PostForm(string page, Dictionary<string, string> fields)
        {
            return host.Post(page, "application/x-www-form-urlencoded", Encoded(fields), request => request.AllowAutoRedirect = false);
        }

        string Local(string url)
        {
            return url.Substring(url.IndexOf("/_layouts/", StringComparison.Ordinal) + 1);
        }

        [Fact]
        public void AnUploadedDocumentGoesOnToTheEditOfTheDocumentsJustUploaded()
        {
            string upload = "_layouts/15/ElriFen.ListManagement.BatchEdit/UploadEx.aspx?List=" + LibraryId;
            string form = host.Get(upload);
            // The names of the file input and the OK button are read from the form, because their
            // prefixes are generated.
            string file = Regex.Match(form, "name=\"([^\"]+InputFile)\"").Groups[1].Value;
            string ok = Regex.Match(form, "name=\"([^\"]+btnOK)\"").Groups[1].Value;
            var fields = HiddenFields(form);
            fields[ok] = "OK";
            // A fresh boundary per post, unlikely to occur inside any part's content.
            string boundary = "----upload" + Guid.NewGuid().ToString("N");
            // Each hidden field becomes its own form-data part, and the file part follows, closing
            // the body with the boundary followed by --, as multipart/form-data requires.
            string body = string.Concat(fields.Select(f => "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n")) +
                "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + file + "\"; filename=\"report.txt\"\r\nContent-Type: text/plain\r\n\r\nquarterly figures\r\n--" + boundary + "--\r\n";
            // The upload page answers with a redirect to SelectActionPage for the same library,
            // stamped with uploadTime.
            string next = host.Post(upload, "multipart/form-data; boundary=" + boundary, body, request => request.AllowAutoRedirect = false);
            Assert.Contains("/_layouts/15/ElriFen.ListManagement.BatchEdit/SelectActionPage.aspx?List=" + LibraryId + "&uploadTime=", next);
            XElement added = XDocument.Load(host.FarmPath).Descendants("List").Single(l => (string)l.Attribute("Id") == LibraryId)
                .Descendants("Item").Single(i => (string)i.Attribute("Name") == "report.txt");
            // The farm gives Papers NextId='5', so the first uploaded document takes ID 5.
            Assert.Equal("5", (string)added.Attribute("ID"));

            string select = Local(next);
            fields = HiddenFields(host.Get(select));
            // The action page's EditAllRadioButton choice leads on to BatchEdit for the documents
            // of this upload.
            fields["ctl00$PlaceHolderMain$Action"] = "EditAllRadioButton";
            fields["ctl00$PlaceHolderMain$OKButton"] = "OK";
            string classify = PostForm(select, fields);
            Assert.Contains("/_layouts/15/ElriFen.ListManagement.BatchEdit/BatchEdit.aspx?", classify);
            // %7c is an encoded |; the item list is |-led and holds only the new document 5, not
            // documents 1 to 4.
            Assert.Contains("&items=%7c5&", classify);
            Assert.Contains("&BatchClassify=true", classify);
        }

        [Fact]
        public void FilesSentAsAjaxUploadsLandInTheLibrary()
        {
            // As Html5Upload.aspx's script sends each chosen file: SharePoint's AJAX upload, no postback, the file as InputFile.
            string upload = "_layouts/15/ElriFen.ListManagement.BatchEdit/UploadEx.aspx?List=" + LibraryId + "&RootFolder=%2FPapers&IsAjax=1";
            // One post per file, as the page's script sends them; no hidden fields are posted,
            // since the AJAX upload goes without the page's form state.
            foreach (string name in new[] { "one.txt", "two.txt" })
            {
                string boundary = "----upload" + Guid.NewGuid().ToString("N");
                string body = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"ctl00$PlaceHolderMain$InputFile\"; filename=\"" + name +
                    "\"\r\nContent-Type: text/plain\r\n\r\nminutes\r\n--" + boundary + "--\r\n";
                host.Post(upload, "multipart/form-data; boundary=" + boundary, body, request => request.AllowAutoRedirect = false);
            }
            // Both files are looked up by name in Papers, and are compared in their order in the
            // farm file.
            var added = XDocument.Load(host.FarmPath).Descendants("List").Single(l => (string)l.Attribute("Id") == LibraryId)
                .Descendants("Item").Where(i => new[] { "one.txt", "two.txt" }.Contains((string)i.Attribute("Name"))).ToList();
            Assert.Equal(new[] { "one.txt", "two.txt" }, added.Select(i => (string)i.Attribute("Name")));
        }

        [Fact]
        public void TheEditFormsRowsCarryTheMarkersOfTheirColumnAndLoadTheScriptThatSetsThem()
        {
            // items is a plain |-separated list of item IDs, here Claims items 1 and 2.
            string form = host.Get("_layouts/15/ElriFen.ListManagement.BatchEdit/ListItemEditPage.aspx?List=" + ListId + "&items=1|2");
            // The Remark row starts with its manual marker at 1, meaning the value is typed; the
            // browser test sees it turn to 0 once a source column is picked.
            Assert.Contains("id=\"hid_manual_Remark\" name=\"hid_manual_Remark\" value=\"1\"", form);
            Assert.Contains("id=\"map_btn_Remark\"", form);
            // The script's src is taken from the form, whatever path or query it carries, and is
            // then fetched to check that it defines showInsertMode.
            string script = Regex.Match(form, "src=\"([^\"]*/ListManagement\\.Classify\\.PageComponent\\.js[^\"]*)\"").Groups[1].Value;
            Assert.Contains("SPB.Classifier.showInsertMode = function", host.Get(Local(script)));
        }

        [Fact]
        public void ThreeTickedItemsAreEditedAtOnceFromTheActionsMenuInABrowser()
        {
            // Dialogs open as iframes of class ms-dlgFrame: the first holds the edit form, and a
            // second one holds the column chooser.
            const string Dialog = "document.querySelectorAll('iframe.ms-dlgFrame')";
            using (var browser = new Browser())
            {
                browser.Open(host.Url + "Lists/Claims/AllItems.aspx");
                // Ticks every item checkbox, so all three Claims items are selected.
                browser.Run("document.querySelectorAll('input.s4-itm-cbx').forEach(function (box) { box.click(); })");
                // Clicks the menu entry whose onclick calls PictureClassifyHandler, which opens
                // the edit form for the ticked items.
                browser.Run("document.querySelector('[onclick*=PictureClassifyHandler]').click()");
                string form = Dialog + "[0].contentDocument";
                // The iframe exists before its content has loaded, so the wait also needs the
                // loaded document and the Remark marker in it.
                browser.WaitFor(form + ".readyState === 'complete' && " + form + ".querySelector('#hid_manual_Remark') !== null");
                // Title typed, Remark copied from it through SelectColumnPage in a second dialog.
                browser.Run(form + ".querySelector('#map_btn_Remark').click()");
                // The map button opens the second dialog, which is ready once its select element
                // is there.
                browser.WaitFor(Dialog + ".length === 2 && " + Dialog + "[1].contentDocument.querySelector('select') !== null");
                browser.Run("var choice = " + Dialog + "[1].contentDocument; choice.querySelector('select').value = 'Title'; choice.querySelector('input[value=OK]').click()");
                // Closing the chooser leaves one dialog and writes the chosen source column,
                // Title, into hid_fld_Remark.
                browser.WaitFor(Dialog + ".length === 1 && " + form + ".querySelector('#hid_fld_Remark').value === 'Title'");
                // Picking a source column switches the manual marker off, so Remark is copied
                // rather than typed.
                Assert.Equal("0", browser.Run(form + ".querySelector('#hid_manual_Remark').value"));
                browser.Run(form + ".querySelector('#editctl_Title input').value = 'Reviewed'; " + form + ".querySelector('input[value=OK]').click()");
                // ': 3 / 3' in the form's text shows that all three items are done, so the farm
                // file read below already holds the writes.
                browser.WaitFor(form + ".body.innerText.indexOf(': 3 / 3') >= 0");
            }
            // Title was typed as 'Reviewed' and Remark copies Title on each item, so both read
            // 'Reviewed' on all three.
            for (int id = 1; id <= 3; id++)
            {
                Assert.Equal("Reviewed", Stored(id, "Title"));
                Assert.Equal("Reviewed", Stored(id, "Remark"));
            }
        }

        [Fact]
        public void AnEditRunsProgressGoesOnToItsSummaryWithItsCountsInABrowser()
        {
            string page = "_layouts/15/ElriFen.ListManagement.BatchEdit/BatchEdit.aspx?List=" + ListId + "&items=1|3&folders=";
            string form = host.Get(page);
            var fields = HiddenFields(form);
            // Finds the Remark row's control prefix by its text box's title; the row's tick box
            // and its value share that prefix.
            string row = Regex.Match(form, "name=\"([^\"]+)\\$FormField\\$ctl00\\$TextField\"[^>]*title=\"Remark\"").Groups[1].Value;
            // Only a ticked row is written to the selected items.
            fields[row + "$FieldCheckBox"] = "on";
            fields[row + "$FormField$ctl00$TextField"] = "Checked";
            // 1 marks Remark as typed, not copied from another column.
            fields["hid_manual_Remark"] = "1";
            fields["ctl00$PlaceHolderMain$OKButton"] = "OK";
            // The post's redirect leads to the progress page, kept as a host-relative path for the
            // browser.
            string progress = Local(PostForm(page, fields));
            // The farm file is polled until item 3 holds the value, waiting up to 100 rounds of
            // 100 ms, about 10 seconds, and no longer.
            for (int i = 0; i < 100 && Stored(3, "Remark") != "Checked"; i++)
                System.Threading.Thread.Sleep(100);

            // ProgressPage.js goes on to the summary, whose ResultSummaryPage.js shows the run's counts and its log's link.
            using (var browser = new Browser())
            {
                // host.Url ends with a slash, since relative paths are appended straight to it.
                browser.Open(host.Url + progress);
                // ProgressPage must move on to ResultSummaryPage, and ': 2 / 2' there counts items
                // 1 and 3.
                browser.WaitFor("location.pathname.indexOf('/ResultSummaryPage.aspx') >= 0 && document.body.innerText.indexOf(': 2 / 2') >= 0");
                // The summary must link to the run's log page through its statusId.
                Assert.Equal(true, browser.Run("document.querySelector('a[href*=\"/ViewLogPage.aspx?IsDlg=0&statusId=\"]') !== null"));
            }
        }

        [Fact]
        public void SelectedItemsAreTaggedAndGetTheNote()
        {
            // This page takes listId and a comma-separated id list, unlike the List and items pair
            // of the edit pages.
            string page = "_layouts/15/ElriFen.ListManagement.BatchEdit/TagAndNotePage.aspx?listId=" + ListId + "&id=1,2";
            var fields = HiddenFields(host.Get(page));
            // Two tags, Urgent and Finance, in the Name|n;Name|n form that the tag box holds.
            fields["DataFrameManager$ctl06"] = "Urgent|1;Finance|2";
            // __CALLBACKID and __CALLBACKPARAM make each post a client callback to the page rather
            // than a postback; the first callback's parameter is Tag, and the second's is the note
            // text itself.
            fields["__CALLBACKID"] = "__Page";
            fields["__CALLBACKPARAM"] = "Tag";
            host.Post(page, "application/x-www-form-urlencoded", Encoded(fields), request => { });
            fields["__CALLBACKPARAM"] = "Checked twice";
            host.Post(page, "application/x-www-form-urlencoded", Encoded(fields), request => { });

            // Tags and notes are kept in the farm file's SocialData element, each tied to an item
            // through its display form URL.
            XElement social = XDocument.Load(host.FarmPath).Root.Element("SocialData");
            // Maps an element kind and an item ID to the sorted tag names or note texts; the URL
            // is matched by its ending, so the host part doesn't matter.
            Func<string, int, string[]> on = (kind, id) => social.Elements(kind)
                .Where(t => ((string)t.Attribute("Url")).EndsWith("/Lists/Claims/DispForm.aspx?ID=" + id))
                .Select(t => kind == "Tag" ? (string)t.Attribute("Name") : t.Value).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "Finance", "Urgent" }, on("Tag", 1));
            Assert.Equal(new[] { "Finance", "Urgent" }, on("Tag", 2));
            // Item 3 wasn't in id=1,2, so it gets neither tags nor a note.
            Assert.Empty(on("Tag", 3));
            Assert.Equal(new[] { "Checked twice" }, on("Comment", 2));
            Assert.Empty(on("Comment", 3));
        }

        [Fact]
        public void TheListsSwitchesAreSavedOnTheSettingPage()
        {
            string page = "_layouts/15/ElriFen.ListManagement.BatchEdit/SettingPage.aspx?List=" + LibraryId;
            // The list settings page must link to SettingPage with the list ID in braces.
            Assert.Contains("/_layouts/15/ElriFen.ListManagement.BatchEdit/SettingPage.aspx?List={" + LibraryId + "}\"", host.Get("_layouts/listedit.aspx?List=" + LibraryId));
            var fields = HiddenFields(host.Get(page));
            // Radio lists post the chosen item's value and check boxes post 'on' only when ticked,
            // so the switches left out here are saved as unticked.
            fields["ctl00$PlaceHolderMain$GeneralSection$controls$FunctionSwitchRadioButtonList"] = "True";
            fields["ctl00$PlaceHolderMain$GeneralSection$controls$UploadSwitchCheckBox"] = "on";
            fields["ctl00$PlaceHolderMain$PropertyEditionSettingSection$controls$HideTitleFieldCheckBox"] = "on";
            fields["ctl00$PlaceHolderMain$OKButton"] = "OK";
            // Saving redirects back to the list's settings page.
            Assert.Contains("listedit.aspx?List=" + LibraryId, PostForm(page, fields));

            string again = host.Get(page);
            // Matches a checkbox of any section by its id and requires checked="checked" on it.
            Func<string, bool> isChecked = id => Regex.IsMatch(again, "<input id=\"ctl00_PlaceHolderMain_\\w+Section_controls_" + id + "\" type=\"checkbox\"[^>]* checked=\"checked\"");
            Assert.True(isChecked("UploadSwitchCheckBox"));
            Assert.True(isChecked("HideTitleFieldCheckBox"));
            // These were not posted, so they come back unticked.
            Assert.False(isChecked("CheckInSwitchCheckBox"));
            Assert.False(isChecked("DiscardCheckOutSwitchCheckBox"));
        }

        [Fact]
        public void AUserWithoutRightsOnTheSettingPageIsToldAccessIsDeniedWithALinkBack()
        {
            string page = "_layouts/15/ElriFen.ListManagement.BatchEdit/SettingPage.aspx?List=" + LibraryId;
            var client = new WebClient();
            // Basic credentials for ELRIFEN\guest, a login missing from the farm, whose only user
            // is the administrator.
            client.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("ELRIFEN\\guest:any"));
            // DownloadString throws on an error status, so the denied page must come back as a
            // success response.
            string denied = client.DownloadString(host.Url + page);
            Assert.Contains("Access denied. You do not have permission", denied);
            // GoBack links to the same page that was denied.
            Assert.Contains("<a id=\"GoBack\" href=\"" + host.Url + page + "\"", denied);
        }

        [Fact]
        public void TheMetadataEditSettingsOfAListAreSavedOnTheSettingsPage()
        {
            string page = "_layouts/15/ElriFen.ListManagement.BatchEdit/Settings.aspx?List=" + ListId;
            string form = host.Get(page);
            var fields = HiddenFields(form);
            // The controls' shared prefix is read off the CBFillInEmpty box, taking everything up
            // to the $ before its name.
            string prefix = Regex.Match(form, "name=\"([^\"]+\\$)CBFillInEmpty\"").Groups[1].Value;
            Assert.NotEqual("", prefix);
            // StopInheriting is chosen so that the values posted next are saved for this list.
            fields[prefix + "InheritSettingsRadioList"] = "StopInheriting";
            fields[prefix + "CBFillInEmpty"] = "on";
            fields[prefix + "CBDefaultStatus"] = "on";
            // 1 switches the metadata edit on; the ribbon test posts 0 to switch it off.
            fields[prefix + "MetaDataEnableRadioButtonList"] = "1";
            fields[prefix + "RBLPreserve"] = "0";
            fields[prefix + "OKButton"] = "Save";
            Assert.Contains("listedit.aspx?List=" + ListId, PostForm(page, fields));

            string again = host.Get(page);
            // The id can have any prefix, then _ and the control's name.
            Func<string, bool> isChecked = id => Regex.IsMatch(again, "<input id=\"[^\"]*_" + id + "\" type=\"checkbox\"[^>]* checked=\"checked\"");
            Assert.True(isChecked("CBFillInEmpty"));
            Assert.True(isChecked("CBDefaultStatus"));
            // CBContainsRequire wasn't posted, so it comes back unticked.
            Assert.False(isChecked("CBContainsRequire"));
        }

        [Fact]
        public void TheColumnTickedOnTheEditPageIsWrittenToEverySelectedItem()
        {
            string page = "_layouts/15/ElriFen.ListManagement.BatchEdit/BatchEdit.aspx?List=" + ListId + "&items=1|3&folders=";
            string form = host.Get(page);
            var fields = HiddenFields(form);
            string row = Regex.Match(form, "name=\"([^\"]+)\\$FormField\\$ctl00\\$TextField\"[^>]*title=\"Remark\"").Groups[1].Value;
            // An empty prefix would mean the Remark row wasn't found in the form.
            Assert.NotEqual("", row);
            fields[row + "$FieldCheckBox"] = "on";
            fields[row + "$FormField$ctl00$TextField"] = "Checked";
            fields["hid_manual_Remark"] = "1";
            fields["ctl00$PlaceHolderMain$OKButton"] = "OK";
            // The reply leads on to the run's progress page, which carries the run's statusId.
            Assert.Contains("/_layouts/15/ElriFen.ListManagement.BatchEdit/ProgressPage.aspx?IsDlg=0&isEmptyFolder=false&statusId=", PostForm(page, fields));

            // Polls until item 3 holds the value, up to about 10 seconds, as the other edit runs
            // do.
            for (int i = 0; i < 100 && Stored(3, "Remark") != "Checked"; i++)
                System.Threading.Thread.Sleep(100);
            Assert.Equal("Checked", Stored(1, "Remark"));
            Assert.Equal("Checked", Stored(3, "Remark"));
            // Item 2 wasn't in items=1|3 and Title wasn't ticked, so item 2's Remark and item 1's
            // Title keep their values from Farm.
            Assert.Equal("Remark 2", Stored(2, "Remark"));
            Assert.Equal("Claim 1", Stored(1, "Title"));
        }

        [Fact]
        public void AColumnCopiedOnTheEditPageTakesEachItemsOwnValueOfTheSourceColumn()
        {
            string page = "_layouts/15/ElriFen.ListManagement.BatchEdit/BatchEdit.aspx?List=" + ListId + "&items=2|3&folders=";
            string form = host.Get(page);
            var fields = HiddenFields(form);
            string row = Regex.Match(form, "name=\"([^\"]+)\\$FormField\\$ctl00\\$TextField\"[^>]*title=\"Remark\"").Groups[1].Value;
            fields[row + "$FieldCheckBox"] = "on";
            // With the manual marker at 0 and hid_fld_Remark set to Title, each item's own Title
            // is copied into its Remark, and no value is typed.
            fields["hid_manual_Remark"] = "0";
            fields["hid_fld_Remark"] = "Title";
            fields["ctl00$PlaceHolderMain$OKButton"] = "OK";
            PostForm(page, fields);

            // Polls until item 3, the last selected item, shows its own Title, 'Claim 3'.
            for (int i = 0; i < 100 && Stored(3, "Remark") != "Claim 3"; i++)
                System.Threading.Thread.Sleep(100);
            Assert.Equal("Claim 2", Stored(2, "Remark"));
            Assert.Equal("Claim 3", Stored(3, "Remark"));
            // Item 1 wasn't in items=2|3, so it keeps its Remark.
            Assert.Equal("Remark 1", Stored(1, "Remark"));
        }

        // Opens a one-by-one page as a browser's first visit (no cookies), types the column's value and saves with the
        // cookies the page set; returns the reply, which goes on to the next item.
        string SaveOnFirstVisit(string page, string column, string value)
        {
            // A new, empty cookie container stands for a browser without cookies; the same
            // container is then used for the post.
            var cookies = new CookieContainer();
            var request = (HttpWebRequest)WebRequest.Create(host.Url + page);
            request.CookieContainer = cookies;
            string form;
            using (var response = request.GetResponse())
            using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                form = reader.ReadToEnd();
            // The first visit must already set the lockSession cookie, which the post then sends
            // back.
            Assert.NotNull(cookies.GetCookies(new Uri(host.Url))["lockSession"]);
            var fields = HiddenFields(form);
            // The column's text input sits inside the element with id editctl_ followed by the
            // column name; its generated name takes the value.
            fields[Regex.Match(form, "id=\"editctl_" + column + "\"><input type=\"text\"[^>]* name=\"([^\"]+)\"").Groups[1].Value] = value;
            // 1 marks the column as typed by hand.
            fields["hid_manual_" + column] = "1";
            fields["ctl00$PlaceHolderMain$OKButton"] = "Save";
            return host.Post(page, "application/x-www-form-urlencoded", Encoded(fields), post => post.CookieContainer = cookies);
        }

        [Fact]
        public void TheOneByOneEditSavesTheItemOnScreenAndGoesOnToTheNext()
        {
            string page = "_layouts/15/ElriFen.ListManagement.BatchEdit/ListItemEditOneByOnePage.aspx?List=" + ListId + "&items=1|2|3&folders=&ID=2";
            string next = SaveOnFirstVisit(page, "Remark", "Second only");

            // The reply holds, HTML-encoded, the same page for ID=3, the item after 2 in
            // items=1|2|3, with each | sent again as %7c.
            Assert.Contains("ListItemEditOneByOnePage.aspx?List=" + ListId + "&amp;items=1%7c2%7c3&amp;folders=&amp;ID=3'", next);
            // Only the item on screen, 2, is saved; items 1 and 3 keep their values from Farm.
            Assert.Equal("Second only", Stored(2, "Remark"));
            Assert.Equal("Remark 1", Stored(1, "Remark"));
            Assert.Equal("Remark 3", Stored(3, "Remark"));
        }

        [Fact]
        public void TheOneByOneEditOfDocumentsSavesTheDocumentOnScreenAndGoesOnToTheNext()
        {
            string page = "_layouts/15/ElriFen.ListManagement.BatchEdit/EditOneByOne.aspx?List=" + LibraryId + "&items=3|4&folders=&ID=3";
            string next = SaveOnFirstVisit(page, "Title", "Signed");

            // Document 4 follows document 3 in items=3|4, and its Title stays as Farm set it.
            Assert.Contains("EditOneByOne.aspx?List=" + LibraryId + "&amp;items=3%7c4&amp;folders=&amp;ID=4'", next);
            Assert.Equal("Signed", Stored(3, "Title", LibraryId));
            Assert.Equal("Paper 4", Stored(4, "Title", LibraryId));
        }

        [Fact]
        public void TheOneByOneEditOpenedWithNoItemAsTheUploadsActionPageOpensItGoesToTheFirstItem()
        {
            // There is no ID, and the item list is led by an encoded |, as the upload's action
            // page sends it; the page answers with a self-posting form whose action must name
            // ID=3, the first item.
            string reopen = host.Get("_layouts/15/ElriFen.ListManagement.BatchEdit/EditOneByOne.aspx?List=" + LibraryId + "&items=%7c3%7c4&folders=");
            // The form's action is single-quoted and HTML-encoded, so it is decoded before use.
            string action = WebUtility.HtmlDecode(Regex.Match(reopen, "<form action='([^']*)' method='post'>").Groups[1].Value);
            Assert.Contains("ID=3", action);
            // The post carries items and folders as plain form fields, |-separated with no leading
            // |.
            var fields = new Dictionary<string, string> { { "items", "3|4" }, { "folders", "" } };
            // The action is absolute, so host.Url is cut off to get the host-relative path.
            string page = host.Post(action.Substring(host.Url.Length), "application/x-www-form-urlencoded", Encoded(fields), request => { });

            // The page now shows document 3's Title and nothing of document 4.
            Assert.Contains("value=\"Paper 3\"", page);
            Assert.DoesNotContain("Paper 4", page);
        }

        /// <summary>
        /// The Edit All button's id in the ribbon markup; the ribbon tests look for it being there
        /// or absent.
        /// </summary>
        const string EditAll = "id=\"ListManagementButton.SharePoint.Ribbon.CustomTabDocLib.CommonGroup.Controls.EditAllRibbonButton\"";

        [Fact]
        public void ListPagesCarryTheBatchEditRibbonOfTheirKindOfListAndTheUploadPageUrl()
        {
            string list = host.Get("Lists/Claims/AllItems.aspx");
            // The Claims list, which has content approval, gets the approve/reject and one-by-one
            // commands and no bulk check-in; the Papers library below gets check-in and upload.
            Assert.Contains(EditAll, list);
            Assert.Contains("data-command=\"ElriFen.ListManagement.BatchEdit.PictureClassifyOneByOne\"", list);
            Assert.Contains("data-command=\"ElriFen.ListManagement.BatchEdit.BatchApprovalReject\"", list);
            Assert.DoesNotContain("data-command=\"ElriFen.ListManagement.BatchEdit.BulkCheckIn\"", list);
            Assert.Contains("ActionsMenu_CustomActionMassEdit", list);
            // The upload page URL gives the list ID in encoded braces and the list's folder as
            // RootFolder.
            Assert.Contains("var BatchEditUploadPageUrl = '" + host.Url + "_layouts/15/ElriFen.ListManagement.BatchEdit/UploadDoc.aspx?List=%7B" + ListId + "%7D&RootFolder=%2FLists%2FClaims", list);

            string library = host.Get("Papers/Forms/AllItems.aspx");
            Assert.Contains("data-command=\"ElriFen.ListManagement.BatchEdit.BulkCheckIn\"", library);
            Assert.Contains("data-command=\"ElriFen.ListManagement.BatchEdit.PictureUploadAndEdit\"", library);
        }

        [Fact]
        public void TheRibbonLeavesOutEditAllWhereTheMetadataEditIsSwitchedOff()
        {
            string page = "_layouts/15/ElriFen.ListManagement.BatchEdit/Settings.aspx?List=" + ListId;
            string form = host.Get(page);
            var fields = HiddenFields(form);
            string prefix = Regex.Match(form, "name=\"([^\"]+\\$)CBFillInEmpty\"").Groups[1].Value;
            fields[prefix + "InheritSettingsRadioList"] = "StopInheriting";
            // 0 switches the metadata edit off for Claims; Edit All must then be absent while
            // PictureClassify stays.
            fields[prefix + "MetaDataEnableRadioButtonList"] = "0";
            fields[prefix + "RBLPreserve"] = "0";
            fields[prefix + "OKButton"] = "Save";
            PostForm(page, fields);

            string list = host.Get("Lists/Claims/AllItems.aspx");
            Assert.DoesNotContain(EditAll, list);
            Assert.Contains("data-command=\"ElriFen.ListManagement.BatchEdit.PictureClassify\"", list);
        }

        [Fact]
        public void TheRibbonLeavesOutEditAllForAUserWhoseLoginIsOnlyPartOfTheSpecifiedUsersLogin()
        {
            string page = "_layouts/15/ElriFen.ListManagement.BatchEdit/Settings.aspx?List=" + ListId;
            string form = host.Get(page);
            var fields = HiddenFields(form);
            string prefix = Regex.Match(form, "name=\"([^\"]+\\$)CBFillInEmpty\"").Groups[1].Value;
            fields[prefix + "InheritSettingsRadioList"] = "StopInheriting";
            fields[prefix + "MetaDataEnableRadioButtonList"] = "1";
            // Specified limits the metadata edit to the logins given in
            // PeopleEditorSpecifiedUsers.
            fields[prefix + "HiddenPeopleChecked"] = "Specified";
            // ELRIFEN\administrators begins with the current login, ELRIFEN\administrator, yet
            // Edit All must still be left out, so logins are compared whole and not by
            // containment.
            fields[prefix + "PeopleEditorSpecifiedUsers"] = "ELRIFEN\\administrators";
            fields[prefix + "RBLPreserve"] = "0";
            fields[prefix + "OKButton"] = "Save";
            PostForm(page, fields);

            Assert.DoesNotContain(EditAll, host.Get("Lists/Claims/AllItems.aspx"));
        }

        /// <summary>
        /// Reads a column's value straight from the farm file, loaded anew on each call so it sees
        /// what the host has written since; it returns null when the item has no Value of that
        /// name, and Single throws if the list or the item ID isn't there.
        /// </summary>
        string Stored(int id, string name, string list = ListId)
        {
            XElement item = XDocument.Load(host.FarmPath).Descendants("List").Single(l => (string)l.Attribute("Id") == list)
                .Descendants("Item").Single(i => (int)i.Attribute("ID") == id);
            return item.Elements("Value").Where(v => (string)v.Attribute("Name") == name).Select(v => v.Value).SingleOrDefault();
        }

        [Fact]
        public void SelectedItemsAreApprovedAndOthersStayPending()
        {
            // Status 0 approves items 1 and 2 with the comment; item 3 isn't sent.
            string reply = Decide("1,2", "0", "fine");
            // The dialog closes with result 1 and a message holding the count 2.
            Assert.Contains("commonModalDialogClose(1, 'Batch approval page dealing success: 2||')", reply);
            Assert.Equal("0", Stored(1, "_ModerationStatus"));
            Assert.Equal("0", Stored(2, "_ModerationStatus"));
            Assert.Equal("fine", Stored(2, "_ModerationComments"));
            // Item 3 wasn't sent, so it keeps the _ModerationStatus 2 that Farm gives every Claims
            // item.
            Assert.Equal("2", Stored(3, "_ModerationStatus"));
        }

        [Fact]
        public void TwoItemsApprovedInTheRibbonsDialogCloseItWithItsCounts()
        {
            // querySelector gives null once the dialog is gone, which the last wait relies on.
            const string Dialog = "document.querySelector('iframe.ms-dlgFrame')";
            using (var browser = new Browser())
            {
                browser.Open(host.Url + "Lists/Claims/AllItems.aspx");
                // Ticks only the first two items.
                browser.Click("document.querySelectorAll('input.s4-itm-cbx')[0]");
                browser.Click("document.querySelectorAll('input.s4-itm-cbx')[1]");
                browser.Click("document.querySelector('[data-command=\"ElriFen.ListManagement.BatchEdit.BatchApprovalReject\"]')");
                browser.WaitFor("!!" + Dialog + " && " + Dialog + ".contentDocument.querySelector('input[id$=RadioBtnApprovalStatus_0]') !== null");
                // The value the dialog closes with, kept over the page's reload.
                browser.Run("var frame = " + Dialog + ", close = frame.commonModalDialogClose; frame.commonModalDialogClose = function (result, value) { sessionStorage.closed = value; close(result, value); }");
                browser.Click(Dialog + ".contentDocument.querySelector('input[id$=RadioBtnApprovalStatus_0]')");
                browser.Click(Dialog + ".contentDocument.querySelector('input[id$=BtnSubmit]')");
                // The list page reloads after the dialog closes, so the wait needs the new page
                // complete, no dialog, and the value kept in sessionStorage.
                browser.WaitFor("document.readyState === 'complete' && !" + Dialog + " && sessionStorage.closed !== undefined");
                Assert.Equal("Batch approval page dealing success: 2||", browser.Run("sessionStorage.closed"));
            }
            Assert.Equal("0", Stored(1, "_ModerationStatus"));
            Assert.Equal("0", Stored(2, "_ModerationStatus"));
            // Item 3 wasn't ticked, so it keeps its starting status.
            Assert.Equal("2", Stored(3, "_ModerationStatus"));
        }

        [Fact]
        public void ApproveWithNothingTickedAlertsTheHandlersMessageAndOpensNoDialog()
        {
            using (var browser = new Browser())
            {
                browser.Open(host.Url + "Lists/Claims/AllItems.aspx");
                // Replaces alert so that the message is recorded and the page isn't blocked.
                browser.Run("window.alert = function (message) { window.alerted = message; }");
                browser.Click("document.querySelector('[data-command=\"ElriFen.ListManagement.BatchEdit.BatchApprovalReject\"]')");
                browser.WaitFor("window.alerted !== undefined");
                Assert.Equal("Batch approval page has no item to approval", browser.Run("window.alerted"));
                // No dialog iframe may have opened.
                Assert.Equal(false, browser.Run("!!document.querySelector('iframe.ms-dlgFrame')"));
            }
        }

        [Fact]
        public void AfterTheTrialTheSettingPageShowsTheLicenceMessage()
        {
            // A second host whose farm comes from TrialOver; the using block disposes of it.
            using (var expired = new RunningHost(url => TrialOver(Farm(url))))
                Assert.Contains("Trial version of Bulk Properties Editor has been expired",
                    expired.Get("_layouts/15/ElriFen.ListManagement.BatchEdit/SettingPage.aspx?List=" + LibraryId));
        }

        // The farm with Batch Edit's installation date, which the licence engine keeps with the farm, 31 days back.
        static string TrialOver(string farm)
        {
            // A temp file that SPFarm.Open makes the current farm, so that the licence engine
            // reads from it and saves to it.
            string path = Path.Combine(Path.GetTempPath(), "batch-edit-trial-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, farm);
            SPFarm.Open(path);
            // The same feature id as the Feature element that Farm puts on the site.
            FeatureLicenseCollection farmData = FeatureLicenseManager.GetLicenseCollectionFromFarm(new Guid("136bda4d-b10d-4502-b72c-dd586155b12b"));
            // Set to 31 days before today, after which the setting page must show the licence
            // message.
            farmData.ProductInstallationDate = DateTime.Today.AddDays(-31);
            farmData.SaveToFarm();
            // Writes the farm back to the file at path, so reading the file next gives the farm
            // XML with the licence data in it.
            SPFarm.Local.Update();
            string text = File.ReadAllText(path);
            File.Delete(path);
            return text;
        }

        [Fact]
        public void SelectedItemIsRejectedWithTheComment()
        {
            // Status 1 rejects item 3 alone, with the comment.
            string reply = Decide("3", "1", "missing figures");
            Assert.Contains("Batch approval page dealing success: 1", reply);
            Assert.Equal("1", Stored(3, "_ModerationStatus"));
            Assert.Equal("missing figures", Stored(3, "_ModerationComments"));
            // Item 1 wasn't sent, so it keeps its starting 2.
            Assert.Equal("2", Stored(1, "_ModerationStatus"));
        }

        [Fact]
        public void AutoCompleteHandlerAnswersTheValuesOfASwitchedOnColumnThatBeginWithTheKeyword()
        {
            string handler = "_layouts/15/ElriFen.ListManagement.AutoComplete/AjaxHandler.aspx?List=" + ListId;
            // 'Cl' begins all three Titles; the values come back as a JSON array.
            Assert.Equal("[\"Claim 1\",\"Claim 2\",\"Claim 3\"]", host.Get(handler + "&field=Title&keyword=Cl"));
            // The keyword is matched from the start of the value, so only 'Claim 2' comes back.
            Assert.Equal("[\"Claim 2\"]", host.Get(handler + "&field=Title&keyword=Claim%202"));
            // No Title begins with 'Note', which gives an empty array rather than an empty reply.
            Assert.Equal("[]", host.Get(handler + "&field=Title&keyword=Note"));
            // A column the list's auto-complete settings leave off gets nothing.
            Assert.Equal("", host.Get(handler + "&field=Remark&keyword=Re"));
        }

        [Fact]
        public void TheListsFormsStartTheAutoCompleteOfTheSwitchedOnColumnsOnly()
        {
            string form = host.Get("Lists/Claims/EditForm.aspx?ID=1");
            // The init call passes the web URL without its trailing slash, the list ID and the
            // column; the list's SPBClassifier_AutoComplete_Setting property names only Title.
            Assert.Contains("ElriFen.ListManagement.AutoComplete.init({\"webUrl\":\"" + host.Url.TrimEnd('/') + "\",\"listId\":\"" + ListId + "\",\"fieldName\":\"Title\"", form);
            Assert.DoesNotContain("\"fieldName\":\"Remark\"", form);
        }

        [Fact]
        public void TheRibbonsApproveCommandOpensForPendingItemsOnly()
        {
            string handler = "_layouts/15/ElriFen.ListManagement.BatchEdit/ActionHandler.aspx?List=" + ListId;
            // param is a comma-separated ID list, %2C being the comma; items 1 and 2 exist with
            // status 2, and the handler answers with Succeed true.
            string open = host.Post(handler, "application/x-www-form-urlencoded", "command=BatchApprovalReject&param=1%2C2", request => { });
            Assert.Contains("\"Succeed\":true", open);
            // There is no item 9, so the handler answers with Succeed false and the no-item
            // message.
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
            // Same hidden-field scan as HiddenFields.
            foreach (Match hidden in Regex.Matches(form, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                fields[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            // The _1 option of the check-out radio list gives the list's name, which is posted as
            // No.
            string keep = Regex.Match(form, "<input id=\"[^\"]*CheckOutSwitchRadioButtonList_1\" type=\"radio\" name=\"([^\"]+)\"").Groups[1].Value;
            string comment = Regex.Match(form, "<textarea[^>]*name=\"([^\"]+CommentTextBox)\"").Groups[1].Value;
            string ok = Regex.Match(form, "<input type=\"submit\" name=\"([^\"]+OKButton)\"").Groups[1].Value;
            Assert.NotEqual("", keep);
            fields[keep] = "No";
            fields[comment] = "all done";
            fields[ok] = "OK";
            string body = string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
            string reply = host.Post(page, "application/x-www-form-urlencoded", body, request => request.AllowAutoRedirect = false);

            // Of items=1|2|3, documents 1 and 2 are checked out and get checked in, while 3 isn't
            // checked out and counts as having nothing to check in, hence the counts 2 and 1.
            Assert.Contains("commitPopup('Check in page dealing success: 2 Check in page no item check in count message: 1')", reply);
            XElement library = XDocument.Load(host.FarmPath).Descendants("List").Single(l => (string)l.Attribute("Id") == LibraryId);
            Func<int, XElement> file = id => library.Descendants("Item").Single(i => (int)i.Attribute("ID") == id).Element("File");
            Assert.Null(file(1).Attribute("CheckedOutBy"));
            Assert.Null(file(2).Attribute("CheckedOutBy"));
            // Document 4 wasn't selected, so it stays checked out.
            Assert.NotNull(file(4).Attribute("CheckedOutBy"));
        }

        [Fact]
        public void ADocumentDeletedBeforeTheCheckInCountsAsFailedAndTheOthersAreCheckedIn()
        {
            // There is no item 9, so it counts as failed while documents 1 and 2 are checked in.
            string page = "_layouts/15/ElriFen.ListManagement.BatchEdit/CheckinPage.aspx?List=" + LibraryId + "&items=1|9|2";
            string form = host.Get(page);
            var fields = HiddenFields(form);
            // Only the OK button is added to the hidden fields.
            fields[Regex.Match(form, "<input type=\"submit\" name=\"([^\"]+OKButton)\"").Groups[1].Value] = "OK";

            Assert.Contains("commitPopup('Check in page dealing success: 2 Check in page dealing fail: 1", PostForm(page, fields));
        }

        [Fact]
        public void TheClientScriptTellsTheRibbonTheTrialIsValidOnAFreshFarm()
        {
            // jeRender.aspx returns script that sets up the namespace and the licence values the
            // ribbon reads.
            string script = host.Get("_layouts/15/ElriFen.ListManagement.BatchEdit/jeRender.aspx");
            Assert.Contains("ElriFen.ListManagement.BatchEdit = ElriFen.ListManagement.BatchEdit || {};", script);
            Assert.Contains("ElriFen.ListManagement.BatchEdit.LicenseValid = 'True';", script);
            Assert.Contains("ElriFen.ListManagement.BatchEdit.InvalidLicenseMessage = 'Invalid license message';", script);
        }

        /// <summary>
        /// Builds the farm XML around the host's URL: a term store with a Keywords term set, a site
        /// whose only user is the administrator, the Claims list with content approval, and the
        /// Papers library with versioning.
        /// </summary>
        static string Farm(string url)
        {
            // Claims items 1 to 3 have Title 'Claim n', Remark 'Remark n' and _ModerationStatus 2,
            // and the list's NextId of 4 follows them.
            string items = string.Concat(Enumerable.Range(1, 3).Select(id =>
                "<Item ID='" + id + "' UniqueId='" + Guid.NewGuid() + "'><Value Name='Title'>Claim " + id + "</Value><Value Name='Remark'>Remark " + id + "</Value><Value Name='_ModerationStatus'>2</Value></Item>"));
            // Documents 1, 2 and 4 are checked out, 3 is not.
            string files = string.Concat(Enumerable.Range(1, 4).Select(id =>
                "<Item ID='" + id + "' UniqueId='" + Guid.NewGuid() + "' FSObjType='0' Folder='' Name='paper" + id + ".txt'><Value Name='Title'>Paper " + id + "</Value>" +
                "<File" + (id == 3 ? "" : " CheckedOutBy='1;#Administrator' CheckOutType='Online'") + "><Content>" + Convert.ToBase64String(new byte[] { 65, (byte)(48 + id) }) + "</Content></File></Item>"));
            // Papers has NextId 5, so the first upload takes ID 5; the Claims list's property
            // names Title as its only auto-complete column.
            return @"<?xml version=""1.0"" encoding=""utf-8""?>
<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='ELRIFEN\administrator'>
  <TermStores><TermStore Id='" + Guid.NewGuid() + @"' Name='Managed Metadata Service' DefaultLanguage='1033' DefaultKeywords='true' KeywordsTermSetId='{7a0c2b1e-2d4b-4c55-9a0e-3b1e2f002304}'>
    <Group Id='" + Guid.NewGuid() + @"' Name='System'><TermSet Id='{7a0c2b1e-2d4b-4c55-9a0e-3b1e2f002304}' Name='Keywords' /></Group></TermStore></TermStores>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='" + url + @"'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/' Owner='ELRIFEN\administrator'>
      <Features><Feature Id='136bda4d-b10d-4502-b72c-dd586155b12b' Version='3.10.1.901' /></Features>
      <Users><User ID='1' LoginName='ELRIFEN\administrator' Name='Administrator' IsSiteAdmin='TRUE' /></Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Root' Language='1033' Locale='1033' UIVersion='15'>
        <List Id='" + ListId + @"' Title='Claims' Url='Lists/Claims' BaseTemplate='100' BaseType='0' EnableModeration='TRUE' NextId='4'>
          <Properties><Property Key='SPBClassifier_AutoComplete_Setting' Value='&lt;Setting&gt;&lt;Fields&gt;&lt;string&gt;Title&lt;/string&gt;&lt;/Fields&gt;&lt;/Setting&gt;' /></Properties>
          <Fields><Field ID='{1d22ea11-1e32-424e-89ab-9fedbadb6ce1}' Name='ID' StaticName='ID' DisplayName='ID' Type='Counter' ReadOnly='TRUE' />
            <Field ID='{fa564e0f-0c70-4ab9-b863-0177e6ddd247}' Name='Title' StaticName='Title' DisplayName='Title' Type='Text' />
            <Field ID='{0a0c2b1e-2d4b-4c55-9a0e-3b1e2f002302}' Name='Remark' StaticName='Remark' DisplayName='Remark' Type='Text' />
            <Field ID='{8c06beca-0777-48f7-91c7-6da68bc07b69}' Name='Created' StaticName='Created' DisplayName='Created' Type='DateTime' ReadOnly='TRUE' />
            <Field ID='{28cf69c5-fa48-462a-b5cd-27b6f9d2bd5f}' Name='Modified' StaticName='Modified' DisplayName='Modified' Type='DateTime' ReadOnly='TRUE' />
            <Field ID='{1df5e554-ec7e-46a6-901d-d85a3881cb18}' Name='Author' StaticName='Author' DisplayName='Created By' Type='User' ReadOnly='TRUE' List='UserInfo' />
            <Field ID='{d31655d1-1d5b-4511-95a1-7a09e9b75bf2}' Name='Editor' StaticName='Editor' DisplayName='Modified By' Type='User' ReadOnly='TRUE' List='UserInfo' /></Fields>
          <ContentTypes><ContentType ID='0x0100A7C0' Name='Claim'><FieldRefs><FieldRef Name='Title' /><FieldRef Name='Remark' /></FieldRefs></ContentType></ContentTypes>
          <Views><View ID='7a0c2b1e-2d4b-4c55-9a0e-3b1e2f002305' DisplayName='All Items' Url='AllItems.aspx' DefaultView='TRUE' Type='HTML'><ViewFields><FieldRef Name='Title' /></ViewFields></View></Views>
          <Items>" + items + @"</Items>
        </List>
        <List Id='" + LibraryId + @"' Title='Papers' Url='Papers' BaseTemplate='101' BaseType='1' EnableVersioning='TRUE' NextId='5'>
          <Fields><Field ID='{fa564e0f-0c70-4ab9-b863-0177e6ddd247}' Name='Title' StaticName='Title' DisplayName='Title' Type='Text' />
            <Field ID='{28cf69c5-fa48-462a-b5cd-27b6f9d2bd5f}' Name='Modified' StaticName='Modified' DisplayName='Modified' Type='DateTime' ReadOnly='TRUE' />
            <Field ID='{d31655d1-1d5b-4511-95a1-7a09e9b75bf2}' Name='Editor' StaticName='Editor' DisplayName='Modified By' Type='User' ReadOnly='TRUE' List='UserInfo' />
            <Field ID='{3c430f60-35b7-d1ed-3537-05fbe2841834}' Name='LinkFilename' StaticName='LinkFilename' DisplayName='Name' Type='Computed' ReadOnly='TRUE' /></Fields>
          <ContentTypes><ContentType ID='0x0101A7C0' Name='Paper'><FieldRefs><FieldRef Name='Title' /></FieldRefs></ContentType></ContentTypes>
          <Views><View ID='7a0c2b1e-2d4b-4c55-9a0e-3b1e2f002306' DisplayName='All Documents' Url='Forms/AllItems.aspx' DefaultView='TRUE' Type='HTML'><ViewFields><FieldRef Name='Title' /></ViewFields></View></Views>
          <Items>" + files + @"</Items>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>";
        }
    }
}
