/*
 * Attribute that tags a member with a SharePoint workflow ReturnType, given to the constructor and
 * replaceable afterwards.
 */
using System;
using Microsoft.SharePoint.WorkflowActions;

namespace ElriFen.Workflow.Common
{
    public class ReturnTypeAttribute : Attribute
    {
        public ReturnTypeAttribute(ReturnType returnType)
        {
            this.ReturnType = returnType;
        }

        public ReturnType ReturnType
        {
            get;
            set;
        }
    }
}
