/*
 * Applies a fixed social tag to a batch of SharePoint list items described by a JSON request. The
 * constructor turns the request into a QuickTagRequest and creates one SocialTagManager, which the
 * tagging loop and the keyword-term lookup then share through its TaxonomySession. Execute walks
 * the comma-separated item ids and resolves each one through SocialListItemHandler. For each item
 * that exists, it gets the keyword term from EnsureTermForKeyword, which searches the default
 * keywords term set via GetTermForKeyword and creates and commits a term only when no taggable
 * match exists.
 */
using System;
using System.Text;
using ElriFen.ListManagement.Core.Status;
using System.Web.Script.Serialization;
using Microsoft.Office.Server.SocialData;
using System.Globalization;
using Microsoft.Office.Server.UserProfiles;
using Microsoft.SharePoint.Taxonomy.Generic;
using Microsoft.SharePoint.Taxonomy;

namespace ElriFen.ListManagement.BatchEdit.TagAndNote
{
    /// <summary>
    ///  Quick tag command
    /// </summary>
    public class QuickTagCommand : ICommand
    {
        private QuickTagRequest quickTagRequest;
        private SocialTagManager socialTagManager;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="param">Param</param>
        public QuickTagCommand(string param)
        {
            JavaScriptSerializer jScript = new JavaScriptSerializer();
            // JSON properties missing from the payload stay null, and AddQuickTagToListItem then
            // skips the whole batch.
            quickTagRequest = jScript.Deserialize<QuickTagRequest>(param);
            // One manager serves the whole command, so tagging and term lookup use the same
            // taxonomy session.
            socialTagManager = new SocialTagManager();
        }

        /// <summary>
        /// Execute command
        /// </summary>
        /// <returns>Whether succeed</returns>
        public object Execute()
        {
            // Items whose id does not parse or that cannot be found are skipped silently, so true
            // only means that no exception escaped.
            AddQuickTagToListItem();
            return true;
        }

        /// <summary>
        /// Add quick tag to listitem
        /// </summary>
        private void AddQuickTagToListItem()
        {
            // Both the list id and the item id string must be non-empty; otherwise nothing is
            // tagged.
            if (quickTagRequest != null && !string.IsNullOrEmpty(quickTagRequest.ItemIds) && !string.IsNullOrEmpty(quickTagRequest.ListId))
            {
                // For example "3, 7,x" gives three entries; " 7" still parses below because
                // long.TryParse accepts surrounding white space, while "x" is dropped.
                string[] itemIds = quickTagRequest.ItemIds.Split(',');
                if (Microsoft.SharePoint.SPContext.Current != null &&
                    Microsoft.SharePoint.SPContext.Current.Web != null)
                {
                    CultureInfo currentCulture = new CultureInfo((int)(Microsoft.SharePoint.SPContext.Current.Web.RegionalSettings.LocaleId));
                }

                foreach (string itemId in itemIds)
                {
                    long result;
                    if (long.TryParse(itemId, out result))
                    {
                        // A new handler is created for each item; it resolves the list through
                        // SPContext.Current.Web, so this has to run inside a SharePoint request.
                        SocialListItemHandler socialItemHandler = new SocialListItemHandler(quickTagRequest.ListId, itemId);
                        if (socialItemHandler.IsItemAvailable)
                        {
                            Uri itemUrl = socialItemHandler.ItemUrl;
                            string itemName = socialItemHandler.ItemName;
                            // The term is looked up again for every item; once the first item has
                            // created it, later calls find it through GetTermForKeyword instead of
                            // creating it again.
                            socialTagManager.AddTag(itemUrl, EnsureTermForKeyword("I like it"), itemName, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get or create the Term under default keyword termstore in MMS.
        /// </summary>
        /// <param name="keyword">The tag to ensure.</param>
        /// <returns>The corresponding Term object to operate further.</returns>
        private Term EnsureTermForKeyword(string keyword)
        {
            Term result = GetTermForKeyword(keyword);
            // A null result means no term matched that is available for tagging, so a new keyword
            // term is created in the term store's default language.
            if (result == null)
            {
                TermStore keywordTermStore = this.socialTagManager.TaxonomySession.DefaultKeywordsTermStore;
                // Without a default keywords term store or keywords term set nothing can be
                // created, so the failure surfaces as an exception carrying a localized message
                // from StringResourceManager.
                if (keywordTermStore == null || keywordTermStore.KeywordsTermSet == null)
                {
                    throw new UserProfileException(StringResourceManager.GetString("SocialTag_Exception_4"));
                }
                result = keywordTermStore.KeywordsTermSet.CreateTerm(keyword, keywordTermStore.DefaultLanguage);
                // CommitAll persists the new term; when CreateTerm returns null the commit is
                // skipped and null goes back to the caller.
                if (result != null)
                {
                    keywordTermStore.CommitAll();
                }
            }

            return result;
        }

        /// <summary>
        /// Get the Term in MMS which mapped to specified tag.
        /// </summary>
        /// <param name="keyword">The tag to identify item in MMS.</param>
        /// <returns>Term object in MMS mapped to specified tag if it exits, else null.</returns>
        private Term GetTermForKeyword(string keyword)
        {
            if (keyword == null)
            {
                throw new ArgumentNullException("keyword");
            }

            TermStore defaultKeywordsTermStore = this.socialTagManager.TaxonomySession.DefaultKeywordsTermStore;
            // A missing store or term set gives null here rather than an exception;
            // EnsureTermForKeyword then repeats the check and throws.
            if (defaultKeywordsTermStore != null && defaultKeywordsTermStore.KeywordsTermSet != null)
            {
                keyword = keyword.Trim();
                // Among the matches for the trimmed keyword, the first one available for tagging
                // wins; unavailable matches are passed over, and if none remain the method returns
                // null.
                GenericCollection<Term> terms = defaultKeywordsTermStore.KeywordsTermSet.GetTerms(keyword, true);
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
    }
}
