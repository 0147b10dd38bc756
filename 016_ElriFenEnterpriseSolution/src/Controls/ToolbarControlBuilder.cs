/*
 * Tells the page parser how to build ToolbarControl children: whitespace between tags is not kept
 * as literals, and child tag names map to types case-insensitively.
 */
using System;
using System.Collections.Generic;

namespace ElriFen.EnterpriseSolution.Controls
{
    internal class ToolbarControlBuilder : System.Web.UI.ControlBuilder
    {
        public override bool AllowWhitespaceLiterals()
        {
            return false;
        }
        public override Type GetChildControlType(string tagName, System.Collections.IDictionary attribs)
        {
            // A case-insensitive match, so "toolbarbuttoncontrol" also resolves; any other name
            // returns null.
            if (string.Compare(tagName, "ToolbarButtonControl", true) == 0)
            {
                return typeof(ToolbarButtonControl);
            }
            else if (string.Compare(tagName, "ToolbarSplitLineControl", true) == 0)
            {
                return typeof(ToolbarSplitLineControl);
            }
            return null;
        }
    }
}
