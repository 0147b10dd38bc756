// Stand-in for Microsoft.SharePoint.SPFormCollection, which no registry serves: the form pages of a list
// (NewForm.aspx, EditForm.aspx, DispForm.aspx; under Forms/ in libraries).
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    public partial class SPFormCollection : SPBaseCollection
    {
        private readonly SPList list;

        internal SPFormCollection(SPList list)
        {
            this.list = list;
        }

        public SPForm this[PAGETYPE type]
        {
            get
            {
                string page;
                switch (type)
                {
                    case PAGETYPE.PAGE_NEWFORM: page = list.BaseType == SPBaseType.DocumentLibrary ? "Upload.aspx" : "NewForm.aspx"; break;
                    case PAGETYPE.PAGE_EDITFORM: page = "EditForm.aspx"; break;
                    default: page = "DispForm.aspx"; break;
                }
                string folder = list.BaseType == SPBaseType.DocumentLibrary ? "Forms/" : string.Empty;
                return new SPForm(list, type, SPXml.CombineUrl(list.RootFolderUrl, folder + page));
            }
        }

        /// <summary>
        /// Count is always 3 here, whatever form pages the list has, whereas SharePoint counts the
        /// list's actual forms.
        /// </summary>
        public override int Count { get { return 3; } }

        public override IEnumerator GetEnumerator()
        {
            return new List<SPForm> { this[PAGETYPE.PAGE_DISPLAYFORM], this[PAGETYPE.PAGE_EDITFORM], this[PAGETYPE.PAGE_NEWFORM] }.GetEnumerator();
        }
    }
}
