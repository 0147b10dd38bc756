using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.ListManagement.BatchEdit.WebControls
{
    /// <summary>
    /// Field iterator for the batch edit form; a field it reports as excluded gets no editor on the
    /// form, so that column cannot be changed for the selected items.
    /// </summary>
    public class SPBListFieldIterator : ListFieldIterator
    {
        protected override bool IsFieldExcluded(SPField field)
        {
            // The file name is left out, and so are unique-value columns, because one shared value
            // written to many items could never stay unique.
            if (field.Id == SPBuiltInFieldId.FileLeafRef)
            {
                return true;
            }

            if (field.EnforceUniqueValues)
            {
                return true;
            }

            if (field.InternalName == "WikiField")
            {
                return true;
            }

            //true means not editable
            bool result = false;

            if (field.Id == SPBuiltInFieldId.PreviewOnForm && field.ParentList.BaseTemplate == SPListTemplateType.PictureLibrary)
            {
                result = true;
            }
            else
            {
                // The form's own mode is saved before columns of this custom type are moved to New
                // mode, so the restore below puts the form's mode back and not New.
                SPControlMode bakControlMode = this.ControlMode;
                if(field.TypeAsString==("Rentanor.SharePoint.DiscussionColumn.DiscussionColumn"))
                {
                    ControlMode=SPControlMode.New;
                }

                // The base check runs as if in Edit mode, whatever mode the form is in, and the
                // mode is put back right after so later rendering is unchanged.
                this.ControlMode = SPControlMode.Edit;
                result = base.IsFieldExcluded(field);
                this.ControlMode = bakControlMode;
            }

            return result;
        }
    }
}
