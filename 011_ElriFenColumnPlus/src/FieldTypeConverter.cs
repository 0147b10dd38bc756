using System;
using System.IO;
using System.Text;
using System.Web;

namespace ElriFen.ColumnPlus
{
  /// <summary>
  /// Response Output Field Type converter. 
  /// We catch the response content and convert the discussion column field type to the Note type here.
  /// </summary>
  /// <example>
  /// if you're using Response.Filter and you want to Rewrite Response to Client, 
  /// you firstly write the new content to Response.Filter, theses content will be written into
  /// the inner buffer of Response.Filter; then, after that you write the original content by 
  /// calling Response.Write, the content will be written into the buffer of Response again.
  /// Finally, the Response.End method will be called automatically.(Except you call Response.End(),
  /// Response.Flush(), Response.Close() manually), it will twist the content written here.
  /// We suggest calling Response.End and Response.Close manually after you write Response.
  /// </example>
  internal class FieldTypeConverter : MemoryStream
  {
    /// <summary>
    /// We needs the base output Stream.
    /// </summary>
    Stream outputStream;

    /// <summary>
    /// We need to store all the Filter Content to a new Stream.
    /// </summary>
    protected MemoryStream ContentStream;

    /// <summary>
    /// Initializes a new instance of the <see cref="FieldTypeConverter"/> class.
    /// </summary>
    /// <param name="output">The output.</param>
    public FieldTypeConverter(Stream output)
    {
      // Bytes are still forwarded here, so the client receives the original reply unless Resolve
      // returns text.
      outputStream = output;
      ContentStream = new MemoryStream();
    }

    /// <summary>
    /// Writes a sequence of bytes to the current memory stream and advances the current position within this memory stream by the number of bytes written.
    /// </summary>
    /// <param name="buffer">The buffer.</param>
    /// <param name="offset">The offset.</param>
    /// <param name="count">The count.</param>
    public override void Write(byte[] buffer, int offset, int count)
    {
      // Each write goes to three places: straight through to the next filter, into ContentStream
      // for Resolve, and into this stream's own buffer.
      this.outputStream.Write(buffer, offset, count);
      this.ContentStream.Write(buffer, offset, count);
      base.Write(buffer, offset, count);
    }
    
    internal virtual string Resolve(HttpApplication context)
    {
      // An empty capture yields null, and the caller then leaves the response unchanged.
      if (ContentStream.Length > 0)
      {
        string userAgent = context.Request.Headers["User-Agent"];
        StreamReader reader = new StreamReader(ContentStream);
        StringBuilder strbuilder = new StringBuilder((int)ContentStream.Length);
        reader.BaseStream.Position = 0;
        // Reading continues to the end of the content, and each line keeps a line break.
        string line = reader.ReadLine();

        while (line != null)
        {
          StringBuilder newLine = new StringBuilder(line);
          if (ProjectGlobal.IsDiscussionDataAdapterFeatureActivated)
          {
            // Discussion columns are relabelled as Note, so the client treats them as plain text.
            newLine = newLine.Replace("Type=\"Rentanor.SharePoint.DiscussionColumn.DiscussionColumn\"", "Type=\"Note\"");
          }
          strbuilder.Append(newLine).AppendLine();
          line = reader.ReadLine();
        }

        return strbuilder.ToString();
      }

      return null;
    }
  }
}
