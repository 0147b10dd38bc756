/*
 * Creates the designer for a workflow activity node. It picks an adapter by the node's activity
 * type id, copies the definition name, id, title and labels onto the adapter's designer, and sets
 * IsValid from the node's deserialized parameter entity when the adapter declares an entity type.
 */
using ElriFen.Workflow.Adapter;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Model;

namespace ElriFen.Workflow.Designer
{
    internal class ActivityDesignerHelper
    {
        #region Public Methods

        public static ActivityDesignerBase CreateActivityDesigner(ActivityNode activityNode)
        {
            // No adapter for the type id means no designer; the method returns null without
            // touching anything else.
            IActivityAdapter adapter = AdapterSelecter.GetAdapter(activityNode.ActivityTypeID);
            if (adapter == null)
            {
                return null;
            }

            ActivityDesignerBase designer = adapter.ActivityDesigner;
            // If no definition has this type id, Find returns null and reading name throws.
            designer.ActivityName = Configuration.ActivityDefinitions.Find(activity => activity.typeId == activityNode.ActivityTypeID).name;
            designer.ActivityID = activityNode.ActivityID;
            designer.Title = activityNode.Title;
            designer.LeftLabel = activityNode.LeftLabel;
            designer.RightLabel = activityNode.Rightlabel;
            designer.BottomLabel = activityNode.BottomLabel;
            // When the adapter has no entity type, IsValid keeps whatever value the designer
            // already holds.
            if (adapter.ActivityEntityType != null)
            {
                // An activity that expects parameters but has none saved is marked invalid.
                if (string.IsNullOrEmpty(activityNode.ActivityParameterEntity))
                {
                    designer.IsValid = false;
                }
                else
                {
                    object entity = SerializeUtil.Deserialize(adapter.ActivityEntityType, activityNode.ActivityParameterEntity);
                    // A deserialized entity that does not implement IValidatable counts as valid.
                    if (entity is IValidatable)
                    {
                        designer.IsValid = (entity as IValidatable).Validate();
                    }
                    else
                    {
                        designer.IsValid = true;
                    }
                }
            }

            return designer;
        }

        #endregion
    }
}
