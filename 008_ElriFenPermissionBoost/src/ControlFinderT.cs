/*
 * Finds controls of type TYPE above or below a given control by passing FormUtility's search
 * routines a predicate that accepts only TYPE instances, then casting what they return. Every
 * result is checked again with an is test, so a miss gives null or an empty list rather than an
 * exception.
 */
using System.Collections.Generic;
using System.Web.UI;

namespace ElriFen.PermissionBoost
{
    public static class ControlFinderT<TYPE> where TYPE : Control
    {
        public static TYPE FindParentControl(Control control)
        {
            Control target = ElriFen.SharePoint.FormUtility.FindParentControl(control, new ElriFen.SharePoint.FormUtility.ControlMatch(MatchControlType));
            if (target != null && target is TYPE)
            {
                return target as TYPE;
            }
            return null;
        }

        public static TYPE FindChildControl(Control control)
        {
            Control target = ElriFen.SharePoint.FormUtility.FindChildControl(control, new ElriFen.SharePoint.FormUtility.ControlMatch(MatchControlType));
            if (target != null && target is TYPE)
            {
                return target as TYPE;
            }
            return null;
        }

        public static List<TYPE> FindChildControls(Control control)
        {
            return FindChildControls(control, true);
        }

        /// <summary>
        /// isContinue is passed through unchanged, and the one-argument overload always passes
        /// true. Matches are copied into a new typed list in the order FormUtility returns them.
        /// </summary>
        public static List<TYPE> FindChildControls(Control control, bool isContinue)
        {
            List<TYPE> targets = new List<TYPE>();

            List<Control> controls = ElriFen.SharePoint.FormUtility.FindChildControls(control,
                new ElriFen.SharePoint.FormUtility.ControlMatch(MatchControlType), isContinue);
            
            foreach (Control target in controls)
            {
                if (target is TYPE)
                {
                    targets.Add(target as TYPE);
                }
            }
            return targets;
        }

        private static bool MatchControlType(Control control)
        {
            return control is TYPE;
        }
    }
}
