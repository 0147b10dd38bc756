/*
 * Workflow activity that, when EnableSendEmail is true, mails To with Subject and an HTML body,
 * then completes in the same call. The body wraps the caller's Body between a fixed notification
 * header and a footer. The footer holds a localized link to RequestDataEdit.aspx for item TaskId
 * in the workflow's task list. Values arrive through dependency properties, and WorkflowProperties
 * must carry the task list whenever mail is sent.
 */
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using Microsoft.SharePoint.WorkflowActions;
using Microsoft.SharePoint.Workflow;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Model.Activities;
using ElriFen.Web;
using Microsoft.SharePoint;
using System.Collections.Specialized;

namespace ElriFen.Workflow.Runtime.Activities
{
    public class SendEmailForReqeustData : Activity
    {
        public static DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(string), typeof(SendEmailForReqeustData));

        public static DependencyProperty SubjectProperty = DependencyProperty.Register("Subject", typeof(string), typeof(SendEmailForReqeustData));

        public static DependencyProperty BodyProperty = DependencyProperty.Register("Body", typeof(string), typeof(SendEmailForReqeustData));

        public static DependencyProperty WorkflowPropertiesProperty = DependencyProperty.Register("WorkflowProperties", typeof(SPWorkflowActivationProperties), typeof(SendEmailForReqeustData));

        public static DependencyProperty TaskIdProperty = DependencyProperty.Register("TaskId", typeof(int), typeof(SendEmailForReqeustData));

        public static DependencyProperty EnableSendEmailProperty = DependencyProperty.Register("EnableSendEmail", typeof(bool), typeof(SendEmailForReqeustData));

        public SPWorkflowActivationProperties WorkflowProperties
        {
            get { return (SPWorkflowActivationProperties)GetValue(WorkflowPropertiesProperty); }
            set { SetValue(WorkflowPropertiesProperty, value); }
        }


        public int TaskId
        {
            get
            {
                return (int)GetValue(TaskIdProperty);
            }
            set
            {
                SetValue(TaskIdProperty, value);
            }
        }

        public string To
        {
            get
            {
                return (string)GetValue(ToProperty);
            }
            set
            {
                SetValue(ToProperty, value);
            }
        }
        public string Subject
        {
            get
            {
                return (string)GetValue(SubjectProperty);
            }
            set
            {
                SetValue(SubjectProperty, value);
            }
        }
        public string Body
        {
            get
            {
                return (string)GetValue(BodyProperty);
            }
            set
            {
                SetValue(BodyProperty, value);
            }
        }
        public bool EnableSendEmail
        {
            get
            {
                return (bool)GetValue(EnableSendEmailProperty);
            }
            set
            {
                // Stores the value passed.
                SetValue(EnableSendEmailProperty, value);
            }
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            if (this.EnableSendEmail)
            {
                this.SendEmail(executionContext);
            }
            // Activity.Execute returns Closed, so this activity finishes at once whether or not
            // mail was sent.
            return base.Execute(executionContext);
        }

        private class ResourceKey
        {
            public static readonly string ClickHere = "Control_SendEmailForReqeustData_ClickHere";
        }

        private string CreateEmailBody()
        {
            // Body is appended between this header and the footer without encoding, so it is read
            // as HTML markup.
            string html = @"<!DOCTYPE HTML PUBLIC ""-//W3C//DTD HTML 3.2//EN""><html><head><META NAME=""Generator"" CONTENT=""MS Exchange Server version 08.01.0240.003""><meta http-equiv='Content-Type' content='text/html' /><style>.messageBody{font-family: Calibri, Verdana, Arial, Sans-Serif;font-size: 11pt;color: Black;}</style></head><body class='messageBody'><div align='right' width='100%'><span style='color: #26206b'><font face='Tahoma'>Workflow Notification</font><hr color='orange' style='color: orange; height: 1px;' size='1' /></span></div>";

            string url = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ClickHere);
            // The link is built in three formatting passes. Here the resource text receives the
            // opening anchor as {0} and the closing tags as {1}. The anchor's own {0}, {1} and {2}
            // survive because format arguments are not reparsed. For example, a resource of
            // "{0}open{1}" becomes the anchor, then "open", then "</a></span>".
            url = string.Format(url, @"<span><a href='{0}/_layouts/ElriFen.Workflow/RequestDataEdit.aspx?List={1}&ID={2}'nw='true'>", "</a></span>");

            string footer = string.Format(@"<font size='2' face='arial'><p>{0}<br></p></font><hr size='1' color='orange' style='height: 1px; color: orange' /></body></html>", url);

            string customerBody = this.Body;

            // This last pass fills the surviving placeholders with the task list's web URL, the
            // list ID and TaskId, so task 7 yields a link ending in
            // RequestDataEdit.aspx?List=<list id>&ID=7.
            return html + customerBody + string.Format(footer, WorkflowProperties.TaskList.ParentWeb.Url, WorkflowProperties.TaskList.ID.ToString(), TaskId.ToString());
        }

        private void SendEmail(ActivityExecutionContext executionContext)
        {
             StringDictionary headers = new StringDictionary();
             // StringDictionary stores its keys in lowercase, so the header names are matched
             // without regard to case.
             headers["to"] = this.To;
             headers["subject"] = this.Subject;

             string body = this.CreateEmailBody();
             // If the execution context does not supply this service, the as-cast gives null and
             // the next call throws.
             ISharePointService service = executionContext.GetService(typeof(ISharePointService)) as ISharePointService;
             service.SendEmail(WorkflowInstanceId, false, headers, body);
            
        }
    }
}
