/*
 * Attribute that carries two settings for mapping a workflow parameter: the name of the target
 * property and a Type used as its property binder.
 */
namespace ElriFen.Workflow.Runtime
{
    using System;

    public class WorkflowParameterMappingAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the name of the target property.
        /// </summary>
        /// <value>The name of the target property.</value>
        public string TargetPropertyName { get; set; }

        /// <summary>
        /// Gets or sets the property binder.
        /// </summary>
        /// <value>The property binder.</value>
        public Type PropertyBinder { get; set; }
    }
}
