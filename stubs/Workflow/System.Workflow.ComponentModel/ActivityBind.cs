// Stand-in for WF3 (System.Workflow.ComponentModel): binds a property to a member of a named activity.
using System;
using System.Reflection;

namespace System.Workflow.ComponentModel
{
    public sealed class ActivityBind
    {
        public ActivityBind()
        {
        }

        public ActivityBind(string name)
        {
            Name = name;
        }

        public ActivityBind(string name, string path)
        {
            Name = name;
            Path = path;
        }

        public string Name { get; set; }

        public string Path { get; set; }

        public object GetRuntimeValue(Activity activity)
        {
            object target = ResolveActivity(activity);
            string[] parts = SplitPath();
            for (int i = 0; i < parts.Length; i++)
            {
                if (target == null)
                {
                    return null;
                }
                target = GetMember(target, parts[i]);
            }
            return target;
        }

        public void SetRuntimeValue(Activity activity, object value)
        {
            object target = ResolveActivity(activity);
            string[] parts = SplitPath();
            for (int i = 0; i < parts.Length - 1; i++)
            {
                target = GetMember(target, parts[i]);
                if (target == null)
                {
                    throw new InvalidOperationException("ActivityBind " + this + ": " + parts[i] + " is null");
                }
            }
            SetMember(target, parts[parts.Length - 1], value);
        }

        public override string ToString()
        {
            return "Activity=" + Name + ", Path=" + Path;
        }

        /// <summary>
        /// Paths are split only on dots, and indexed properties are skipped, so a step such as
        /// Items[0] is looked up as a member of that name and fails, unlike WF3, whose binding
        /// paths can step through indexers.
        /// </summary>
        private string[] SplitPath()
        {
            if (string.IsNullOrEmpty(Path))
            {
                throw new InvalidOperationException("ActivityBind to " + Name + " has no path");
            }
            return Path.Split('.');
        }

        // The bound activity is the root itself when the name matches, else a descendant of the root.
        private Activity ResolveActivity(Activity activity)
        {
            if (activity == null)
            {
                throw new InvalidOperationException("ActivityBind " + this + " is not set on an activity");
            }
            Activity root = activity;
            while (root.Parent != null)
            {
                if (root.Name == Name)
                {
                    return root;
                }
                root = root.Parent;
            }
            if (root.Name == Name)
            {
                return root;
            }
            Activity found = root.GetActivityByName(Name);
            if (found == null)
            {
                throw new InvalidOperationException("ActivityBind: no activity named " + Name);
            }
            return found;
        }

        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static object GetMember(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                PropertyInfo property = type.GetProperty(name, Members);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    return property.GetValue(target, null);
                }
                FieldInfo field = type.GetField(name, Members);
                if (field != null)
                {
                    return field.GetValue(target);
                }
            }
            DependencyObject dependencyObject = target as DependencyObject;
            if (dependencyObject != null)
            {
                DependencyProperty dependencyProperty = DependencyProperty.Find(target.GetType(), name);
                if (dependencyProperty != null)
                {
                    return dependencyObject.GetValue(dependencyProperty);
                }
            }
            throw new InvalidOperationException("ActivityBind: " + target.GetType().FullName + " has no member " + name);
        }

        private static void SetMember(object target, string name, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                PropertyInfo property = type.GetProperty(name, Members);
                if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(target, value, null);
                    return;
                }
                FieldInfo field = type.GetField(name, Members);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
            DependencyObject dependencyObject = target as DependencyObject;
            if (dependencyObject != null)
            {
                DependencyProperty dependencyProperty = DependencyProperty.Find(target.GetType(), name);
                if (dependencyProperty != null)
                {
                    dependencyObject.SetValue(dependencyProperty, value);
                    return;
                }
            }
            throw new InvalidOperationException("ActivityBind: " + target.GetType().FullName + " has no writable member " + name);
        }
    }
}
