namespace ElriFen.SharePoint.ConditionParser
{
    /// <summary>
    /// A condition to check, as a condition editor hands it over: its text, and whether it was written in the
    /// basic editor (rows of column, comparison and value) or the advanced one (a free expression).
    /// </summary>
    public class SyntaxCheckEventArg
    {
        public SyntaxCheckEventArg(string condition, bool isBasicCondition)
        {
            Condition = condition;
            IsBasicCondition = isBasicCondition;
        }

        public string Condition { get; private set; }

        public bool IsBasicCondition { get; private set; }
    }
}
