// Stand-in for SharePoint (Microsoft.SharePoint.WorkflowActions): the root of a declarative workflow,
// a sequence that declares named data fields; activities bind to them with ActivityBind(root, field).
using System;
using System.Collections.ObjectModel;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;

namespace Microsoft.SharePoint.WorkflowActions
{
    public class RootWorkflowActivityWithData : SequentialWorkflowActivity
    {
        public RootWorkflowActivityWithData()
        {
            WorkflowFields = new WorkflowDataFieldCollection();
        }

        public WorkflowDataFieldCollection WorkflowFields { get; private set; }
    }

    // Adding a field registers a property of that name, which bindings to the root then read and write.
    public sealed class WorkflowDataFieldCollection : Collection<WorkflowDataField>
    {
        protected override void InsertItem(int index, WorkflowDataField item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            DependencyProperty.FromName(item.Name, typeof(RootWorkflowActivityWithData), item.ResolveType());
            base.InsertItem(index, item);
        }
    }

    [Serializable]
    public sealed class WorkflowDataField
    {
        public WorkflowDataField()
        {
        }

        public WorkflowDataField(string name, string type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; set; }

        public string Type { get; set; }

        internal Type ResolveType()
        {
            if (string.IsNullOrEmpty(Type))
            {
                return typeof(object);
            }
            Type type = System.Type.GetType(Type);
            if (type == null)
            {
                foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(Type);
                    if (type != null)
                    {
                        break;
                    }
                }
            }
            return type ?? typeof(object);
        }
    }
}
