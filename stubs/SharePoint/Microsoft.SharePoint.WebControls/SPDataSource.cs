// Stand-in for Microsoft.SharePoint.WebControls.SPDataSource, which no registry serves: the items of a list chosen by
// a CAML View element (SelectCommand: <View><Query>...</Query><ViewFields>...</ViewFields></View>); with no command,
// the list's default view.
using System.Collections;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class SPDataSource : DataSourceControl
    {
        /// <summary>
        /// Every view name gets an ItemsView, whose select calls GetItems and runs GetQuery's query
        /// on List; List must therefore be set first.
        /// </summary>
        public SPList List { get; set; }

        public string SelectCommand { get; set; }

        internal SPQuery GetQuery()
        {
            if (string.IsNullOrEmpty(SelectCommand))
                return new SPQuery(List.DefaultView);
            SPQuery query = new SPQuery();
            query.ViewXml = SelectCommand;
            return query;
        }

        internal SPListItemCollection GetItems()
        {
            return List.GetItems(GetQuery());
        }

        protected override DataSourceView GetView(string viewName)
        {
            return new ItemsView(this, viewName);
        }

        private class ItemsView : DataSourceView
        {
            private readonly SPDataSource owner;

            public ItemsView(SPDataSource owner, string viewName)
                : base(owner, viewName)
            {
                this.owner = owner;
            }

            protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
            {
                return owner.GetItems();
            }
        }
    }
}
