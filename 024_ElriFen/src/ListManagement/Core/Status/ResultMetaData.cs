/*
 * Outcome object that commands serialize to JSON. Succeed and Message are the fields they fill.
 */
namespace ElriFen.ListManagement.Core.Status
{
    public class ResultMetaData
    {
        public bool Succeed { get; set; }
        public bool End { get; set; }
        public string Message { get; set; }
        public string SuccessTime { get; set; }
        public string ErrorInfo { get; set; }
     }
}
