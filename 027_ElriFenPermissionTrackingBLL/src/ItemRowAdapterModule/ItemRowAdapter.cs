/*
 * Turns one row of loosely typed item data into the typed row class that matches its ItemType
 * entry, and keeps both the type and the row. The ItemType text is parsed as an enum name, and
 * JavaScriptSerializer.ConvertToType maps the dictionary's keys onto the chosen row class.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;

namespace ElriFen.PermissionTracking.BLL.ItemRowAdapterModule
{
    internal class ItemRowAdapter
    {
        private JavaScriptSerializer JavaScriptSerializer { get; set; }
        public object ItemRow { get; private set; }
        public DataGridItemType ItemType { get; private set; }
        
        protected ItemRowAdapter()
        {
            // The serializer's length and recursion limits are set once here and apply to every
            // conversion this adapter makes.
            JavaScriptSerializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue, RecursionLimit = 100 };
        }
        
        public ItemRowAdapter(Dictionary<string, object> itemData)
            : this()
        {
            // A missing ItemType key throws KeyNotFoundException and an unknown name throws
            // ArgumentException; an item type with no case below leaves ItemRow null.
            ItemType = (DataGridItemType)Enum.Parse(typeof(DataGridItemType), itemData["ItemType"].ToString());
            switch (ItemType)
            {
                case DataGridItemType.WebApplication:
                    ItemRow = JavaScriptSerializer.ConvertToType<WebApplicationRow>(itemData);
                    break;
                case DataGridItemType.RootWeb:
                case DataGridItemType.Web:
                    ItemRow = JavaScriptSerializer.ConvertToType<WebRow>(itemData);
                    break;
                case DataGridItemType.RootList:
                case DataGridItemType.List:
                    ItemRow = JavaScriptSerializer.ConvertToType<ListRow>(itemData);
                    break;
                case DataGridItemType.RootFolder:
                case DataGridItemType.Folder:
                    ItemRow = JavaScriptSerializer.ConvertToType<FolderRow>(itemData);
                    break;
                case DataGridItemType.Item:
                    ItemRow = JavaScriptSerializer.ConvertToType<ItemRow>(itemData);
                    break;
            }
        }
    }
}
