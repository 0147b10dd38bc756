// One request handed to ASP.NET: verb, path, query, headers and posted body in; status, headers and body out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Web.Hosting;

namespace ElriFen.Host
{
    public class WorkerRequest : SimpleWorkerRequest
    {
        private readonly RequestData request;
        /// <summary>
        /// Status and headers collect here as ASP.NET sends them. Body is set only in
        /// WaitForResponse, from the output stream.
        /// </summary>
        private readonly ResponseData response = new ResponseData();
        private readonly string filePath;
        private readonly string pathInfo;
        private readonly MemoryStream output = new MemoryStream();
        /// <summary>
        /// Set by EndOfRequest and awaited by WaitForResponse; it starts unset, so waiting blocks
        /// until ASP.NET ends the request.
        /// </summary>
        private readonly ManualResetEvent ended = new ManualResetEvent(false);

        /// <summary>
        /// The base class gets the path without its leading slash and a null writer, because all
        /// output arrives through the overrides below.
        /// </summary>
        public WorkerRequest(RequestData request)
            : base(request.Path.TrimStart('/'), request.Query, TextWriter.Null)
        {
            this.request = request;
            SplitPathInfo(request.Path, out filePath, out pathInfo);
        }

        private static readonly string[] HandlerExtensions = { ".aspx", ".asmx", ".ashx", ".svc", ".axd" };

        /// <summary>"/a/b.asmx/Method" is the file "/a/b.asmx" with the path info "/Method"; folders may have dots in their names.</summary>
        private static void SplitPathInfo(string path, out string file, out string info)
        {
            string[] segments = path.Split('/');
            int length = 0;
            for (int i = 0; i < segments.Length - 1; i++)
            {
                length += segments[i].Length + (i > 0 ? 1 : 0);
                if (Array.IndexOf(HandlerExtensions, System.IO.Path.GetExtension(segments[i]).ToLowerInvariant()) >= 0)
                {
                    file = path.Substring(0, length);
                    info = path.Substring(length);
                    return;
                }
            }
            file = path;
            info = string.Empty;
        }

        /// <summary>
        /// Blocks the caller until EndOfRequest; if ASP.NET never ends the request, this call never
        /// returns.
        /// </summary>
        public ResponseData WaitForResponse()
        {
            ended.WaitOne();
            response.Body = output.ToArray();
            return response;
        }

        public override string GetHttpVerbName() { return request.Verb; }
        // HTTP/1.0, so that ASP.NET does not chunk the body: the listener frames the response itself.
        public override string GetHttpVersion() { return "HTTP/1.0"; }
        public override string GetUriPath() { return request.Path; }
        public override string GetFilePath() { return filePath; }
        public override string GetPathInfo() { return pathInfo; }
        /// <summary>
        /// Both the translated file path and any other path ASP.NET maps go through
        /// SharedFolderPathProvider.Map first, so "/sub/_layouts/x.aspx" resolves to the web root's
        /// "/_layouts/x.aspx" on disk.
        /// </summary>
        public override string GetFilePathTranslated() { return MapPath(filePath); }
        public override string MapPath(string virtualPath) { return base.MapPath(SharedFolderPathProvider.Map(virtualPath)); }
        public override string GetQueryString() { return request.Query; }
        /// <summary>
        /// The query is encoded as UTF-8.
        /// </summary>
        public override byte[] GetQueryStringRawBytes() { return Encoding.UTF8.GetBytes(request.Query); }
        public override string GetRawUrl() { return request.RawUrl; }
        public override string GetRemoteAddress() { return request.RemoteAddress; }
        public override int GetRemotePort() { return request.RemotePort; }
        public override string GetLocalAddress() { return request.LocalAddress; }
        public override int GetLocalPort() { return request.LocalPort; }
        public override string GetServerName() { return request.ServerName; }

        /// <summary>
        /// ASP.NET asks for known headers by index; the index is turned into its name and looked up
        /// case-insensitively in the request's list.
        /// </summary>
        public override string GetKnownRequestHeader(int index)
        {
            return request.Header(GetKnownRequestHeaderName(index));
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return request.Header(name);
        }

        /// <summary>
        /// Returns only the headers that ASP.NET has no known index for, so no header is reported
        /// twice.
        /// </summary>
        public override string[][] GetUnknownRequestHeaders()
        {
            return request.Headers.FindAll(header => GetKnownRequestHeaderIndex(header[0]) < 0).ToArray();
        }

        /// <summary>
        /// The whole body was read by the listener, so it is reported as fully preloaded and both
        /// ReadEntityBody overloads have nothing more to give.
        /// </summary>
        public override byte[] GetPreloadedEntityBody() { return request.Body; }
        public override int GetPreloadedEntityBodyLength() { return request.Body.Length; }
        public override int GetTotalEntityBodyLength() { return request.Body.Length; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }
        public override int ReadEntityBody(byte[] buffer, int offset, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            response.Status = statusCode;
            response.StatusDescription = statusDescription;
        }

        /// <summary>
        /// Known response headers are stored by name, so Server.Respond sees one list of name and
        /// value pairs.
        /// </summary>
        public override void SendKnownResponseHeader(int index, string value)
        {
            SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            response.Headers.Add(new[] { name, value });
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            output.Write(data, 0, length);
        }

        /// <summary>
        /// A negative length means the rest of the file from offset. Example: a 1000-byte file with
        /// offset 200 and length -1 gives a 800-byte buffer.
        /// </summary>
        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (FileStream file = File.OpenRead(filename))
            {
                file.Seek(offset, SeekOrigin.Begin);
                byte[] buffer = new byte[length < 0 ? file.Length - offset : length];
                int read = file.Read(buffer, 0, buffer.Length);
                output.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// Nothing is sent early: all output stays in memory until WaitForResponse collects it.
        /// </summary>
        public override void FlushResponse(bool finalFlush) { }

        /// <summary>
        /// Releases the thread blocked in WaitForResponse.
        /// </summary>
        public override void EndOfRequest()
        {
            ended.Set();
        }
    }
}
