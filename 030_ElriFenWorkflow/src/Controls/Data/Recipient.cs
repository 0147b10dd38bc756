/*
 * Serializable set of message recipients, split into site users, site groups, user fields, email
 * entries, workflow variables and external people, plus a flag that allows external recipients.
 * The list getters hand out the backing lists themselves, so callers fill them in place. Reference
 * checking walks ReferenceTags and collects every tag that reports itself invalid for the given
 * context.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ElriFen.SharePoint.WebControls;
using System.Web;
using Microsoft.SharePoint;
using ElriFen.SharePoint;

namespace ElriFen.Workflow.Controls.Data
{
    [Serializable]
    public class Recipient : IInterpretable
    {
        /// <summary>
        /// 本系统用户
        /// 格式如【6;#用户名】
        /// </summary>
        private List<string> peoples = new List<string>();

        /// <summary>
        /// 本系统组
        /// 格式如【77;#】【45;#组名称】
        /// </summary>
        private List<string> displayNames = new List<string>();

        /// <summary>
        /// 用户域
        /// 格式如【{workflow variables}】【{referenceinfo}】
        /// </summary>
        private List<string> userFields = new List<string>();

        /// <summary>
        /// 邮件地址
        /// 格式如【enable=false|邮件地址】【enable=true|workflowvariable】【enable=true|workflowvariable】
        /// </summary>
        private List<string> emails = new List<string>();

        /// <summary>
        /// 是否允许外来人员
        /// true代表可以
        /// false其他
        /// </summary>
        private bool enabledExternalRecipient;

        /// <summary>
        /// 外部人员
        /// </summary>
        private List<ExternalRecipient> externalRecipients = new List<ExternalRecipient>();

        /// <summary>
        /// workflow variables
        /// </summary>
        private List<string> workflowVariables = new List<string>();
        #region Get

        /// <summary>
        /// Get-only, but the list returned is the backing field, so anything a caller adds changes
        /// this object.
        /// </summary>
        public List<string> Peoples
        {
            get { return peoples; }
        }
        public List<string> DisplayNames
        {
            get { return displayNames; }
        }
        public List<string> UserFields
        {
            get { return userFields; }
        }
        public List<string> Emails
        {
            get { return emails; }
        }
        public List<string> WorkflowVariables
        {
            get
            {
                return workflowVariables;
            }
        }

        public bool EnabledExternalRecipient
        {
            get
            {
                return enabledExternalRecipient;
            }
            set
            {
                enabledExternalRecipient = value;
            }
        }
        /// <summary>
        /// Unlike the string lists, this list can also be replaced as a whole through the setter.
        /// </summary>
        public List<ExternalRecipient> ExternalRecipients
        {
            get
            {
                return externalRecipients;
            }
            set
            {
                externalRecipients = value;
            }
        }

        public ReferenceTagCollection ReferenceTags
        {
            get
            {
                return referenceTags;
            }
            set
            {
                referenceTags = value;
            }
        }

        /// <summary>
        /// Has no initializer, so it stays null until assigned. CheckBadReference needs it to be
        /// set.
        /// </summary>
        private ReferenceTagCollection referenceTags;
        #endregion

        #region IInterpretable 成员

        /// <summary>
        /// Returns an empty list when every tag is valid. Tags are kept in collection order,
        /// duplicates included. The foreach needs ReferenceTags to be non-null.
        /// </summary>
        public List<ReferenceTag> CheckBadReference(ReferenceContext context)
        {
            List<ReferenceTag> badItems = new List<ReferenceTag>();
            foreach (ReferenceTag tag in this.ReferenceTags)
                if (!tag.IsValid(context))
                    badItems.Add(tag);

            return badItems;
        }

        #endregion
    }
}
