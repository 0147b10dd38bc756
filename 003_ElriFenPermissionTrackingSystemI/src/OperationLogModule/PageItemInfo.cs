/*
 * One operation-log entry: action name, id, creation time as a string, operator and detail text.
 * The parameter is written @operator because operator is a C# keyword. All values are fixed at
 * construction.
 */
namespace ElriFen.PermissionTracking.SystemInterface.OperationLogModule
{
	public class PageItemInfo
    {
        public PageItemInfo(string actionName, int id, string createDateTime,
            string @operator, string detail)
        {
            ActionName = actionName;
            Id = id;
            CreateDateTime = createDateTime;
            Operator = @operator;
            Detail = detail;
        }

        public string ActionName { get; private set; }
        public int Id { get; private set; }
        public string CreateDateTime { get; private set; }
        public string Operator { get; private set; }
        public string Detail { get; private set; }
    }
}
