/*
 * Log sink taking a severity, the related item id and a message.
 */
namespace ElriFen.ListTransfer.Foundation.Log
{
    public interface ILog
    {
        void Write(LogSeverity level, int itemId, string message);
    }
}
