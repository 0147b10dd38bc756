/*
 * Builds CAML Where strings that pair person-or-group column internal names with a principal name,
 * which is the current user's Name, one of the user's SharePoint group names or one of the user's
 * AD group names. Each public method picks one column list from the PartValidationContext (current
 * list or a given external SPList, include or exclude columns) and one kind of principal. One
 * column becomes a single PeopleGroupExpression, and several columns become a binary tree of
 * OrCamlExpression nodes built by InitListExpression, with a depth taken from GetMaxLevelIndex.
 * The finished expression is rendered through Accept on an ExpressionVisitor, and its QueryString
 * is wrapped in a Where element. FieldNameIndex is instance state shared by the recursive tree
 * build and reset at the root of each tree.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Microsoft.SharePoint;


namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule.QueryModule
{
    internal class QueryFactory : IQueryFactory
    {
        /// <summary>
        /// Source of the user, the group name lists, the permission part and the column name lists
        /// read by every build method; set once in the constructor.
        /// </summary>
        private PartValidationContext PartValidationContext { get; set; }
        /// <summary>
        /// Position of the next column name to place as a leaf in InitListExpression; it advances
        /// as leaves are filled and is reset to 0 at each root call, so one factory can build
        /// several trees in turn.
        /// </summary>
        private int FieldNameIndex { get; set; }
        public QueryFactory(PartValidationContext partValidationContext)
        {
            this.PartValidationContext = partValidationContext;
            this.FieldNameIndex = 0;
        }


        /// <summary>
        /// Returns one Where clause testing the current user's Name against the current list's
        /// exclude columns, or an empty string when that column list is null or empty, so an empty
        /// result means there was no column to test.
        /// </summary>
        public string BuildExcludeCurrentListColumnUserQuery()
        {
            StringBuilder builder = new StringBuilder();
            IExpressionVisitor expressionVisitor = new ExpressionVisitor();
            // Passed as the principal to every PeopleGroupExpression in this query, whether one
            // leaf or many.
            string displayName = this.PartValidationContext.User.Name;
            if (this.PartValidationContext.CurrentListExcludeUserFiledInternalNames != null && this.PartValidationContext.CurrentListExcludeUserFiledInternalNames.Count > 0)
            {
                // A single column needs no Or node, so its expression is rendered directly inside
                // Where.
                if (this.PartValidationContext.CurrentListExcludeUserFiledInternalNames.Count == 1)
                {
                    builder.Append("<Where>");
                    ICamlExpression expression = new PeopleGroupExpression(this.PartValidationContext.CurrentListExcludeUserFiledInternalNames[0], displayName);
                    expression.Accept(expressionVisitor);
                    builder.Append(expressionVisitor.QueryString);
                    builder.Append("</Where>");
                }
                else
                {
                    builder.Append("<Where>");
                    int currentLevelIndex = 0;
                    OrCamlExpression orCamlExpression = new OrCamlExpression();
                    // Example with five columns: GetMaxLevelIndex(5) is 3, so the root call makes
                    // the tree at least three levels deep with eight leaves; the fifth column
                    // fills leaves five to eight.
                    this.InitListExpression(orCamlExpression, GetMaxLevelIndex(), currentLevelIndex, this.PartValidationContext.CurrentListExcludeUserFiledInternalNames, displayName);
                    orCamlExpression.Accept(expressionVisitor);
                    builder.Append(expressionVisitor.QueryString);
                    builder.Append("</Where>");
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Builds one Where clause per SharePoint group of the current user, in the order of
        /// CurentUserSharePointGroupNames, each testing that group name against the current list's
        /// exclude columns. The result has exactly one entry per group; with no exclude columns
        /// every entry is an empty string, and with no groups the list is empty.
        /// </summary>
        public List<string> BuildExcludeCurrentListColumnGroupQuerys()
        {
            List<string> queryList = new List<string>();
            foreach (var groupName in this.PartValidationContext.CurentUserSharePointGroupNames)
            {
                StringBuilder builder = new StringBuilder();
                // Created inside the loop, so each group's query is rendered by its own visitor.
                IExpressionVisitor expressionVisitor = new ExpressionVisitor();
                if (this.PartValidationContext.CurrentListExcludeUserFiledInternalNames != null && this.PartValidationContext.CurrentListExcludeUserFiledInternalNames.Count > 0)
                {
                    if (this.PartValidationContext.CurrentListExcludeUserFiledInternalNames.Count == 1)
                    {
                        builder.Append("<Where>");
                        ICamlExpression expression = new PeopleGroupExpression(this.PartValidationContext.CurrentListExcludeUserFiledInternalNames[0], groupName);
                        expression.Accept(expressionVisitor);
                        builder.Append(expressionVisitor.QueryString);
                        builder.Append("</Where>");
                    }
                    else
                    {
                        builder.Append("<Where>");
                        int currentLevelIndex = 0;
                        OrCamlExpression orCamlExpression = new OrCamlExpression();
                        // The tree is rebuilt for every group with the group name in each leaf;
                        // InitListExpression resets FieldNameIndex at this root call, so each tree
                        // starts again from the first column.
                        this.InitListExpression(orCamlExpression, GetMaxLevelIndex(), currentLevelIndex, this.PartValidationContext.CurrentListExcludeUserFiledInternalNames, groupName);
                        orCamlExpression.Accept(expressionVisitor);
                        builder.Append(expressionVisitor.QueryString);
                        builder.Append("</Where>");
                    }
                }
                queryList.Add(builder.ToString());
            }
            return queryList;
        }


        /// <summary>
        /// Same shape as the current-list user query, but the exclude columns come from the given
        /// external list through GetExternalListExcludeUserFiledInternalNames, fetched once for
        /// this call.
        /// </summary>
        public string BuildExcludeExternalListColumnUserQuery(SPList list)
        {
            StringBuilder builder = new StringBuilder();
            IExpressionVisitor expressionVisitor = new ExpressionVisitor();
            string displayName = this.PartValidationContext.User.Name;

            List<string> excludeUserFiledInternalNames = this.PartValidationContext.GetExternalListExcludeUserFiledInternalNames(list);
            // A null or empty column list leaves the builder empty, and an empty string is
            // returned.
            if (excludeUserFiledInternalNames != null && excludeUserFiledInternalNames.Count > 0)
            {
                if (excludeUserFiledInternalNames.Count == 1)
                {
                    builder.Append("<Where>");
                    ICamlExpression expression = new PeopleGroupExpression(excludeUserFiledInternalNames[0], displayName);
                    expression.Accept(expressionVisitor);
                    builder.Append(expressionVisitor.QueryString);
                    builder.Append("</Where>");
                }
                else
                {
                    builder.Append("<Where>");
                    int currentLevelIndex = 0;
                    OrCamlExpression orCamlExpression = new OrCamlExpression();
                    // GetMaxLevelIndex() is based on the permission part's current-list exclude
                    // field count, not on this list's columns; InitListExpression takes the larger
                    // of it and the depth these columns need, so every column gets a leaf and a
                    // larger hint only adds repeated leaves.
                    this.InitListExpression(orCamlExpression, GetMaxLevelIndex(), currentLevelIndex, excludeUserFiledInternalNames, displayName);
                    orCamlExpression.Accept(expressionVisitor);
                    builder.Append(expressionVisitor.QueryString);
                    builder.Append("</Where>");
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Per-group variant for an external list's exclude columns; returns one string per
        /// SharePoint group of the user, empty strings when the list has no such columns.
        /// </summary>
        public List<string> BuildExcludeExternalListColumnGroupQuerys(SPList list)
        {
            List<string> queryList = new List<string>();
            foreach (var groupName in this.PartValidationContext.CurentUserSharePointGroupNames)
            {
                StringBuilder builder = new StringBuilder();
                IExpressionVisitor expressionVisitor = new ExpressionVisitor();

                // The column list is looked up again for every group inside the loop, with the
                // same list argument each time.
                List<string> excludeUserFiledInternalNames = this.PartValidationContext.GetExternalListExcludeUserFiledInternalNames(list);
                if (excludeUserFiledInternalNames != null && excludeUserFiledInternalNames.Count > 0)
                {
                    if (excludeUserFiledInternalNames.Count == 1)
                    {
                        builder.Append("<Where>");
                        ICamlExpression expression = new PeopleGroupExpression(excludeUserFiledInternalNames[0], groupName);
                        expression.Accept(expressionVisitor);
                        builder.Append(expressionVisitor.QueryString);
                        builder.Append("</Where>");
                    }
                    else
                    {
                        builder.Append("<Where>");
                        int currentLevelIndex = 0;
                        OrCamlExpression orCamlExpression = new OrCamlExpression();
                        this.InitListExpression(orCamlExpression, GetMaxLevelIndex(), currentLevelIndex, excludeUserFiledInternalNames, groupName);
                        orCamlExpression.Accept(expressionVisitor);
                        builder.Append(expressionVisitor.QueryString);
                        builder.Append("</Where>");
                    }
                }
                queryList.Add(builder.ToString());
            }
            return queryList;
        }


        /// <summary>
        /// Returns one Where clause testing the current user's Name against the current list's
        /// include columns, or an empty string when there are none.
        /// </summary>
        public string BuildIncludeCurrentListColumnUserQuery()
        {
            StringBuilder builder = new StringBuilder();
            IExpressionVisitor expressionVisitor = new ExpressionVisitor();
            string displayName = this.PartValidationContext.User.Name;

            // Include and exclude columns are kept as separate lists on the context, so this
            // method reads CurrentListIncludeUserFiledInternalNames only.
            if (this.PartValidationContext.CurrentListIncludeUserFiledInternalNames != null && this.PartValidationContext.CurrentListIncludeUserFiledInternalNames.Count > 0)
            {
                if (this.PartValidationContext.CurrentListIncludeUserFiledInternalNames.Count == 1)
                {
                    builder.Append("<Where>");
                    ICamlExpression expression = new PeopleGroupExpression(this.PartValidationContext.CurrentListIncludeUserFiledInternalNames[0], displayName);
                    expression.Accept(expressionVisitor);
                    builder.Append(expressionVisitor.QueryString);
                    builder.Append("</Where>");
                }
                else
                {
                    builder.Append("<Where>");
                    int currentLevelIndex = 0;
                    OrCamlExpression orCamlExpression = new OrCamlExpression();
                    // The depth hint still comes from the exclude section's field count; the root
                    // call of InitListExpression raises it when the include columns need more
                    // leaves.
                    this.InitListExpression(orCamlExpression, GetMaxLevelIndex(), currentLevelIndex, this.PartValidationContext.CurrentListIncludeUserFiledInternalNames, displayName);
                    orCamlExpression.Accept(expressionVisitor);
                    builder.Append(expressionVisitor.QueryString);
                    builder.Append("</Where>");
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// One Where clause per SharePoint group of the user against the current list's include
        /// columns, in group order; entries are empty strings when there are no include columns.
        /// </summary>
        public List<string> BuildIncludeCurrentListColumnGroupQuerys()
        {
            List<string> queryList = new List<string>();
            foreach (var groupName in this.PartValidationContext.CurentUserSharePointGroupNames)
            {
                StringBuilder builder = new StringBuilder();
                IExpressionVisitor expressionVisitor = new ExpressionVisitor();

                if (this.PartValidationContext.CurrentListIncludeUserFiledInternalNames != null && this.PartValidationContext.CurrentListIncludeUserFiledInternalNames.Count > 0)
                {
                    if (this.PartValidationContext.CurrentListIncludeUserFiledInternalNames.Count == 1)
                    {
                        builder.Append("<Where>");
                        ICamlExpression expression = new PeopleGroupExpression(this.PartValidationContext.CurrentListIncludeUserFiledInternalNames[0], groupName);
                        expression.Accept(expressionVisitor);
                        builder.Append(expressionVisitor.QueryString);
                        builder.Append("</Where>");
                    }
                    else
                    {
                        builder.Append("<Where>");
                        int currentLevelIndex = 0;
                        OrCamlExpression orCamlExpression = new OrCamlExpression();
                        // Each group gets its own tree, in which every leaf holds that group name.
                        this.InitListExpression(orCamlExpression, GetMaxLevelIndex(), currentLevelIndex, this.PartValidationContext.CurrentListIncludeUserFiledInternalNames, groupName);
                        orCamlExpression.Accept(expressionVisitor);
                        builder.Append(expressionVisitor.QueryString);
                        builder.Append("</Where>");
                    }
                }
                queryList.Add(builder.ToString());
            }
            return queryList;
        }


        /// <summary>
        /// Include-column counterpart of BuildExcludeExternalListColumnUserQuery: the user's Name
        /// against the given list's include columns, or an empty string when there are none.
        /// </summary>
        public string BuildIncludeExternalListColumnUserQuery(SPList list)
        {
            StringBuilder builder = new StringBuilder();
            IExpressionVisitor expressionVisitor = new ExpressionVisitor();
            string displayName = this.PartValidationContext.User.Name;

            // Fetched once per call through the context for the given list.
            List<string> includeUserFiledInternalNames = this.PartValidationContext.GetExternalListIncludeUserFiledInternalNames(list);
            if (includeUserFiledInternalNames != null && includeUserFiledInternalNames.Count > 0)
            {
                if (includeUserFiledInternalNames.Count == 1)
                {
                    builder.Append("<Where>");
                    ICamlExpression expression = new PeopleGroupExpression(includeUserFiledInternalNames[0], displayName);
                    expression.Accept(expressionVisitor);
                    builder.Append(expressionVisitor.QueryString);
                    builder.Append("</Where>");
                }
                else
                {
                    builder.Append("<Where>");
                    int currentLevelIndex = 0;
                    OrCamlExpression orCamlExpression = new OrCamlExpression();
                    this.InitListExpression(orCamlExpression, GetMaxLevelIndex(), currentLevelIndex, includeUserFiledInternalNames, displayName);
                    orCamlExpression.Accept(expressionVisitor);
                    builder.Append(expressionVisitor.QueryString);
                    builder.Append("</Where>");
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// One Where clause per SharePoint group of the user against the given external list's
        /// include columns; the list holds one entry per group, empty when the list has no include
        /// columns.
        /// </summary>
        public List<string> BuildIncludeExternalListColumnGroupQuerys(SPList list)
        {
            List<string> queryList = new List<string>();
            foreach (var groupName in this.PartValidationContext.CurentUserSharePointGroupNames)
            {
                StringBuilder builder = new StringBuilder();
                IExpressionVisitor expressionVisitor = new ExpressionVisitor();

                // Re-fetched for each group inside the loop.
                List<string> includeUserFiledInternalNames = this.PartValidationContext.GetExternalListIncludeUserFiledInternalNames(list);
                if (includeUserFiledInternalNames != null && includeUserFiledInternalNames.Count > 0)
                {
                    if (includeUserFiledInternalNames.Count == 1)
                    {
                        builder.Append("<Where>");
                        ICamlExpression expression = new PeopleGroupExpression(includeUserFiledInternalNames[0], groupName);
                        expression.Accept(expressionVisitor);
                        builder.Append(expressionVisitor.QueryString);
                        builder.Append("</Where>");
                    }
                    else
                    {
                        builder.Append("<Where>");
                        int currentLevelIndex = 0;
                        OrCamlExpression orCamlExpression = new OrCamlExpression();
                        this.InitListExpression(orCamlExpression, GetMaxLevelIndex(), currentLevelIndex, includeUserFiledInternalNames, groupName);
                        orCamlExpression.Accept(expressionVisitor);
                        builder.Append(expressionVisitor.QueryString);
                        builder.Append("</Where>");
                    }
                }
                queryList.Add(builder.ToString());
            }
            return queryList;
        }

        /// <summary>
        /// Same as the SharePoint-group variant, but iterates CurentUserADGroupNames and uses each
        /// AD group name as the principal; one entry per AD group, in that order.
        /// </summary>
        public List<string> BuildIncludeExternalListColumnADGroupQuerys(SPList list)
        {
            List<string> queryList = new List<string>();
            foreach (var adGroupName in this.PartValidationContext.CurentUserADGroupNames)
            {
                StringBuilder builder = new StringBuilder();
                IExpressionVisitor expressionVisitor = new ExpressionVisitor();

                // The include columns of the external list, looked up again for each AD group.
                List<string> includeUserFiledInternalNames = this.PartValidationContext.GetExternalListIncludeUserFiledInternalNames(list);
                if (includeUserFiledInternalNames != null && includeUserFiledInternalNames.Count > 0)
                {
                    if (includeUserFiledInternalNames.Count == 1)
                    {
                        builder.Append("<Where>");
                        ICamlExpression expression = new PeopleGroupExpression(includeUserFiledInternalNames[0], adGroupName);
                        expression.Accept(expressionVisitor);
                        builder.Append(expressionVisitor.QueryString);
                        builder.Append("</Where>");
                    }
                    else
                    {
                        builder.Append("<Where>");
                        int currentLevelIndex = 0;
                        OrCamlExpression orCamlExpression = new OrCamlExpression();
                        // Leaves hold the AD group name; the tree depth is the larger of the
                        // shared hint and what the column count needs.
                        this.InitListExpression(orCamlExpression, GetMaxLevelIndex(), currentLevelIndex, includeUserFiledInternalNames, adGroupName);
                        orCamlExpression.Accept(expressionVisitor);
                        builder.Append(expressionVisitor.QueryString);
                        builder.Append("</Where>");
                    }
                }
                queryList.Add(builder.ToString());
            }
            return queryList;
        }

        /// <summary>
        /// AD group variant for the external list's exclude columns; returns one string per AD
        /// group name, empty strings when the list has no exclude columns.
        /// </summary>
        public List<string> BuildExcludeExternalListColumnADGroupQuerys(SPList list)
        {
            List<string> queryList = new List<string>();
            foreach (var adGroupName in this.PartValidationContext.CurentUserADGroupNames)
            {
                StringBuilder builder = new StringBuilder();
                IExpressionVisitor expressionVisitor = new ExpressionVisitor();

                List<string> excludeUserFiledInternalNames = this.PartValidationContext.GetExternalListExcludeUserFiledInternalNames(list);
                if (excludeUserFiledInternalNames != null && excludeUserFiledInternalNames.Count > 0)
                {
                    if (excludeUserFiledInternalNames.Count == 1)
                    {
                        builder.Append("<Where>");
                        ICamlExpression expression = new PeopleGroupExpression(excludeUserFiledInternalNames[0], adGroupName);
                        expression.Accept(expressionVisitor);
                        builder.Append(expressionVisitor.QueryString);
                        builder.Append("</Where>");
                    }
                    else
                    {
                        builder.Append("<Where>");
                        int currentLevelIndex = 0;
                        OrCamlExpression orCamlExpression = new OrCamlExpression();
                        // As in the other multi-column branches, only reached with two or more
                        // columns, which InitListExpression relies on.
                        this.InitListExpression(orCamlExpression, GetMaxLevelIndex(), currentLevelIndex, excludeUserFiledInternalNames, adGroupName);
                        orCamlExpression.Accept(expressionVisitor);
                        builder.Append(expressionVisitor.QueryString);
                        builder.Append("</Where>");
                    }
                }
                queryList.Add(builder.ToString());
            }
            return queryList;
        }

        /// <summary>
        /// AD group variant for the current list's include columns; one entry per AD group name,
        /// empty strings when CurrentListIncludeUserFiledInternalNames is null or empty.
        /// </summary>
        public List<string> BuildIncludeCurrentlListColumnADGroupQuerys()
        {
            List<string> queryList = new List<string>();
            foreach (var adGroupName in this.PartValidationContext.CurentUserADGroupNames)
            {
                StringBuilder builder = new StringBuilder();
                IExpressionVisitor expressionVisitor = new ExpressionVisitor();


                // Read from the context property once per AD group.
                List<string> includeUserFiledInternalNames = this.PartValidationContext.CurrentListIncludeUserFiledInternalNames;
                if (includeUserFiledInternalNames != null && includeUserFiledInternalNames.Count > 0)
                {
                    if (includeUserFiledInternalNames.Count == 1)
                    {
                        builder.Append("<Where>");
                        ICamlExpression expression = new PeopleGroupExpression(includeUserFiledInternalNames[0], adGroupName);
                        expression.Accept(expressionVisitor);
                        builder.Append(expressionVisitor.QueryString);
                        builder.Append("</Where>");
                    }
                    else
                    {
                        builder.Append("<Where>");
                        int currentLevelIndex = 0;
                        OrCamlExpression orCamlExpression = new OrCamlExpression();
                        this.InitListExpression(orCamlExpression, GetMaxLevelIndex(), currentLevelIndex, includeUserFiledInternalNames, adGroupName);
                        orCamlExpression.Accept(expressionVisitor);
                        builder.Append(expressionVisitor.QueryString);
                        builder.Append("</Where>");
                    }
                }
                queryList.Add(builder.ToString());
            }
            return queryList;
        }


        /// <summary>
        /// AD group variant for the current list's exclude columns; one Where clause per AD group
        /// name in the order of CurentUserADGroupNames.
        /// </summary>
        public List<string> BuildExcludeCurrentListColumnADGroupQuerys()
        {
            List<string> queryList = new List<string>();
            foreach (var adGroupName in this.PartValidationContext.CurentUserADGroupNames)
            {
                StringBuilder builder = new StringBuilder();
                IExpressionVisitor expressionVisitor = new ExpressionVisitor();


                List<string> excludeUserFiledInternalNames = this.PartValidationContext.CurrentListExcludeUserFiledInternalNames;
                if (excludeUserFiledInternalNames != null && excludeUserFiledInternalNames.Count > 0)
                {
                    if (excludeUserFiledInternalNames.Count == 1)
                    {
                        builder.Append("<Where>");
                        ICamlExpression expression = new PeopleGroupExpression(excludeUserFiledInternalNames[0], adGroupName);
                        expression.Accept(expressionVisitor);
                        builder.Append(expressionVisitor.QueryString);
                        builder.Append("</Where>");
                    }
                    else
                    {
                        builder.Append("<Where>");
                        int currentLevelIndex = 0;
                        OrCamlExpression orCamlExpression = new OrCamlExpression();
                        // Each AD group gets a fresh OrCamlExpression root, and FieldNameIndex is
                        // reset by InitListExpression at that root.
                        this.InitListExpression(orCamlExpression, GetMaxLevelIndex(), currentLevelIndex, excludeUserFiledInternalNames, adGroupName);
                        orCamlExpression.Accept(expressionVisitor);
                        builder.Append(expressionVisitor.QueryString);
                        builder.Append("</Where>");
                    }
                }
                queryList.Add(builder.ToString());
            }
            return queryList;
        }

        /// <summary>
        /// Depth hint shared by every build method, whatever column list it then passes: the depth
        /// needed by the permission part's current-list exclude field count.
        /// </summary>
        private int GetMaxLevelIndex()
        {
            
            // Reaches through PermissionPart, ExcludeUserSection and CurrentListUserFieldsSection,
            // so all of them must be set on the context whenever a multi-column tree is built.
            return GetMaxLevelIndex(this.PartValidationContext.PermissionPart.ExcludeUserSection.CurrentListUserFieldsSection.FieldNames.Count);
        }

        /// <summary>
        /// Returns the smallest depth d of at least 1 with 2^d at least fieldCount, so a full
        /// binary Or tree of d levels has 2^d leaves, enough for every field. Examples: 0, 1 or 2
        /// give 1; 3 and 4 give 2; 5 to 8 give 3.
        /// </summary>
        private int GetMaxLevelIndex(int fieldCount)
        {
            int index = 0;
            // The do-while runs the body before testing, so the result is never below 1 and a tree
            // always has at least one Or node with two leaves.
            do
            {
                index++;
            } while (Math.Pow(2, index) < fieldCount);
            return index;
        }

        /// <summary>
        /// Recursively fills a full binary Or tree of depth maxLevelIndex, or deeper when fieldNames
        /// need more leaves. Leaves take fieldNames in order from left to right, and each empty slot
        /// repeats the last field. Example: fields a, b, c with depth 2 give Or(Or(a,b), Or(c,c)). A
        /// repeated leaf in an Or does not change the result, and it keeps every Or at the two
        /// children that CAML requires.
        /// </summary>
        private void InitListExpression(OrCamlExpression orCamlExpression, int maxLevelIndex, int currentLevelIndex, List<string> fieldNames, string principalDisplayName)
        {
            // Only the outermost call enters here: recursive calls always pass a currentLevelIndex
            // of 1 or more.
            if (currentLevelIndex == 0)
            {
                // Restarts leaf placement at the first column for this tree, whatever earlier
                // builds left in the shared counter.
                this.FieldNameIndex = 0;
                // Without this, a hint smaller than the column count needs would leave too few
                // leaves and the last columns would be missing from the query; with hint 1 and
                // three columns only the first two would appear.
                maxLevelIndex = Math.Max(maxLevelIndex, GetMaxLevelIndex(fieldNames.Count));
            }
            // Levels count from 1 at the root; nodes above maxLevelIndex get two Or children, and
            // nodes at maxLevelIndex get two leaves.
            currentLevelIndex++;
            if (currentLevelIndex < maxLevelIndex)
            {
                // The left subtree is filled completely before the right one is created, so the
                // shared FieldNameIndex places columns left to right in list order.
                orCamlExpression.LeftExpression = new OrCamlExpression();
                this.InitListExpression((OrCamlExpression)orCamlExpression.LeftExpression, maxLevelIndex, currentLevelIndex, fieldNames, principalDisplayName);

                orCamlExpression.RightExpression = new OrCamlExpression();
                this.InitListExpression((OrCamlExpression)orCamlExpression.RightExpression, maxLevelIndex, currentLevelIndex, fieldNames, principalDisplayName);
            }
            else if (currentLevelIndex == maxLevelIndex)
            {
                // Each leaf takes the next unused column and advances the counter. fieldNames must
                // be non-empty, because the repeat branch reads fieldNames[FieldNameIndex - 1].
                if (this.FieldNameIndex < fieldNames.Count)
                {
                    orCamlExpression.LeftExpression = new PeopleGroupExpression(fieldNames[this.FieldNameIndex], principalDisplayName);
                    this.FieldNameIndex++;
                }
                else
                {
                    // Example with five columns a to e and depth 3: the four leaf nodes get (a,b),
                    // (c,d), (e,e) and (e,e), since after e every slot reuses fieldNames[4].
                    orCamlExpression.LeftExpression = new PeopleGroupExpression(fieldNames[this.FieldNameIndex-1], principalDisplayName);
                }

                // Checked again after the left leaf, because the left leaf may have used the last
                // column.
                if (this.FieldNameIndex < fieldNames.Count)
                {
                    orCamlExpression.RightExpression = new PeopleGroupExpression(fieldNames[this.FieldNameIndex], principalDisplayName);
                    this.FieldNameIndex++;
                }
                else
                {
                    // Reached when all columns are placed, including when the left leaf of this
                    // same node took the last one.
                    orCamlExpression.RightExpression = new PeopleGroupExpression(fieldNames[this.FieldNameIndex-1], principalDisplayName);
                }
            }
        }



    }
}
