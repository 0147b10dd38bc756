// The shipped farm's list view in Chromium, used by clicks through SharePoint's client library on the host's pages:
// 007's ribbon Copy on ticked items (in the root and in a folder of Projects, opened by its name), 022's settings entry
// on the current list and 023's one-by-one form in a dialog (and a value it keeps for the next item), 023's upload
// page's folder picker on Shared Documents, given one folder, and 023's auto-complete on the new form of Projects,
// whose Title it is switched on for.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// Each test gets a new RunningHost on the repository's shipped farm file, edited as it is
    /// read, and a Browser already on the All Items view of Projects. Dispose closes the browser
    /// before the host.
    /// </summary>
    public class ListPagesBrowserTests : IDisposable
    {
        const string Projects = "{6f2c1a0e-1d4b-4c55-9a0e-3b1e2f0000a1}";
        const string SharedDocuments = "{6f2c1a0e-1d4b-4c55-9a0e-3b1e2f0000a2}";
        /// <summary>
        /// Welcome, OfficeMove and ProjectsList are exact substrings of the shipped farm file, used
        /// as anchors for Replace. If that file's markup changes, Replace finds nothing and the
        /// folders and setting that the tests rely on are not added.
        /// </summary>
        const string Welcome = "<Item ID=\"1\" UniqueId=\"b9bc1f70-2791-4075-9762-d96ece9ad319\"";
        /// <summary>
        /// This is a JavaScript expression, not a CSS selector: the tests append .disabled or
        /// .click() to it and pass the result to browser.Run or browser.Click.
        /// </summary>
        const string Copy = "document.getElementById('Ribbon.Items.SPBListTransfer.SplitButton.Menu.MenuSection.Controls.Copy')";
        const string Dialog = "document.querySelector('iframe.ms-dlgFrame')";
        const string ProjectsList = "Url=\"Lists/Projects\" BaseTemplate=\"100\" BaseType=\"0\" Created=\"2020-01-06T08:00:00Z\" NextId=\"3\">";
        const string OfficeMove = "<Item ID=\"2\" UniqueId=\"6eaa29cb-58fe-41f4-817d-5074911e9b17\"";
        /// <summary>
        /// The host calls this with its own base URL. The replacements swap the shipped address for
        /// that URL, put an empty Archive folder before the Welcome item, put a folder Done holding
        /// one item before item 2, and add an auto-complete setting naming Title to Projects. The
        /// setting's XML is HTML-escaped because it sits inside an attribute value.
        /// </summary>
        readonly RunningHost host = new RunningHost(url => File.ReadAllText(Path.Combine(RunningHost.RepositoryRoot, "sites", "farm.xml"))
            .Replace("http://127.0.0.1:8080", url.TrimEnd('/'))
            .Replace(Welcome, "<Item ID='2' UniqueId='" + Guid.NewGuid() + "' FSObjType='1' Folder='' Name='Archive' />" + Welcome)
            .Replace(OfficeMove, "<Item ID='3' UniqueId='" + Guid.NewGuid() + "' FSObjType='1' Folder='' Name='Done'><Value Name='Title'>Done</Value></Item><Item ID='4' UniqueId='" + Guid.NewGuid()
                + "' FSObjType='0' Folder='Done'><Value Name='Title'>Old site</Value></Item>" + OfficeMove)
            .Replace(ProjectsList, ProjectsList + "<Properties><Property Key='SPBClassifier_AutoComplete_Setting' Value='&lt;Setting&gt;&lt;Fields&gt;&lt;string&gt;Title&lt;/string&gt;&lt;/Fields&gt;&lt;/Setting&gt;' /></Properties>"));
        readonly Browser browser = new Browser();

        public ListPagesBrowserTests()
        {
            browser.Open(host.Url + "Lists/Projects/AllItems.aspx");
        }

        public void Dispose()
        {
            browser.Dispose();
            host.Dispose();
        }

        [Fact]
        public void TwoTickedItemsReachListTransfersCopyPageThroughItsRibbonButton()
        {
            // With nothing ticked, the Copy entry starts out disabled; ticking the first two row
            // checkboxes enables it.
            Assert.Equal(true, browser.Run(Copy + ".disabled"));
            browser.Run("var boxes = document.querySelectorAll('input.s4-itm-cbx'); boxes[0].click(); boxes[1].click()");
            Assert.Equal(false, browser.Run(Copy + ".disabled"));

            browser.Run(Copy + ".click()");
            // The wait ends only once the dialog's page has loaded and shows its Column Mapping
            // text, not merely when the iframe exists.
            browser.WaitFor(Dialog + ".contentDocument.readyState === 'complete' && " + Dialog + ".contentDocument.body.innerText.indexOf('Column Mapping') >= 0");
            // The dialog URL carries the escaped list GUID, an empty RootFolder for the list root
            // and the ticked IDs joined with pipes.
            Assert.Contains("/ElriFen.ListTransfer/CopyItem.aspx?List=" + Uri.EscapeDataString(Projects) + "&RootFolder=&ids=1|2&op=copy", (string)browser.Run(Dialog + ".src"));
        }

        [Fact]
        public void AFolderOpenedByItsNameListsItsItemsAndOneTickedThereGoesToListTransfersCopyPageWithTheFolder()
        {
            // Opens Done through its title link in the view. After the navigation the URL holds
            // RootFolder, and the view's only checkbox is item 4, the single item inside Done.
            browser.Click("Array.from(document.querySelectorAll('td.ms-vb2 a')).find(function (link) { return link.innerText === 'Done'; })");
            browser.WaitFor("location.search.indexOf('RootFolder=') >= 0 && document.readyState === 'complete'");
            Assert.Equal("4", browser.Run("Array.from(document.querySelectorAll('input.s4-itm-cbx')).map(function (box) { return box.value; }).join()"));
            browser.Click("document.querySelector('input.s4-itm-cbx')");
            browser.Click(Copy);
            browser.WaitFor("!!" + Dialog);
            // Unlike the root case, RootFolder now carries the escaped server-relative folder
            // path, and ids holds only 4.
            Assert.Contains("&RootFolder=" + Uri.EscapeDataString("/Lists/Projects/Done") + "&ids=4&op=copy", (string)browser.Run(Dialog + ".src"));
        }

        [Fact]
        public void TypingTheStartOfAStoredTitleInTheNewFormSuggestsItAndAClickFillsTheBox()
        {
            const string Box = "document.querySelector('input[id^=Title_]')";
            const string Suggestion = "document.querySelector('.ui-autocomplete li')";
            // The suggestion depends on the auto-complete setting added to Projects in the host's
            // farm text; "Website relaunch" must be a stored Title there.
            browser.Open(host.Url + "Lists/Projects/NewForm.aspx");
            browser.Type(Box, "Web");
            // A non-null offsetParent means the suggestion is actually displayed, not merely
            // present in the page.
            browser.WaitFor(Suggestion + " !== null && " + Suggestion + ".offsetParent !== null");
            Assert.Equal("Website relaunch", browser.Run(Suggestion + ".innerText"));
            browser.Click(Suggestion);
            Assert.Equal("Website relaunch", browser.Run(Box + ".value"));
        }

        [Fact]
        public void ListManagementsSettingsEntryOpensTheSettingsOfTheViewsList()
        {
            browser.Run("document.querySelector('[id$=\"SettingsMenu_ElriFen.ListManagement.Basic.CustomActionSetting\"] a').click()");
            browser.WaitFor("location.pathname.indexOf('/ElriFen.ListManagement.Basic/ListSetting.aspx') >= 0");
            Assert.Equal("?List=" + Projects, browser.Run("decodeURIComponent(location.search)"));
        }

        [Fact]
        public void TheOneByOneFormsLastSaveClosesItsDialogWithOKAndItsCancelWithCancel()
        {
            // window.results collects every dialogReturnValueCallback value, so the number and
            // order of closes can be checked later. openForm stays global so the same form can be
            // opened again for the cancel case. The URL names items 1 and 2 and starts at ID=1.
            browser.Run("window.results = []; window.openForm = function () { SP.UI.ModalDialog.showModalDialog({ url: '/_layouts/15/ElriFen.ListManagement.BatchEdit/ListItemEditOneByOnePage.aspx?List="
                + Projects + "&items=1|2&folders=&ID=1', dialogReturnValueCallback: function (result) { results.push(result); } }); }; openForm()");
            for (int item = 1; item <= 2; item++)
            {
                // The form shows "n of 2" for its current position. OK on the first item moves to
                // the second, and only the last OK closes the dialog.
                browser.WaitFor(Dialog + ".contentDocument.body.innerText.indexOf('" + item + " of 2') >= 0");
                browser.Run(Dialog + ".contentDocument.querySelector('input[id$=OKButton]').click()");
            }
            browser.WaitFor("results.length === 1 && !" + Dialog);
            // A single result after two saves shows that the first OK did not close the dialog;
            // the OK close passes 1.
            Assert.Equal(1, browser.Run("results[0]"));

            browser.Run("openForm()");
            browser.WaitFor(Dialog + ".contentDocument.body.innerText.indexOf('1 of 2') >= 0");
            browser.Run(Dialog + ".contentDocument.querySelector('input[id$=CancelButton]').click()");
            // Cancel on the first item closes the dialog at once, and 0 is appended after the
            // earlier 1.
            Assert.Equal("[1,0]", browser.Run("JSON.stringify(results)"));
            Assert.Equal(false, browser.Run("!!" + Dialog));
        }

        [Fact]
        public void AValueKeptOnTheOneByOneFormFillsTheNextItemsFormStillKept()
        {
            browser.Open(host.Url + "_layouts/15/ElriFen.ListManagement.BatchEdit/ListItemEditOneByOnePage.aspx?List=" + Projects + "&items=1|2&folders=&ID=1");
            // lckbt_Title is clicked to keep Title, the box is filled and item 1 is saved. The
            // same page then moves on to ID=2.
            browser.Run("document.getElementById('lckbt_Title').click(); document.querySelector('input[id^=Title_]').value = 'Kept'; document.querySelector('input[id$=OKButton]').click()");
            browser.WaitFor("location.search.indexOf('ID=2') >= 0 && document.readyState === 'complete'");
            Assert.Equal("Kept", browser.Run("document.querySelector('input[id^=Title_]').value"));
            // hid_lck_Title still holding 1 on item 2 shows that the keep flag carries over with
            // the value.
            Assert.Equal("1", browser.Run("document.getElementById('hid_lck_Title').value"));
        }

        [Fact]
        public void TheUploadPagesFolderButtonPicksTheLibrarysOneFolderAndTwoFilesLandThere()
        {
            browser.Open(host.Url + "_layouts/15/ElriFen.ListManagement.BatchEdit/Html5Upload.aspx?List=" + SharedDocuments + "&SupportHtml5=1");
            // Before any choice, the picker button shows its placeholder text.
            Assert.Equal("Choose Folder...", browser.Run("document.querySelector('input[id$=Locationpicker]').value"));
            browser.Click("document.querySelector('input[id$=Locationpicker]')");
            browser.WaitFor("!!" + Dialog + " && " + Dialog + ".contentDocument.querySelector('input[value*=Archive]') !== null");
            // For this library with its one folder, the tree is expected to render exactly two
            // PickerTreeFolder inputs.
            Assert.Equal(2, browser.Run(Dialog + ".contentDocument.querySelectorAll('input[name=PickerTreeFolder]').length"));
            browser.Click(Dialog + ".contentDocument.querySelector('input[value*=Archive]')");
            browser.Click(Dialog + ".contentDocument.querySelector('input[id$=OkButton]')");
            // After OK, the chosen folder's name is written back into the Folderpath box on the
            // upload page.
            Assert.Equal("Archive", browser.Run("document.querySelector('input[id$=Folderpath]').value"));

            // Browsers let script set a file input's files only from a DataTransfer's file list.
            // Assigning files raises no change event, so the event is dispatched by hand.
            browser.Run("var chosen = new DataTransfer(); chosen.items.add(new File(['one'], 'one.txt')); chosen.items.add(new File(['two'], 'two.txt'));" +
                "var input = document.querySelector('input[type=file]'); input.files = chosen.files; input.dispatchEvent(new Event('change'))");
            browser.Click("document.querySelector('input[id$=btnOK]')");
            browser.WaitFor("location.pathname.indexOf('/SelectActionPage.aspx') >= 0");
            // The upload is checked in the host's farm file itself: both names must appear as
            // items in the Archive folder of Shared Documents, sorted so that the comparison does
            // not depend on order.
            XElement library = XDocument.Load(host.FarmPath).Descendants("List").Single(l => (string)l.Attribute("Title") == "Shared Documents");
            Assert.Equal(new[] { "one.txt", "two.txt" }, library.Descendants("Item").Where(i => (string)i.Attribute("Folder") == "Archive")
                .Select(i => (string)i.Attribute("Name")).OrderBy(n => n).ToArray());
        }
    }
}
