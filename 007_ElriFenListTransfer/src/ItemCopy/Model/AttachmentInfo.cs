/*
 * Pairs an attachment's content stream with its file name so both can be passed around as one
 * value.
 */
using System.IO;

namespace ElriFen.ListTransfer.ItemCopy.Model
{    
    struct AttachmentInfo
    {
        internal Stream Stream;
        internal string FileName;
        internal AttachmentInfo(Stream stream, string fileName)
        {
            Stream = stream;
            FileName = fileName;
        }
    }
}
