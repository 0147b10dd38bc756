/*
 * A row in a view, with its id, URL, folder flag and a string-keyed map of FieldValue objects.
 * FieldValues creates its dictionary on first access, so callers can add to it directly and never
 * get null.
 */
using System.Collections.Generic;

namespace ElriFen.ListTransfer.Data
{
    public class ViewItem
    {
        private Dictionary<string,FieldValue> fieldValues;

        private int id;

        private bool isFolder;

        private string url;

        public ViewItem()
        {
            // Items start as non-folders. FieldValue.DispalyAsHtml reads this flag to choose the
            // folder icon.
            IsFolder = false;
        }

        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public bool IsFolder { 
            get { return isFolder; }
            set { isFolder = value; }
        }
        
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
            }
        }

        public Dictionary<string, FieldValue> FieldValues
        {
            get
            {
                if (fieldValues == null)
                {
                    fieldValues = new Dictionary<string, FieldValue>();
                }

                return fieldValues;
            }
        }

    }
}
