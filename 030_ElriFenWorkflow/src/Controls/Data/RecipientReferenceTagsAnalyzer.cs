/*
 * Builds the set of reference tags that a recipient's settings point to and stores it on the
 * recipient, replacing whatever collection it held before. InitReferencedTags walks four sources
 * in a fixed order: user columns, bracketed email entries, workflow variables and the columns of
 * external recipients together with their filter tags. Column tags carry site, web and list ids.
 * These come from the given list, from the list behind a lookup field, or from the external
 * recipient's own ids. A null recipient leaves everything untouched, and the collection is
 * assigned even when no tag was built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElriFen.SharePoint;
using Microsoft.SharePoint;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;

namespace ElriFen.Workflow.Controls.Data
{
    public class RecipientReferenceTagsAnalyzer
    {
        /// <summary>
        /// The list supplies the ids for plain user and email tags and is where lookup field names
        /// are resolved. A null variables argument only skips the variable section.
        /// </summary>
        public static void InitReferencedTags(SPList list, List<Variable> variables, Recipient recipient)
        {
            ReferenceTagCollection referenceTags = new ReferenceTagCollection();

            if (recipient != null)
            {
                if (recipient.UserFields != null && recipient.UserFields.Count > 0)
                {
                    ColumnReferenceTag userTag = null;
                    foreach (string user in recipient.UserFields)
                    {
                        // One part means a user column on the list itself. With two or more parts,
                        // the first part is resolved as a lookup field on the list and the second
                        // becomes the field title on the list that the lookup points to.
                        List<string> userFields = FieldUtility.ParseFieldName(user);
                        // Reset on every pass so a field whose lookup check fails does not add the
                        // previous iteration's tag a second time.
                        userTag = null;
                        if (userFields.Count < 2)
                        {
                            userTag = new ColumnReferenceTag()
                            {
                                Title = user,
                                FieldTitle = user,
                                FieldType = SPFieldType.User.ToString(),
                                TagName = user,
                                SiteId = list.ParentWeb.Site.ID.ToString(),
                                WebId = list.ParentWeb.ID.ToString(),
                                ListId = list.ID.ToString()
                            };
                        }
                        else
                        {
                            SPField lookupField = FieldUtility.GetRelatedField(list, userFields[0]);
                            if (FieldUtility.IsRealLookupField(lookupField))
                            {
                                SPFieldLookup lookupFieldConverted = lookupField as SPFieldLookup;
                                // The tag's site, web and list ids come from the lookup's target
                                // list, not from the list passed in, while TagName keeps the full
                                // original text.
                                SPList lookupByList = FieldUtility.GetLookupList(lookupFieldConverted);

                                userTag = new ColumnReferenceTag()
                                {
                                    Title = user,
                                    FieldTitle = userFields[1],
                                    FieldType = SPFieldType.User.ToString(),
                                    TagName = user,
                                    SiteId = lookupByList.ParentWeb.Site.ID.ToString(),
                                    WebId = lookupByList.ParentWeb.ID.ToString(),
                                    ListId = lookupByList.ID.ToString()
                                };
                            }
                        }

                        // userTag stays null when the lookup branch is skipped, and no tag is
                        // added for that field.
                        if (userTag != null)
                        {
                            referenceTags.Add(userTag);
                        }
                    }
                }

                if (recipient.Emails != null && recipient.Emails.Count > 0)
                {
                    ColumnReferenceTag emailTag = null;
                    foreach (string email in recipient.Emails)
                    {
                        // Only entries wrapped in square brackets become tags; plain addresses are
                        // skipped here. For example, "[Email]" yields a Text-typed tag named
                        // "Email".
                        if (email.StartsWith("[") && email.EndsWith("]"))
                        {
                            string tempEmailAddress = email.TrimStart('[');
                            string emailAddress = tempEmailAddress.TrimEnd(']');

                            emailTag = new ColumnReferenceTag();
                            emailTag.Title = emailAddress;
                            emailTag.FieldTitle = emailAddress;
                            emailTag.FieldType = SPFieldType.Text.ToString();
                            emailTag.TagName = emailAddress;
                            emailTag.SiteId = list.ParentWeb.Site.ID.ToString();
                            emailTag.WebId = list.ParentWeb.ID.ToString();
                            emailTag.ListId = list.ID.ToString();

                            referenceTags.Add(emailTag);
                        }
                    }
                }

                if (variables != null && recipient.WorkflowVariables != null && recipient.WorkflowVariables.Count > 0)
                {
                    VariableReferenceTag varTag = null;
                    foreach (string variable in recipient.WorkflowVariables)
                    {
                        // The brackets are stripped only for the lookup. TagName and Title keep
                        // the original text, so "[Var]" is matched through GetOriginalText("Var")
                        // but tagged as "[Var]".
                        string tempVariableName = variable.TrimStart('[');
                        string variableName = tempVariableName.TrimEnd(']');

                        VariablesPickerItemFormater formatter = new VariablesPickerItemFormater(new WorkflowKeyWords());
                        // Find returns the first variable with a matching name; a name with no
                        // match produces no tag.
                        Variable targetVariable = variables.Find(v => v.Name == formatter.GetOriginalText(variableName));
                        if (targetVariable != null)
                        {
                            varTag = new VariableReferenceTag() { RelatedVariable = targetVariable, TagName = variable, Title = variable };
                            referenceTags.Add(varTag);
                        }
                    }
                }

                if (recipient.ExternalRecipients != null && recipient.ExternalRecipients.Count > 0)
                {
                    ColumnReferenceTag externalTagColumn = null;
                    foreach (ExternalRecipient externalRecipient in recipient.ExternalRecipients)
                    {
                        // Filter tags are added inside this check, so an external recipient with
                        // no columns contributes no tags at all, not even from its filter.
                        if (externalRecipient.Columns != null && externalRecipient.Columns.Count > 0)
                        {
                            foreach (string title in externalRecipient.Columns)
                            {
                                externalTagColumn = new ColumnReferenceTag();
                                externalTagColumn.Title = title;
                                externalTagColumn.FieldTitle = title;
                                externalTagColumn.FieldType = SPFieldType.User.ToString();
                                externalTagColumn.TagName = title;
                                // External column tags point at the recipient's own site, web and
                                // list, not at the list passed in.
                                externalTagColumn.SiteId = externalRecipient.SiteID.ToString();
                                externalTagColumn.WebId = externalRecipient.WebID.ToString();
                                externalTagColumn.ListId = externalRecipient.ListID.ToString();
                                referenceTags.Add(externalTagColumn);
                            }

                            if (externalRecipient.Filter != null)
                            {
                                referenceTags.AddRange(externalRecipient.Filter.ReferenceTags);
                            }
                        }
                    }
                }

                // Overwrites any earlier ReferenceTags, so calling this again rebuilds the tags
                // rather than adding to them.
                recipient.ReferenceTags = referenceTags;
            }
        }
    }
}
