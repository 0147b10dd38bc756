/*
 * Turns the model's tree of ActivityNode objects into a Workflow Foundation activity tree and can
 * serialize that tree to markup. GetBaseWorkflow creates the root, declares its data fields and
 * adds three setup activities bound to them: the activation event, ApplyActivation and
 * VariableActivity. BuildWorkflow then appends one SequenceActivity that recursivelyBuildActivity
 * fills. For each node, it gets a runtime activity from an adapter and copies parameters from the
 * deserialized entity through attributes and reflection. It then recurses into children and
 * attaches the result to its parent. findRelatedProperty supplies the DependencyProperty for
 * attribute bindings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Activities;
using System.Workflow.Runtime;
using System.Xml;
using System.Workflow.Activities.Rules;
using Microsoft.SharePoint.WorkflowActions;
using Microsoft.SharePoint.Workflow;
using ElriFen.Workflow.Model;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Adapter;
using ElriFen.Workflow.Runtime.Activities;
using Activity = System.Workflow.ComponentModel.Activity;

namespace ElriFen.Workflow.Runtime
{
    /// <summary>
    /// Build Workflow
    /// </summary>
    class WorkflowBuilder
    {
        /// <summary>
        /// Build the workflow object model
        /// </summary>
        /// <param name="workflowData"></param>
        /// <returns></returns>
        public object BuildWorkflow(ElriFen.Workflow.Model.Workflow workflowData)
        {
            //add common code for the root activity
            RootWorkflowActivityWithData rootActivity = GetBaseWorkflow(workflowData);

            // All model activities go into this sequence, which is added after the three setup
            // activities in the root's child list.
            SequenceActivity rootSequence = new SequenceActivity();
            // The root is passed down so IActivityBuilder hooks at any depth can reach it.
            this.recursivelyBuildActivity(rootSequence, workflowData.Activities, rootActivity);

            rootActivity.Activities.Add(rootSequence);

            return rootActivity;
        }

        /// <summary>
        /// Serializer the Workflow object to string
        /// </summary>
        /// <param name="workflow"></param>
        /// <returns></returns>
        public static string Serializer(Object workflow)
        {
            WorkflowMarkupSerializer serializer = new WorkflowMarkupSerializer();
            XmlWriterSettings settings = new XmlWriterSettings();

            settings.Encoding = new UTF8Encoding();
            // Without the declaration, the result holds only the workflow markup.
            settings.OmitXmlDeclaration = true;

            StringBuilder result = new StringBuilder();
            XmlWriter xmlWriter = null;
            try
            {
                xmlWriter = XmlWriter.Create(result, settings);
                serializer.Serialize(xmlWriter, workflow);
            }
            finally
            {
                // Closing flushes the writer, so the StringBuilder holds the complete markup
                // before ToString.
                xmlWriter.Close();
            }

            return result.ToString();
        }

        /// <summary>
        /// create the base object model for boost and declare the variables
        /// </summary>
        /// <param name="workflowData"></param>
        /// <returns></returns>
        internal static RootWorkflowActivityWithData GetBaseWorkflow(ElriFen.Workflow.Model.Workflow workflowData)
        {
            RootWorkflowActivityWithData rootActivity = new RootWorkflowActivityWithData();
            // The name "ROOT" is the target of every ActivityBind below, so the bindings resolve
            // to fields declared on this activity.
            rootActivity.SetValue(WorkflowMarkupSerializer.XClassProperty, "Microsoft.SharePoint.Workflow.ROOT");
            rootActivity.Name = "ROOT";

            #region add SharePoint Object variables define
            // add the context variables define
            rootActivity.WorkflowFields.Add(new WorkflowDataField("__list", typeof(string).ToString()));
            rootActivity.WorkflowFields.Add(new WorkflowDataField("__item", typeof(SPItemKey).ToString()));
            rootActivity.WorkflowFields.Add(new WorkflowDataField("__context", typeof(WorkflowContext).ToString()));
            rootActivity.WorkflowFields.Add(new WorkflowDataField("__initParams", typeof(SPWorkflowActivationProperties).ToString()));
            rootActivity.WorkflowFields.Add(new WorkflowDataField("__workflowId", typeof(Guid).ToString()));
            rootActivity.WorkflowFields.Add(new WorkflowDataField("__historylist", typeof(string).ToString()));
            rootActivity.WorkflowFields.Add(new WorkflowDataField("__tasklist", typeof(string).ToString()));
            rootActivity.WorkflowFields.Add(new WorkflowDataField("__itemId", typeof(int).ToString()));
            #endregion

            #region add ElriFen variables define
            // add the boost variables define
            rootActivity.WorkflowFields.Add(new WorkflowDataField("__SPBVariables", typeof(System.Collections.Hashtable).ToString()));
            rootActivity.WorkflowFields.Add(new WorkflowDataField("__SPBVariablesType", typeof(System.Collections.Hashtable).ToString()));
            #endregion

            #region add Root common code
            //add workflow activated events handle
            OnWorkflowActivated onWorkflowActivated = new OnWorkflowActivated();
            // The "refObject" token is owned by ROOT.
            onWorkflowActivated.CorrelationToken = new CorrelationToken("refObject");
            onWorkflowActivated.CorrelationToken.OwnerActivityName = rootActivity.Name;
            onWorkflowActivated.Name = "ID1";
            onWorkflowActivated.EventName = "OnWorkflowActivated";
            // Binds the workflow id and activation properties into root fields, so later
            // activities can read them through the bindings.
            onWorkflowActivated.SetBinding(OnWorkflowActivated.WorkflowIdProperty, new ActivityBind(rootActivity.Name, "__workflowId"));
            onWorkflowActivated.SetBinding(OnWorkflowActivated.WorkflowPropertiesProperty, new ActivityBind(rootActivity.Name, "__initParams"));
            rootActivity.Activities.Add(onWorkflowActivated);

            //init SharePoint Context
            ApplyActivation activate = new ApplyActivation();
            activate.Name = "_SPBActivation";
            // Added after the activation event and bound to both __context and __initParams, which
            // links the context field to the activation data.
            activate.SetBinding(ApplyActivation.__ContextProperty, new ActivityBind(rootActivity.Name, "__context"));
            activate.SetBinding(ApplyActivation.__WorkflowPropertiesProperty, new ActivityBind(rootActivity.Name, "__initParams"));
            rootActivity.Activities.Add(activate);

            //init variables
            VariableActivity init = new VariableActivity();
            init.Name = "_SPBVariables";
            init.SetBinding(VariableActivity.VariablesProperty, new ActivityBind(rootActivity.Name, "__SPBVariables"));
            init.SetBinding(VariableActivity.VariablesFieldTypeProperty, new ActivityBind(rootActivity.Name, "__SPBVariablesType"));
            init.SetBinding(VariableActivity.ContextProperty, new ActivityBind(rootActivity.Name, "__context"));
            init.SetBinding(VariableActivity.WorkflowPropertiesProperty, new ActivityBind(rootActivity.Name, "__initParams"));
            // The model's variable definitions are passed as a serialized string.
            init.VariableConfig = SerializeUtil.Seralize(workflowData.Variables);
            rootActivity.Activities.Add(init);


            #endregion

            return rootActivity;
        }

        /// <summary>
        /// rebuild the workflow object model from the boost activity node
        /// </summary>
        /// <param name="parentActivity"></param>
        /// <param name="activityNodes"></param>
        private void recursivelyBuildActivity(CompositeActivity parentActivity, List<ActivityNode> activityNodes, RootWorkflowActivityWithData rootActivity)
        {
            // Nodes are processed in list order, so runtime activities keep the model's order
            // under each parent.
            for (int i = 0; i < activityNodes.Count; i++)
            {
                ActivityNode boostNode = activityNodes[i];

                //Select the Activity Factory
                IActivityAdapter factory = AdapterSelecter.GetAdapter(boostNode.ActivityTypeID);

                //create the Runtime Activity
                Activity runtimeActivity = factory.RuntimeActivity;

                // Combines the runtime type name and the node id with hyphens replaced. For
                // example, type "DelayActivity" with id "a-b" becomes "DelayActivity_a_b".
                runtimeActivity.Name = runtimeActivity.GetType().Name + "_" + boostNode.ActivityID.Replace("-", "_");

                // Only adapters that declare an entity type get parameters copied. Otherwise the
                // activity keeps its defaults.
                if (factory.ActivityEntityType != null)
                {
                    //deserializer the Activity Entity
                    Object parameter = SerializeUtil.Deserialize(factory.ActivityEntityType, boostNode.ActivityParameterEntity);

                    // Each PropertyBinderAttribute binds only when the activity has a property
                    // with that name, MatchType accepts its type, and findRelatedProperty finds a
                    // DependencyProperty; otherwise it is skipped.
                    object[] attributes = factory.ActivityEntityType.GetCustomAttributes(typeof(PropertyBinderAttribute), false); // search PropertyBinderAttribute
                    if (attributes != null)
                    {
                        foreach (PropertyBinderAttribute attribute in attributes)
                        {
                            PropertyInfo boostProperty = runtimeActivity.GetType().GetProperty(attribute.PropertyName);
                            if (boostProperty != null && attribute.MatchType(boostProperty.PropertyType))
                            {
                                DependencyProperty bindProperty = findRelatedProperty(attribute.PropertyName, runtimeActivity);
                                if (bindProperty != null)
                                {
                                    attribute.Bind(bindProperty, runtimeActivity);
                                }
                            }
                        }
                    }
                    // A class-level mapping assigns the whole deserialized entity to one runtime
                    // property, named by TargetPropertyName or else by the entity type's name. For
                    // example, entity type "MailParams" with no target goes to property
                    // "MailParams". Only the first attribute is used.
                    object[] workflowMappings = factory.ActivityEntityType.GetCustomAttributes(typeof(WorkflowParameterMappingAttribute), false);
                    if (workflowMappings.Length > 0)
                    {
                        var workflowMapping = workflowMappings[0] as WorkflowParameterMappingAttribute;
                        var targetPropertyName = factory.ActivityEntityType.Name;

                        if (!string.IsNullOrEmpty(workflowMapping.TargetPropertyName))
                        {
                            targetPropertyName = workflowMapping.TargetPropertyName;
                        }

                        PropertyInfo boostProperty = runtimeActivity.GetType().GetProperty(targetPropertyName);
                        // If the property does not exist or is read-only, the assignment is
                        // skipped without error.
                        if (boostProperty != null && boostProperty.CanWrite)
                        {
                            boostProperty.SetValue(runtimeActivity, parameter, null);
                        }
                    }

                    // Property-level mappings copy each readable, mapped entity property to a
                    // runtime property, by default of the same name.
                    foreach (var property in factory.ActivityEntityType.GetProperties())
                    {
                        if (property.CanRead)
                        {
                            var valueMappings = property.GetCustomAttributes(typeof(WorkflowParameterMappingAttribute), false);
                            if (valueMappings.Length > 0)
                            {
                                var workflowMapping = valueMappings[0] as WorkflowParameterMappingAttribute;
                                var targetPropertyName = property.Name;

                                if (!string.IsNullOrEmpty(workflowMapping.TargetPropertyName))
                                {
                                    targetPropertyName = workflowMapping.TargetPropertyName;
                                }

                                PropertyInfo boostProperty = runtimeActivity.GetType().GetProperty(targetPropertyName);
                                if (boostProperty != null && boostProperty.CanWrite)
                                {
                                    var value = property.GetValue(parameter, null);
                                    boostProperty.SetValue(runtimeActivity, value, null);
                                }
                            }
                        }
                    }
                }

                // BeforeCreateChildren runs before the children are built and AfterCreateChildren
                // after, both with the root, so an activity can prepare for and then adjust its
                // children.
                if (runtimeActivity is IActivityBuilder)
                {
                    (runtimeActivity as IActivityBuilder).BeforeCreateChildren(rootActivity);
                }

                // Children are built only when the runtime activity is composite. A non-composite
                // activity ignores the node's children.
                if (boostNode.Children.Count > 0 && runtimeActivity is CompositeActivity)
                {
                    recursivelyBuildActivity(runtimeActivity as CompositeActivity, boostNode.Children, rootActivity);
                }

                if (runtimeActivity is IActivityBuilder)
                {
                    (runtimeActivity as IActivityBuilder).AfterCreateChildren(rootActivity);
                }

                // A branch directly inside a loop gets a one-minute DelayActivity appended after
                // its children, since TimeSpan(0, 1, 0) is 0 hours, 1 minute and 0 seconds.
                if (parentActivity is LoopActivity && runtimeActivity is BranchActivity)
                {
                    (runtimeActivity as BranchActivity).Activities.Add(new DelayActivity() { Name = "DelayForWhile" + boostNode.ActivityID.Replace("-", "_"), TimeoutDuration = new TimeSpan(0, 1, 0) });
                }

                // add the runtime activity to the activity tree
                
                if (parentActivity is ICompositeActivity)
                {
                    // An ICompositeActivity whose Activities is null falls back to the
                    // CompositeActivity collection.
                    if ((parentActivity as ICompositeActivity).Activities == null)
                    {
                        parentActivity.Activities.Add(runtimeActivity);
                    }
                    else
                    {
                        (parentActivity as ICompositeActivity).Activities.Add(runtimeActivity);
                    }
                }
                else
                {
                    // The activity is attached only after its children, hooks and any delay have
                    // been added.
                    parentActivity.Activities.Add(runtimeActivity);
                }
            }
        }

        /// <summary>
        /// Find the related dependency object with the propertyname of activity
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="activity"></param>
        /// <returns></returns>
        DependencyProperty findRelatedProperty(String propertyName, Activity activity)
        { 
            // Tries the naming convention first: property "ItemId" maps to field "ItemIdProperty",
            // as in WaitForItemChangedActivity.
            var relatedField = activity.GetType().GetField(propertyName + "Property");
            var fieldValue = relatedField != null ? relatedField.GetValue(activity) : null;
            
            if (fieldValue != null)
            { 
                return fieldValue as DependencyProperty;
            }
            else
            {
                // Falls back to scanning public static DependencyProperty fields for one whose
                // registered Name equals propertyName. The first match wins.
                FieldInfo[] allFields = activity.GetType().GetFields(BindingFlags.Static | BindingFlags.Public);
                foreach (FieldInfo field in allFields)
                {
                    if (field.FieldType == typeof(DependencyProperty) )
                    {
                        DependencyProperty dependencyProperty = field.GetValue(activity) as DependencyProperty;
                        if (dependencyProperty != null && dependencyProperty.Name == propertyName)
                        { 
                            return dependencyProperty;
                        }
                    }
                }
            // Null means the caller skips the binding.
            return null;
            }
        }
    }
}
