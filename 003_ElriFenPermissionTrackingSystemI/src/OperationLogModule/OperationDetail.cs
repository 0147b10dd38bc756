
/*
 * Result records for logged operations, built as an inheritance chain. The abstract base holds the
 * result and message, the inheritance detail adds a scope and URL, and the permission detail adds
 * an account name. Each constructor passes its shared values up to its base, and every property is
 * read-only after construction.
 */
namespace ElriFen.PermissionTracking.SystemInterface.OperationLogModule
{
	public abstract class OperationDetail
    {
        protected OperationDetail(string result, string message)
        {
            Result = result;
            Message = message;
        }

        public string Result { get; private set; }
        public string Message { get; private set; }
    }

    public class InheritanceOperationDetail : OperationDetail
    {
        public InheritanceOperationDetail(string scope, string url, string result, string message)
            : base(result, message)
        {
            Scope = scope;
            Url = url;
        }

        public string Scope { get; private set; }
        public string Url { get; private set; }
    }

    public class PermissionOperationDetail : InheritanceOperationDetail
    {
        public PermissionOperationDetail(string accontName, string scope, string url, string result, string message)
            : base(scope, url, result, message)
        {
            AccountName = accontName;
        }

        public string AccountName { get; private set; }
    }
}
