/*
 * Applies social tags or a note in bulk to list items through an ASP.NET client callback. On
 * render, the page outputs the standard social data frame and then a script that builds a client
 * TagsAndNotes object with the checkbox names and localized texts. When the client raises the
 * callback, LoadPostData reads the list id, the item ids (or every item in the list), the tag
 * field and both checkboxes. RaiseCallbackEvent then either replaces or appends keyword tags on
 * each available item, or adds the HTML-encoded argument as a comment to each one. Tags are
 * resolved to terms in the default keywords term store, and a term is created there when none
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Microsoft.Office.Server.SocialData;
using Microsoft.Office.Server.UserProfiles;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Portal.WebControls;
using System.Reflection;
using ElriFen.Web;
using BaseResource = ElriFen.ListManagement.BatchEdit.Resource.SPB_ElriFen_ListManagement_BatchEdit_Core;

namespace ElriFen.ListManagement.BatchEdit.Layouts
{
    public class TagAndNotePage : SocialDataFrame, ICallbackEventHandler
    {
        /// <summary>
        /// Item ids as strings, taken from the query string or collected from the whole list;
        /// LoadPostData fills it on each callback.
        /// </summary>
        private List<string> itemIdList = new List<string>();

        /// <summary>
        /// Keyed by the part of each tag entry before "|", so each tag label is applied only once.
        /// </summary>
        private Dictionary<string, string> tags = new Dictionary<string, string>();

        /// <summary>
        /// These names are passed to the client script and read back from Request.Form, so the two
        /// sides must use the same values.
        /// </summary>
        private static readonly String PrivateCheckboxID = "PrivateCheckbox";
        private static readonly String AppendChangeCheckboxID = "AppendChangeCheckbox";

        /// <summary>
        /// Returned to the client by GetCallbackResult; it starts as an empty string.
        /// </summary>
        private string result = string.Empty;

        private String listId;

        private Microsoft.Office.Server.SocialData.SocialTagManager socialTagManager;

        private bool isPrivateTag = false;

        /// <summary>
        /// When false, an item's existing tags are deleted before the new ones are added, so the
        /// posted set replaces them.
        /// </summary>
        private bool appendChange = false;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Hide RecentItemControl for update the tag and note without dataframe.
            RecentItemControl.Visible = false;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            RegisterJavaScript();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            RenderScript(writer);
        }

        #region ICallbackEventHandler

        /// <summary>
        /// The client receives the value of result.
        /// </summary>
        public String GetCallbackResult()
        {
            return result;
        }

        /// <summary>
        /// The argument "Tag" selects tagging; any other value is taken as the note text itself.
        /// Nothing is done unless a list id and at least one item id were loaded.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            LoadPostData();

            if (!string.IsNullOrEmpty(listId) && itemIdList.Count > 0)
            {
                if (eventArgument == "Tag")
                {
                    // The tag manager is kept in a field because EnsureTermForKeyword and
                    // GetTermForKeyword read its TaxonomySession.
                    socialTagManager = new Microsoft.Office.Server.SocialData.SocialTagManager();

                    foreach (string itemId in itemIdList)
                    {
                        long id;
                        // Ids that do not parse as numbers are skipped. The original string, not
                        // the parsed number, is passed to the item handler.
                        if (long.TryParse(itemId, out id))
                        {
                            TagAndNote.SocialListItemHandler itemHandler = new TagAndNote.SocialListItemHandler(listId, itemId);
                            if (itemHandler.IsItemAvailable)
                            {
                                var itemUrl = itemHandler.ItemUrl;
                                var itemName = itemHandler.ItemName;

                                if (!appendChange)
                                {
                                    // delete 
                                    socialTagManager.DeleteTags(itemUrl);
                                }

                                // Each tag label is resolved or created as a keyword term before
                                // it is added with the item's name and the private flag.
                                foreach (string tag in tags.Keys)
                                {
                                    socialTagManager.AddTag(
                                        itemUrl, 
                                        EnsureTermForKeyword(tag), 
                                        itemName, 
                                        isPrivateTag);
                                }
                            }
                        }
                    }
                }
                else
                {
                    Microsoft.Office.Server.SocialData.SocialCommentManager socialCommentManager =
                        new Microsoft.Office.Server.SocialData.SocialCommentManager();

                    // The note is HTML-encoded once and the same text is added to every item.
                    var comment = SPHttpUtility.HtmlEncode(eventArgument);
                    foreach (string itemId in itemIdList)
                    {
                        long id;
                        if (long.TryParse(itemId, out id))
                        {
                            TagAndNote.SocialListItemHandler itemHandler = new TagAndNote.SocialListItemHandler(listId, itemId);
                            if (itemHandler.IsItemAvailable)
                            {
                                var itemUrl = itemHandler.ItemUrl;
                                var itemName = itemHandler.ItemName;

                                socialCommentManager.AddComment(
                                    itemUrl,
                                    comment,
                                    false,
                                    itemName);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns an existing term that is available for tagging, or else creates one in the
        /// keywords term set using the store's default language and commits it. A missing store or
        /// term set throws UserProfileException, which stops processing of the remaining tags and
        /// items.
        /// </summary>
        private Term EnsureTermForKeyword(string keyword)
        {
            Term result = GetTermForKeyword(keyword);
            if (result == null)
            {
                TermStore store = socialTagManager.TaxonomySession.DefaultKeywordsTermStore;
                if (store != null && store.KeywordsTermSet != null)
                {
                    result = store.KeywordsTermSet.CreateTerm(keyword, store.DefaultLanguage);
                    if (result != null)
                    {
                        store.CommitAll();
                    }
                }
                else
                {
                    throw new UserProfileException(TagAndNote.StringResourceManager.GetString("SocialTag_Exception_4"));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first matching term in the keywords term set that is available for tagging,
        /// or null. The keyword is trimmed before the lookup, and a null keyword throws
        /// ArgumentNullException.
        /// </summary>
        private Term GetTermForKeyword(string keyword)
        {
            if (keyword == null)
            {
                throw new ArgumentNullException("keyword");
            }

            TermStore store = socialTagManager.TaxonomySession.DefaultKeywordsTermStore;
            if (store != null && store.KeywordsTermSet != null)
            {
                keyword = keyword.Trim();
                TermCollection terms = store.KeywordsTermSet.GetTerms(keyword, true);

                foreach (Term term in terms)
                {
                    if (term.IsAvailableForTagging)
                    {
                        return term;
                    }
                }
            }

            return null;
        }

        private void LoadPostData()
        {
            // listId must be a GUID string for the whole-list branch below; a bad or missing value
            // throws there, the catch swallows it and itemIdList stays empty.
            listId = Request.QueryString["listId"];

            string idString = Request.QueryString["id"];
            if (!string.IsNullOrEmpty(idString))
            {
                // Ids come as a comma-separated list, for example "3,7,12". Empty segments are
                // kept and later fail long.TryParse.
                foreach (string id in idString.Split(','))
                {
                    itemIdList.Add(id);
                }
            }
            else
            {
                try
                {
                    Guid spListId = new Guid(listId);
                    SPList list = SPContext.Current.Web.Lists[spListId];
                    SPQuery query = new SPQuery();
                    // A RecursiveAll scope includes items inside folders, and the folders
                    // themselves, when the id parameter is absent.
                    query.ViewAttributes = "Scope=\"RecursiveAll\"";
                    SPListItemCollection allItems = list.GetItems(query);
                    foreach (SPItem item in allItems)
                    {
                        itemIdList.Add(item.ID.ToString());
                    }
                }
                catch (Exception)
                {
                }
            }
            string tagsStr = Request.Form["DataFrameManager$ctl06"];
            if (!string.IsNullOrEmpty(tagsStr))
            {
                // Entries are separated by ';' and each is "label|value". For example
                // "alpha|x;beta;alpha|y" yields alpha→x and beta→"", and the second alpha is
                // ignored.
                foreach (string tag in tagsStr.Split(';'))
                {
                    string[] tagKeyValue = tag.Split(
                        new char[] { '|' }, 
                        System.StringSplitOptions.RemoveEmptyEntries);
                    if (tagKeyValue.Length > 0 && !tags.ContainsKey(tagKeyValue[0]))
                    {
                        tags.Add(tagKeyValue[0], tagKeyValue.Length > 1 ? tagKeyValue[1] : string.Empty);
                    }
                }
            }

            // Browser checkboxes post "on" only when checked; a missing field means false.
            isPrivateTag = Request.Form[PrivateCheckboxID] == "on";
            appendChange = Request.Form[AppendChangeCheckboxID] == "on";
        }

        private void RegisterJavaScript()
        {
            Type clientScriptType = GetType();
            string jsKey = "TagsAndNotesScript";
            string jsUrl = "js/TagsAndNotes.js";

            // Registering the include only once keeps repeated PreRender passes from adding
            // duplicate script tags.
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(clientScriptType, jsKey))
            {
                jsUrl = UrlUtility.MakeSuffixedJavascriptUrl(jsUrl, Assembly.GetExecutingAssembly());

                Page.ClientScript.RegisterClientScriptInclude(clientScriptType, jsKey, jsUrl);
            }
        }

        private void RenderScript(HtmlTextWriter writer)
        {
            // The doubled braces produce literal JavaScript object braces. The resource strings
            // are placed inside single quotes without escaping.
            string strOptions = string.Format(
                "{{ saveButton: document.getElementById('SaveButton'),\r\n" +
                                                    "                                                    privateCheckbox: document.getElementById('PrivateChkBoxDataFrameManager_ctl01'),\r\n" +
                                                    "                                                    id: '{0}',\r\n" +
                                                    "                                                    privateCheckboxId: '{1}',\r\n" +
                                                    "                                                    appendChangeCheckboxId: '{2}',\r\n" +
                                                    "                                                    res: {3} }}",
                                                    ClientID,
                                                    PrivateCheckboxID,
                                                    AppendChangeCheckboxID,
                                                    string.Format("{{ workingText: '{0}', appendLabelText: '{1}', tagResult: '{2}', noteResult: '{3}'}}",
                                                    BaseResource.TagsAndNotes_WorkingText,
                                                    BaseResource.TagsAndNotes_AppendTitle,
                                                    BaseResource.TagsAndNotes_TagResult,
                                                    BaseResource.TagsAndNotes_NoteResult));

            // Written after base.Render, so the referenced SaveButton and checkbox elements exist
            // when the script runs. The client object's variable name is the page's ClientID.
            writer.Write(string.Format("<script type=\"text/javascript\">" +
                "var {0} = new SPB.ListManagement.TagsAndNotes({1});" +
                "</script>", ClientID, strOptions));
        }
    }
}
