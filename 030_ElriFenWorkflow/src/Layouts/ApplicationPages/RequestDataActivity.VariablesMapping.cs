namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public partial class RequestDataActivity
    {
        /// <summary>The request-data task's extended property that holds the requested data and their variables (DataVariablePair list, XML).</summary>
        public const string VARIABLESMAPPINGKEY = "ElriFenRequestDataMapping";
    }
}
