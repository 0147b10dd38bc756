/*
 * Collects e-mail addresses from SharePoint principals and list item fields. A principal gives its
 * users' Email values. Person fields are expanded into principals through PeopleUtility, and each
 * principal is resolved the same way. Text, choice and lookup values are split on EmailSeperators,
 * and each piece is kept only if it matches EmailPattern. Every method returns a new list, empty
 * when nothing qualifies, and duplicates are kept.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.Common;
using System.Text.RegularExpressions;

namespace ElriFen.SharePoint
{
	/// <summary>
	/// Email 工具类
	/// <remarks>该Class中函数主要用于处理邮箱地址域的函数,不依赖与HttpContext</remarks>
	/// </summary>
	public static class EmailUtility
	{
        public static readonly char[] EmailSeperators = new char[] { ';', ',', '\n', '\r', '\t' };
        public static readonly string EmailPattern = @"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";

		#region Public Method

        /// <summary>
        /// 测试特定字符串是否是Email地址
        /// </summary>
        /// <param name="text">字符串</param>
        /// <returns>是的话则返回true</returns>
        public static bool IsEmailAddress(string text)
        {
            return Regex.IsMatch(text, EmailPattern);
        }

        /// <summary>
        /// 获取指定的SPPeople的邮箱地址
        /// </summary>
        /// <remarks>如果是SPUser,则返回它的邮箱地址,如果是SPGroup,则返回其中每个人的邮箱地址</remarks>
        /// <param name="people">用户</param>
        /// <returns>邮箱地址列表</returns>
        public static List<string> GetPeopleEmails(SPPrincipal people)
        {
            List<string> emails = new List<string>();

            // A null principal, or one that is neither user nor group, falls through both type
            // tests and yields an empty list.
            if (people is SPUser)
            {
                SPUser user = people as SPUser;
                if (!String.IsNullOrEmpty(user.Email))
                {
                    emails.Add(user.Email);
                }
            }
            else if (people is SPGroup)
            {
                SPGroup group = people as SPGroup;
                // Only the group's Users collection is read, and members with no e-mail are
                // skipped.
                foreach (SPUser user in group.Users)
                {
                    if (!String.IsNullOrEmpty(user.Email))
                    {
                        emails.Add(user.Email);
                    }
                }
            }

            return emails;
        }

        /// <summary>
        /// 获取指定的SPPeople的邮箱地址
        /// </summary>
        /// <remarks>如果是SPUser,则返回它的邮箱地址,如果是SPGroup,则返回其中每个人的邮箱地址</remarks>
        /// <param name="web">Web</param>
        /// <param name="peopleName">用户名(被ResolvePlayers解析过的)</param>
        /// <returns>邮箱地址列表</returns>
        public static List<string> GetPeopleEmails(SPWeb web, string peopleName)
        {
            SPPrincipal people = PeopleUtility.EnsurePeople(web, peopleName);
            // A name that EnsurePeople cannot resolve gives an empty list instead of null.
            if (people != null)
            {
                return GetPeopleEmails(people);
            }

            return new List<string>(0);
        }

        /// <summary>
        /// 获取指定的列所包含的Email列表
        /// </summary>
        /// <remarks>
        /// <para>如果是“人员或者组”字段,则返回此用户或者用户组的SPUser的Mail属性</para>
        /// </remarks>
        /// <param name="item">Item</param>
        /// <param name="fieldName">字段名</param>
        /// <returns>SPField中的所有Email地址</returns>
        public static List<string> GetEmailsFromPeopleField(SPListItem item, string fieldName)
        {
            List<string> emails = new List<string>();
            SPField field = FieldUtility.GetRelatedField(item.ParentList, fieldName);
            // Only person fields are read here; any other field type returns an empty list.
            if (field is SPFieldUser)
            {
                List<SPPrincipal> peoples = PeopleUtility.GetPeoplesFromField(item, fieldName);
                TryCatch.CodeToRun delegateEmail = null;
                SPPrincipal people;
                foreach (SPPrincipal principal in peoples)
                {
                    people = principal;
                    // The delegate is built once but captures the variable people, which is
                    // reassigned before each run, so every TryCatch.Run call works on the current
                    // principal.
                    if (delegateEmail == null)
                    {
                        delegateEmail = delegate()
                                        {
                                            emails.AddRange(GetPeopleEmails(people));
                                        };
                    }
                    TryCatch.Run(delegateEmail);
                }
            }

            return emails;
        }

        /// <summary>
        /// 获取指定的列所包含的Email列表
        /// </summary>
        /// <remarks>
        /// <para>如果是(单行,多行)文本类型,则按分隔符拆分它的文本值并匹配EmailPattern</para>
        /// <para>如果是(查阅,多值查阅,选项,多值选项)类型,则按分隔符拆分它的文本值并匹配EmailPattern</para>
        /// </remarks>
        /// <param name="item">Item</param>
        /// <param name="fieldName">字段名</param>
        /// <returns>SPField中的所有Email地址</returns>
        public static List<string> GetEmailsFromEmailField(SPListItem item, string fieldName)
        {
            List<string> emails = new List<string>();
            SPField field = FieldUtility.GetRelatedField(item.ParentList, fieldName);
            // Single-line and multi-line text fields take this branch. Other field types give an
            // empty list.
            if (field is SPFieldText || field is SPFieldMultiLineText)
            {
                object relatedValue = FieldUtility.GetRelatedValue(item, fieldName);
                if (relatedValue != null)
                {
                    string fieldValue = Convert.ToString(relatedValue);
                    string[] emailList = fieldValue.Split(EmailSeperators, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string email in emailList)
                    {
                        if (IsEmailAddress(email))
                        {
                            emails.Add(email);
                        }
                    }
                }
            }
            else if (field is SPFieldMultiChoice)
            {
                object relatedValue = FieldUtility.GetRelatedValue(item, fieldName);
                SPFieldMultiChoiceValue fieldValues = new SPFieldMultiChoiceValue(Convert.ToString(relatedValue));
                for (int i = 0; i < fieldValues.Count; i++)
                {
                    string fieldValue = fieldValues[i];
                    string[] emailList = fieldValue.Split(EmailSeperators, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string email in emailList)
                    {
                        if (IsEmailAddress(email))
                        {
                            emails.Add(email);
                        }
                    }

                }
            }
            else if (field is SPFieldLookup)
            {
                // SPFieldUser derives from SPFieldLookup, so person fields also end up here; only
                // the display text of each lookup value is examined.
                SPFieldLookup lookup = field as SPFieldLookup;
                object relatedValue = FieldUtility.GetRelatedValue(item, fieldName);
                if (relatedValue != null)
                {
                    if (lookup.AllowMultipleValues)
                    {
                        SPFieldLookupValueCollection fieldValues = new SPFieldLookupValueCollection(relatedValue.ToString());
                        foreach (SPFieldLookupValue fieldValue in fieldValues)
                        {
                            string value = fieldValue.LookupValue;
                            string[] emailList = value.Split(EmailSeperators, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string email in emailList)
                            {
                                if (IsEmailAddress(email))
                                {
                                    emails.Add(email);
                                }
                            }
                        }
                    }
                    else
                    {
                        SPFieldLookupValue fieldValue = new SPFieldLookupValue(relatedValue.ToString());
                        string value = fieldValue.LookupValue;
                        string[] emailList = value.Split(EmailSeperators, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string email in emailList)
                        {
                            if (IsEmailAddress(email))
                            {
                                emails.Add(email);
                            }
                        }
                    }
                }
            }

            return emails;
        }

        #endregion
	}
}
