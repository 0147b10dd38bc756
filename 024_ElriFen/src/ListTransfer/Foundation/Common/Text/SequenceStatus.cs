/*
 * Internal marker: an element was deleted, inserted or unchanged.
 */
namespace ElriFen.ListTransfer.Foundation.Common.Text
{
    enum SequenceStatus
    {
        Deleted,
        Inserted,
        NoChange
    }
}
