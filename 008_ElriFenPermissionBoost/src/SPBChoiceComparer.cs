/*
 * Orders SPBPickerItem values by Group, then by Name, then by Id, and uses each later key only
 * when the earlier ones are equal.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace ElriFen.PermissionBoost
{
    class SPBChoiceComparer : IComparer<SPBPickerItem>
    {
        #region IComparer Members

        /// <summary>
        /// Example: items (Group "A", Name "x") and (Group "A", Name "y") tie on Group, so Name
        /// decides and the result is negative. Both arguments must be non-null unless they are the
        /// same reference.
        /// </summary>
        public int Compare(SPBPickerItem c1, SPBPickerItem c2)
        {
            // Equal references, including two nulls, return 0 before any property is read.
            if (!object.ReferenceEquals(c1 , c2))
            {
                int comparison = c1.Group.CompareTo(c2.Group);
                if (comparison == 0)
                {
                    comparison = c1.Name.CompareTo(c2.Name);
                    if (comparison == 0)
                    {
                        comparison = c1.Id.CompareTo(c2.Id);
                        if (comparison == 0)
                        {
                            return 0;
                        }
                        else
                        {
                            return comparison;
                        }
                    }
                    else
                    {
                        return comparison;
                    }
                }
                else
                {
                    return comparison;
                }
            }
            else
            {
                return 0;
            }
        }

        #endregion
    } 
}
