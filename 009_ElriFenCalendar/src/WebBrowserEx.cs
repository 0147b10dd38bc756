using System.Windows.Forms;

namespace ElriFen.Calendar
{
    /// <summary>
    /// The browser the PDF export renders the calendar in, off screen: no script error dialogs, no context menu,
    /// no navigation by dropped files.
    /// </summary>
    internal class WebBrowserEx : WebBrowser
    {
        public WebBrowserEx()
        {
            ScriptErrorsSuppressed = true;
            IsWebBrowserContextMenuEnabled = false;
            AllowWebBrowserDrop = false;
        }
    }
}
