/*
 * Builds the functions a picker can offer by turning each ExpressionFunction enum name into a
 * PickerItem, leaving out the six names filtered inside the loop.
 */
using System;
using System.Collections.Generic;
using ElriFen.SharePoint.ExpressionParser;

namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// Class for common function utilities.
    /// </summary>
    internal class FunctionHandler
    {
        /// <summary>
        /// Gets the functions.
        /// </summary>
        /// <returns></returns>
        internal static List<PickerItem> GetFunctions()
        {
            List<PickerItem> pickerItems = new List<PickerItem>();
            PickerItem item = null;
            // Enum.GetNames returns the names in the order of the enum's values, so the picker
            // entries follow that order.
            foreach (string name in Enum.GetNames(typeof(ExpressionFunction)))
            {
                // filter functions that are not applicable for this control
                if (!name.Equals(ExpressionFunction.Abs.ToString()) && !name.Equals(ExpressionFunction.AddYears.ToString()) && !name.Equals(ExpressionFunction.ToInt.ToString()) && !name.Equals(ExpressionFunction.ToLower.ToString()) && !name.Equals(ExpressionFunction.ToUpper.ToString()) && !name.Equals(ExpressionFunction.ToNumber.ToString()))
                {
                    // Text and Value both hold the bare enum name, so a selected value matches an
                    // ExpressionFunction name exactly.
                    item = new PickerItem();
                    item.Text = name;
                    item.Value = name;
                    pickerItems.Add(item);
                }
            }
            // Never null.
            return pickerItems;
        }
    }
}
