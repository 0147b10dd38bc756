// A request and its response as plain data, handed between the listener's domain and the web application's domain.
using System;
using System.Collections.Generic;

namespace ElriFen.Host
{
    /// <summary>
    /// Serializable so that an instance can be marshalled by value between the two application
    /// domains.
    /// </summary>
    [Serializable]
    public class RequestData
    {
        public string Verb;
        public string Path;
        public string Query;
        public string RawUrl;
        public string RemoteAddress;
        public int RemotePort;
        public string LocalAddress;
        public int LocalPort;
        public string ServerName;
        /// <summary>
        /// Each entry is a two-element array holding a name and a value. Repeated names stay as
        /// separate entries.
        /// </summary>
        public List<string[]> Headers = new List<string[]>();
        public byte[] Body;

        /// <summary>
        /// Matches names case-insensitively and returns the first matching entry's value. Returns
        /// null when no header of that name exists.
        /// </summary>
        public string Header(string name)
        {
            foreach (string[] header in Headers)
            {
                if (string.Equals(header[0], name, StringComparison.OrdinalIgnoreCase))
                    return header[1];
            }
            return null;
        }
    }

    [Serializable]
    public class ResponseData
    {
        public int Status = 200;
        public string StatusDescription;
        public List<string[]> Headers = new List<string[]>();
        public byte[] Body;
    }
}
