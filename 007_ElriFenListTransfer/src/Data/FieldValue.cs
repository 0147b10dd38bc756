/*
 * Holds one column of a ViewItem: its internal name, display name, raw value and display text. It
 * can also turn the display text into output ready for HTML. DispalyAsHtml renders the DocIcon
 * column as an img tag. The image is the icon DocIconsManager gives for the display value, or a
 * fixed folder image when the owning item is a folder. The File_x0020_Size column is shown as
 * whole kilobytes. Any other column, or a size that does not parse as an int, returns DisplayValue
 * unchanged.
 */
using System;
using ElriFen.ListTransfer.Utilities;

namespace ElriFen.ListTransfer.Data
{
    public class FieldValue
    {
        private ViewItem item;

        private string name;

        private string displayName;

        private object val;

        private string displayValue;

        /// <summary>
        /// Internal, so only this assembly creates values. The owning item must be set, because
        /// DispalyAsHtml reads Item.IsFolder for icon columns.
        /// </summary>
        internal FieldValue(ViewItem item)
        {
            Item = item;
        }

        public ViewItem Item
        {
            get
            {
                return item;
            }
            set
            {
                item = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return displayName;
            }
            set
            {
                displayName = value;
            }
        }

        public object Value
        {
            get
            {
                return val;
            }
            set
            {
                val = value;
            }
        }

        public string DisplayValue
        {
            get
            {
                return displayValue;
            }
            set
            {
                displayValue = value;
            }
        }

        private static readonly string FolderIcon = "/_layouts/15/images/folder.gif";
        public string DispalyAsHtml
        {
            get
            {
                if ("DocIcon".Equals(Name, StringComparison.OrdinalIgnoreCase))
                {
                    string iconUrl = DocIconsManager.Instance.GetDocIcon(DisplayValue);
                    if (Item.IsFolder)
                    {
                        iconUrl = FolderIcon;
                    }

                    iconUrl = string.Format("<img src='{0}' alt='icon' style='border:none'></img>", iconUrl);
                    return iconUrl;
                }
                else if("File_x0020_Size".Equals(Name,StringComparison.OrdinalIgnoreCase))
                {
                    if (!string.IsNullOrEmpty(DisplayValue))
                    {
                        int fileSize=0;
                        if (int.TryParse(DisplayValue, out fileSize))
                        {
                            // Example: DisplayValue "5000" gives 5000 / 1024 = 4 by integer
                            // division, shown as "4 KB". Any parsed value of 1024 or less is shown
                            // as "1 KB".
                            if (fileSize > 1024)
                            {
                                fileSize = fileSize / 1024;
                            }
                            else
                            {
                                fileSize = 1;
                            }

                            return string.Format("{0} KB", fileSize);
                        }
                    }
                }

                return DisplayValue;
            }
        }

    }
}
