/*
 * Decides whether a permission part may be saved, and builds the result the save returns. Check
 * runs three tests in a fixed order: the name is present, no other part uses it, and at least one
 * person is selected. It returns the first failure or null, and the caller then saves and answers
 * with Succeeded. Failed and Succeeded are the only builders of the result here, so every failure
 * fills the same three fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElriFen.CVP.BLL.ResourceModule;
using ElriFen.CVP.SystemInterface.ColumnPermissionModule;
using ElriFen.PermissionBoost.Settings;

namespace ElriFen.CVP.BLL.ColumnPermissionModule
{
    /// <summary>The checks a permission part passes before it is saved; each failure names where it is and why.</summary>
    internal static class PermissionPartValidator
    {
        /// <summary>A failed result, or null when the part's name and people are set and the name is not another part's.</summary>
        internal static SaveColumnPermissionConfResult Check(Guid partId, string name, PeopleSelectionSetting includePeoples, IEnumerable<KeyValuePair<Guid, string>> otherParts)
        {
            // A name of only spaces counts as empty, so "   " fails here rather than later as a
            // duplicate.
            if (string.IsNullOrEmpty(name) || name.Trim().Length == 0)
            {
                return Failed("Name", SPBColumnViewPermissionUI.MsgPermissionPartNameRequired);
            }
            // The part's own entry is skipped by Id, so saving a part under its stored name
            // passes. The match ignores case but trims only the new name, so "Sales " clashes with
            // a stored "sales".
            if (otherParts.Any(part => part.Key != partId && string.Equals(part.Value, name.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                return Failed("Name", SPBColumnViewPermissionUI.PartNameExistedMessage);
            }
            if (!SelectsPeople(includePeoples))
            {
                return Failed("IncludePeoples", SPBColumnViewPermissionUI.NoIncludeUserMessage);
            }
            return null;
        }

        /// <summary>
        /// The location is the field the message belongs to; Check uses "Name" or "IncludePeoples".
        /// </summary>
        internal static SaveColumnPermissionConfResult Failed(string location, string message)
        {
            return new SaveColumnPermissionConfResult { succeed = false, erroLocation = location, errorMsg = message };
        }

        internal static SaveColumnPermissionConfResult Succeeded()
        {
            return new SaveColumnPermissionConfResult { succeed = true, nextStepUrl = string.Empty };
        }

        /// <summary>
        /// True when any one source of people is set. A null setting fails, and so does a
        /// Principals list holding only empty strings or empty field sections.
        /// </summary>
        private static bool SelectsPeople(PeopleSelectionSetting people)
        {
            return people != null
                && (people.IsSelectAllUser
                    || people.IsAnonymousChecked
                    || (people.Principals != null && people.Principals.Any(p => !string.IsNullOrEmpty(p)))
                    || (people.CurrentListUserFieldsSection != null && people.CurrentListUserFieldsSection.FieldNames != null && people.CurrentListUserFieldsSection.FieldNames.Count > 0)
                    || (people.ExternalListsUserFieldsSection != null && people.ExternalListsUserFieldsSection.Count > 0));
        }
    }
}
