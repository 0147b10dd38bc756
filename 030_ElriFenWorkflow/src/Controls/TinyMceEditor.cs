/*
 * Page control that loads the TinyMCE editor script and its init call into the page, keyed so that
 * several instances on one page register each script only once. OnPreRender adds the include,
 * built from the current SharePoint web's URL, and then an init block from GetTinyMceBlock. Render
 * writes only child controls. The editor attaches to textareas with the class mce_editable that
 * live elsewhere on the page.
 */
using System;
using Microsoft.SharePoint.WebControls;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Globalization;
using Microsoft.SharePoint;

namespace ElriFen.Workflow.Controls
{
    /// <summary>
    /// Provides the control for html editor.
    /// </summary>
    public class TinyMceEditor : Control
    {
        #region Static Fields

        /// <summary> The file key for javascript file of TinyMCE. </summary>
        private static readonly string TINYMCEJSFILEKEY;

        /// <summary> The block key for javascript block of TinyMCE. </summary>
        private static readonly string TINYMCEJSBLOCKKEY;

        /// <summary> The URL of tinymce.js. </summary>
        private static readonly string TINYMCEJSURL;

        #endregion
        #region Static Constructors

        /// <summary>
        /// Initializes the <see cref="TinyMceEditor"/> class.
        /// </summary>
        static TinyMceEditor()
        {
            // Registration keys shared by every instance; a second editor on the same page finds
            // them already registered and adds nothing.
            TINYMCEJSFILEKEY = "TinyMCEEditorControlJSFile";
            TINYMCEJSBLOCKKEY = "TinyMCEEditorControlJSBlock";
            // Relative to the web, so the include resolves to <web
            // url>/_layouts/ElriFen.Workflow/tiny_mce/tiny_mce.js at render time.
            TINYMCEJSURL = string.Format("{0}/{1}",
                "_layouts/ElriFen.Workflow",
                "tiny_mce/tiny_mce.js");
        }

        #endregion
        #region Protected Methods

        /// <summary>
        /// Protecteds the pre render.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The key check and the registration both use the page's type, so this test matches
            // the include registered below.
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(TINYMCEJSFILEKEY))
            {
                // Needs a SharePoint context: SPContext.Current.Web supplies the base URL, so the
                // script path follows the current web, not the site root.
                Page.ClientScript.RegisterClientScriptInclude(TINYMCEJSFILEKEY,
                    string.Format("{0}/{1}", SPContext.Current.Web.Url, TINYMCEJSURL));
            }

            if (!Page.ClientScript.IsClientScriptBlockRegistered(TINYMCEJSBLOCKKEY))
            {
                // Keyed by the page's type to match the check above. Passing true makes ASP.NET
                // wrap the returned JavaScript in script tags, which is why GetTinyMceBlock
                // returns bare code.
                Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), TINYMCEJSBLOCKKEY, GetTinyMceBlock(), true);
            }
        }

        /// <summary>
        /// Protecteds the render.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected override void Render(HtmlTextWriter writer)
        {
           // Emits no markup of its own. The editor appears only where the page already has a
           // textarea with class mce_editable.
           base.Render(writer);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the client key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        private string GetClientKey(string key)
        {
            return string.Format("{0}_{1}", ClientID, key);
        }

        /// <summary>
        /// Gets the tinymce code block.
        /// </summary>
        /// <returns></returns>
        private string GetTinyMceBlock()
        {
            // The init call is built as one JavaScript string across three pieces. convert_urls
            // false keeps links as entered instead of having TinyMCE rewrite them.
            string tinyMceCloseCode = @"tinyMCE.init({
            // General options
            mode: 'specific_textareas',  //textareas 
            editor_selector: 'mce_editable',
            theme: 'advanced',
            convert_urls: false,";

            // Uses the two-letter code of the request's UI culture, for example 'en' for en-US,
            // and ends the property with a comma so the next piece continues the object literal.
            tinyMceCloseCode += " language: '" + System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName + "',\n";

            tinyMceCloseCode += @"plugins: 'pagebreak,style,layer,table,save,advhr,advimage,advlink,emotions,iespell,inlinepopups,insertdatetime,preview,media,searchreplace,print,contextmenu,paste,directionality,fullscreen,noneditable,visualchars,nonbreaking,xhtmlxtras,template,wordcount,advlist',

            // Theme options
            theme_advanced_buttons1: 'bold,italic,underline,strikethrough,|,justifyleft,justifycenter,justifyright,justifyfull,fontselect,fontsizeselect',
            theme_advanced_buttons2: 'forecolor,|,cut,copy,paste,|,bullist,numlist,|,outdent,indent,|,undo,redo,|,cleanup,help,code',
            theme_advanced_buttons3: '',

            theme_advanced_toolbar_location: 'top',
            theme_advanced_toolbar_align: 'left',
            theme_advanced_statusbar_location: 'none',
            theme_advanced_resizing: false,

            // Example content CSS (should be your site CSS)
            content_css: 'css/content.css',

            // Drop lists for link/image/media/template dialogs
            template_external_list_url: 'lists/template_list.js',
            external_link_list_url: 'lists/link_list.js',
            external_image_list_url: 'lists/image_list.js',
            media_external_list_url: 'lists/media_list.js',

            // Style formats
            style_formats: [
	            { title: 'Bold text', inline: 'b' },
	            { title: 'Red text', inline: 'span', styles: { color: '#ff0000'} },
	            { title: 'Red header', block: 'h1', styles: { color: '#ff0000'} },
	            { title: 'Example 1', inline: 'span', classes: 'example1' },
	            { title: 'Example 2', inline: 'span', classes: 'example2' },
	            { title: 'Table styles' },
	            { title: 'Table row 1', selector: 'tr', classes: 'tablerow1' }
		    ],

            // Replace values for the template plugin
            template_replace_values: {
                username: 'Some User',
                staffid: '991234'
            }
        });";
            // The string is plain JavaScript that calls tinyMCE.init once with the options above.
            return tinyMceCloseCode;
        }
        #endregion
    }
}
