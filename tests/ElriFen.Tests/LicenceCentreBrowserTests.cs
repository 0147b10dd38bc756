// The licence centre (020) in a browser, on the shipped farm through the host: a product's Register opens the code page
// in SharePoint's dialog, a licence file chosen in its upload frame fills the code, the code is refused (no key ships)
// and the result page's Close closes the dialog; the result page's Back shows the register form alone.
using System;
using System.IO;
using Xunit;

namespace ElriFen.Tests
{
    public class LicenceCentreBrowserTests : IDisposable
    {
        const string Dialog = "document.querySelector('iframe.ms-dlgFrame').contentDocument";

        readonly RunningHost host = new RunningHost(url => File.ReadAllText(Path.Combine(RunningHost.RepositoryRoot, "sites", "farm.xml"))
            .Replace("http://127.0.0.1:8080", url.TrimEnd('/')).Replace("localhost:8080", new Uri(url).Authority));
        readonly Browser browser = new Browser();

        public void Dispose()
        {
            browser.Dispose();
            host.Dispose();
        }

        [Fact]
        public void ALicenceFileChosenOnTheRegisterDialogIsRefusedAndCloseClosesTheDialog()
        {
            browser.Open(host.Url + "_admin/elrifen.foundation/licensemanagement/licensecentermainform.aspx");
            // On the farm's first visit the centre gathers its figures first, then reloads.
            browser.WaitFor("document.querySelector('[onclick*=showVerifyLicenseForm]') !== null");
            browser.Run("document.querySelector('[onclick*=showVerifyLicenseForm]').click()");
            browser.WaitFor(Dialog + ".getElementById('hiddenframe').contentDocument.getElementById('LicenseFileUpload') !== null");
            Assert.Equal(true, browser.Run(Dialog + ".getElementById('hiddenframe').getBoundingClientRect().height > 0"));
            browser.Run("var input = " + Dialog + ".getElementById('hiddenframe').contentDocument.getElementById('LicenseFileUpload');" +
                "var chosen = new DataTransfer(); chosen.items.add(new File(['NOT-A-KEY'], 'licence.txt', { type: 'text/plain' }));" +
                "input.files = chosen.files; input.dispatchEvent(new Event('change'))");
            browser.WaitFor(Dialog + ".querySelector('textarea[id$=LicenseCodeTextBox]').value === 'NOT-A-KEY'");

            browser.Run(Dialog + ".querySelector('[id$=VerifyButton]').click()");
            browser.WaitFor(Dialog + ".querySelector('[id$=CloseButton]') !== null");
            Assert.Contains("The license was not registered", (string)browser.Run(Dialog + ".body.innerText"));
            browser.Run(Dialog + ".querySelector('[id$=CloseButton]').click()");
            browser.WaitFor("document.readyState === 'complete' && document.querySelectorAll('iframe.ms-dlgFrame').length === 0");
        }

        [Fact]
        public void BackAfterARefusedCodeShowsTheRegisterFormAlone()
        {
            browser.Open(host.Url + "_admin/elrifen.foundation/licensemanagement/VerifyLicenseForm.aspx?FeatureId=829e0c9f-2261-4f16-8392-22e0fd9c68f7");
            // Mono left the transfer's abort pending at times only: the round is made several times.
            for (int round = 0; round < 5; round++)
            {
                browser.Type("document.querySelector('textarea[id$=LicenseCodeTextBox]')", "NOT-A-KEY");
                browser.Click("document.querySelector('[id$=VerifyButton]')");
                browser.WaitFor("document.readyState === 'complete' && document.querySelector('[id$=BackButton]') !== null");
                browser.Click("document.querySelector('[id$=BackButton]')");
                browser.WaitFor("document.readyState === 'complete' && document.querySelector('[id$=BackButton]') === null");
                Assert.Equal(1, browser.Run("document.querySelectorAll('textarea[id$=LicenseCodeTextBox]').length"));
                Assert.Equal(false, browser.Run("document.body.innerText.indexOf('The license was') >= 0"));
            }
        }
    }
}
