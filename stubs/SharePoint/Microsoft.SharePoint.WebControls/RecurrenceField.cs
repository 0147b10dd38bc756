// Stand-in for Microsoft.SharePoint.WebControls.RecurrenceField, which no registry serves:
// the control of an event's recurrence column: whether the event recurs, with its pattern in a RecurrenceDataControl
// ("RecurrenceDataField") inside its template container.
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class RecurrenceField : BaseFieldControl
    {
        private object recurs;

        public RecurrenceField()
        {
            Template = new RecurrenceTemplate();
        }

        private RecurrenceDataControl DataControl
        {
            get { return TemplateContainer == null ? null : TemplateContainer.FindControl("RecurrenceDataField") as RecurrenceDataControl; }
        }

        public override object Value
        {
            get { return recurs ?? ItemFieldValue; }
            set { recurs = value; }
        }

        public override void UpdateFieldValueInItem()
        {
            base.UpdateFieldValueInItem();
            RecurrenceDataControl data = DataControl;
            SPListItem item = ListItem;
            if (data != null && item != null && item.Fields.ContainsField("RecurrenceData"))
                item["RecurrenceData"] = data.Value;
        }

        private class RecurrenceTemplate : ITemplate
        {
            public void InstantiateIn(Control container)
            {
                container.Controls.Add(new RecurrenceDataControl { ID = "RecurrenceDataField" });
            }
        }
    }
}
