// Stand-in for Microsoft.SharePoint.WebControls.EntityPicker, which no registry serves:
// picks an external content type (a BDC entity of a LOB system instance); the pick is PickedValue.
using Microsoft.BusinessData.Infrastructure;
using Microsoft.BusinessData.MetadataModel;

namespace Microsoft.SharePoint.WebControls
{
    public partial class EntityPicker : EntityEditorWithPicker
    {
        private Pair<ILobSystemInstance, IEntity> pickedValue;

        public Pair<ILobSystemInstance, IEntity> PickedValue
        {
            get { return pickedValue; }
            set
            {
                pickedValue = value;
                Entities.Clear();
                if (value == null || value.Second == null)
                    return;
                PickerEntity entity = new PickerEntity();
                entity.Key = value.Second.Namespace + "#" + value.Second.Name;
                entity.DisplayText = value.Second.Name;
                entity.EntityData["Namespace"] = value.Second.Namespace;
                entity.EntityData["Name"] = value.Second.Name;
                entity.IsResolved = true;
                Entities.Add(entity);
            }
        }

        public override PickerEntity ValidateEntity(PickerEntity needsValidation)
        {
            needsValidation.IsResolved = pickedValue != null && pickedValue.Second != null
                && needsValidation.Key == pickedValue.Second.Namespace + "#" + pickedValue.Second.Name;
            return needsValidation;
        }
    }
}
