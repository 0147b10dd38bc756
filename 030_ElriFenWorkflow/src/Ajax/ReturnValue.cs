/*
 * Plain data shape for AJAX replies: a result, message, error flag with exception text, and
 * redirect target.
 */
namespace ElriFen.Workflow.Ajax
{
    public class ReturnValue
    {
        public object result { get; set; }

        public string message { get; set; }

        public bool hasError { get; set; }

        public string exception { get; set; }

        public bool redirect { get; set; }

        public string redirectTo { get; set; }
    }

}
