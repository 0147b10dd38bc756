using System;
using System.Collections.Generic;
using ElriFen.Core.Calculator;
using ElriFen.Core.Calculator.DataTypes;
using ElriFen.CVP.BLL.ResourceModule;
using ElriFen.SharePoint.Calculator;
using ElriFen.SharePoint.ConditionParser;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using ElriFen.SharePoint.WebControls;
using Microsoft.SharePoint;
using KeyWords = ElriFen.Core.Calculator.KeyWords;
using NodeParserCollection = ElriFen.Core.Calculator.NodeParsers.NodeParserCollection;

namespace ElriFen.ColumnViewPermission.Condition
{
    /// <summary>
    /// What the condition editors of a permission part offer and accept, for a list (its columns written [Column])
    /// and an external list (its columns written [(List title).Column], or [Column] when the list itself is not
    /// needed, as the engine (001) computes external-list conditions). The basic editor compares columns of the
    /// list the condition is about; the advanced one may also use the external list's prefixed columns and the
    /// constants [Now], [Today] and [Me].
    /// </summary>
    public class ConditionAutoConfig
    {
        private readonly Guid siteId;
        private readonly Guid webId;
        private readonly Guid listId;
        private readonly Guid extWebId;
        private readonly Guid extListId;
        private readonly bool needCurrent;
        private readonly AnalizerConfiguration configuration;

        public ConditionAutoConfig(Guid siteId, Guid webId, Guid listId, Guid extWebId, Guid extListId, bool needCurrent, AnalizerConfiguration configuration)
        {
            this.siteId = siteId;
            this.webId = webId;
            this.listId = listId;
            this.extWebId = extWebId;
            this.extListId = extListId;
            this.needCurrent = needCurrent;
            this.configuration = configuration;
        }

        public NodeParserCollection BasicConditionParsers { get; private set; }

        public NodeParserCollection AdvancedConditionParsers { get; private set; }

        public PickerItemGroupCollection BasicConditionDataSource { get; private set; }

        public PickerItemGroupCollection AdvancedConditionDataSource { get; private set; }

        /// <summary>Reads the lists' columns into the parsers and the editors' data sources.</summary>
        public void Load()
        {
            OnLists((currentList, externalList) =>
            {
                BasicConditionParsers = CreateParsers(currentList, externalList, true);
                AdvancedConditionParsers = CreateParsers(currentList, externalList, false);
                BasicConditionDataSource = CreateDataSource(currentList, externalList, true);
                AdvancedConditionDataSource = CreateDataSource(currentList, externalList, false);
            });
        }

        /// <summary>
        /// Parses the condition with the parsers of its editor and the configuration; null when it parses into a
        /// yes/no expression, else the parser's error.
        /// </summary>
        public SyntaxError ConditionSyntaxCheck(SyntaxCheckEventArg e)
        {
            SyntaxError error = null;
            OnLists((currentList, externalList) =>
            {
                SPList subject = currentList ?? externalList;
                CalculatorContext context = new CalculatorContext { Web = subject == null ? null : subject.ParentWeb, List = subject };
                try
                {
                    ExpressionTree tree = new SharePointSyntaxAnalizer(e.Condition ?? string.Empty, configuration,
                        CreateParsers(currentList, externalList, e.IsBasicCondition), context).Analysis();
                    if (tree.CalculateType() != typeof(TypeBoolean))
                    {
                        error = new SyntaxError(new RootNodeNotReturnBooleanException("The condition is not a yes/no expression."));
                    }
                }
                catch (CalculationException exception)
                {
                    error = new SyntaxError(exception);
                }
            });
            return error;
        }

        private void OnLists(Action<SPList, SPList> action)
        {
            using (SPSite site = new SPSite(siteId))
            using (SPWeb web = site.OpenWeb(webId))
            {
                SPList currentList = needCurrent ? web.Lists[listId] : null;
                if (extListId == Guid.Empty)
                {
                    action(currentList, null);
                    return;
                }
                if (extWebId == Guid.Empty || extWebId == web.ID)
                {
                    action(currentList, web.Lists[extListId]);
                    return;
                }
                using (SPWeb externalWeb = site.OpenWeb(extWebId))
                {
                    action(currentList, externalWeb.Lists[extListId]);
                }
            }
        }

        private string ExternalPrefix(SPList externalList)
        {
            return KeyWords.Escape(externalList.Title);
        }

        /// <summary>
        /// The unprefixed columns of the list the condition is about; for the advanced editor also the external
        /// list's columns under its title. The constants are the expression's own.
        /// </summary>
        private NodeParserCollection CreateParsers(SPList currentList, SPList externalList, bool basic)
        {
            NodeParserCollection parsers = new NodeParserCollection();
            SPList subject = currentList ?? externalList;
            if (subject != null)
            {
                parsers.Add(new FieldNodeParser(subject, new ColumnPickerItemFormater(string.Empty, configuration.KeyWords)));
            }
            if (!basic && externalList != null)
            {
                parsers.Add(new FieldNodeParser(externalList, new ColumnPickerItemFormater(ExternalPrefix(externalList), configuration.KeyWords)));
            }
            return parsers;
        }

        /// <summary>The same columns as the parsers, in a group per list; the advanced editor's also the constants.</summary>
        private PickerItemGroupCollection CreateDataSource(SPList currentList, SPList externalList, bool basic)
        {
            PickerItemGroupCollection groups = new PickerItemGroupCollection();
            int sort = 0;
            SPList subject = currentList ?? externalList;
            if (subject != null)
            {
                PickerItemGroup group = new PickerItemGroup(currentList != null ? SPBColumnViewPermissionUI.CurrentGroupTitle : subject.Title, sort++);
                group.AddRange(new ColumnHandler(subject, null, configuration.KeyWords).GetColumnList(new ColumnPickerItemFormater(string.Empty, configuration.KeyWords)));
                groups.Add(group);
            }
            if (!basic)
            {
                if (externalList != null)
                {
                    PickerItemGroup group = new PickerItemGroup(externalList.Title, sort++);
                    group.AddRange(new ColumnHandler(externalList, null, configuration.KeyWords).GetColumnList(new ColumnPickerItemFormater(ExternalPrefix(externalList), configuration.KeyWords)));
                    groups.Add(group);
                }
                PickerItemGroup constants = new PickerItemGroup(SPBColumnViewPermissionUI.ConstantGroupTitle, sort);
                foreach (string name in new[] { NowNode.NodeName, TodayNode.NodeName, MeNode.NodeName })
                {
                    constants.Add(new PickerItem
                    {
                        Text = name == MeNode.NodeName ? SPBColumnViewPermissionUI.MeNodeDescription : name,
                        Value = FieldNode.FieldNodeStart + name + FieldNode.FieldNodeEnd
                    });
                }
                groups.Add(constants);
            }
            return groups;
        }
    }
}
