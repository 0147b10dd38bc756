// Stand-in for WF3 (System.Workflow.ComponentModel.Compiler): whether a property must be set; a hint for
// the designer's validation, which the stand-in does not run.
using System;

namespace System.Workflow.ComponentModel.Compiler
{
    public enum ValidationOption
    {
        None = 0,
        Required = 1,
        Optional = 2,
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class ValidationOptionAttribute : Attribute
    {
        public ValidationOptionAttribute(ValidationOption validationOption)
        {
            ValidationOption = validationOption;
        }

        public ValidationOption ValidationOption { get; private set; }
    }
}
