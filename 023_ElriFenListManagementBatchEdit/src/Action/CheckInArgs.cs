/*
 * Holds the settings for checking an item in: the check-in type, whether the item stays checked
 * out, and a comment.
 */
using System;
using Microsoft.SharePoint;

namespace ElriFen.ListManagement.BatchEdit.Action
{
    public class CheckInArgs
    {
        public SPCheckinType CheckInType {get; set; }
        public bool RetainCheckedout { get; set; }
        public string Comment { get; set; }

    }
}
