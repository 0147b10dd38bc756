// Stand-in for WF3 (System.Workflow.ComponentModel): property values and bindings of an activity.
using System;
using System.Collections.Generic;

namespace System.Workflow.ComponentModel
{
    public abstract class DependencyObject
    {
        internal Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        internal Dictionary<DependencyProperty, ActivityBind> binds = new Dictionary<DependencyProperty, ActivityBind>();

        // A bound property reads through its binding; an unset one gives the type's default.
        public object GetValue(DependencyProperty dependencyProperty)
        {
            if (dependencyProperty == null)
            {
                throw new ArgumentNullException("dependencyProperty");
            }
            ActivityBind bind;
            // This stub has no GetBinding or GetValueBase, so the ActivityBind set on a property
            // cannot be read back; WF3 returns it through either of them.
            if (binds.TryGetValue(dependencyProperty, out bind))
            {
                return bind.GetRuntimeValue(this as Activity);
            }
            object value;
            if (values.TryGetValue(dependencyProperty, out value))
            {
                return value;
            }
            return dependencyProperty.DefaultValue;
        }

        // Setting a bound property writes the bound member; setting an ActivityBind binds the property.
        public void SetValue(DependencyProperty dependencyProperty, object value)
        {
            if (dependencyProperty == null)
            {
                throw new ArgumentNullException("dependencyProperty");
            }
            if (value is ActivityBind)
            {
                SetBinding(dependencyProperty, (ActivityBind)value);
                return;
            }
            ActivityBind bind;
            if (binds.TryGetValue(dependencyProperty, out bind))
            {
                bind.SetRuntimeValue(this as Activity, value);
                return;
            }
            values[dependencyProperty] = value;
        }

        public void SetBinding(DependencyProperty dependencyProperty, ActivityBind bind)
        {
            if (dependencyProperty == null)
            {
                throw new ArgumentNullException("dependencyProperty");
            }
            if (bind == null)
            {
                binds.Remove(dependencyProperty);
            }
            else
            {
                binds[dependencyProperty] = bind;
            }
        }
    }
}
