// SharePoint's shared folders under every web's URL: "/sub/web/_layouts/x.aspx" and "/_layouts/15/x.aspx" are the web
// root's "/_layouts/x.aspx"; a list's view and form pages are the web root's templates for them (ListPages).
using System;
using System.Collections;
using System.Web;
using System.Web.Caching;
using System.Web.Hosting;

namespace ElriFen.Host
{
    public class SharedFolderPathProvider : VirtualPathProvider
    {
        /// <summary>
        /// The first folder found in the path wins, so a path holding two of these maps by the one
        /// listed first.
        /// </summary>
        private static readonly string[] Folders = { "/_layouts/", "/_controltemplates/", "/_vti_bin/", "/_admin/" };

        /// <summary>
        /// Example: "/sub/web/_layouts/15/x.aspx" finds "/_layouts/" and leaves "15/x.aspx";
        /// dropping "15/" gives "/_layouts/x.aspx". A path without any of these folders comes back
        /// absolute and otherwise unchanged.
        /// </summary>
        public static string Map(string virtualPath)
        {
            string path = VirtualPathUtility.ToAbsolute(virtualPath);
            foreach (string folder in Folders)
            {
                int at = path.IndexOf(folder, StringComparison.OrdinalIgnoreCase);
                if (at < 0)
                    continue;
                string rest = path.Substring(at + folder.Length);
                return folder + (rest.StartsWith("15/") ? rest.Substring(3) : rest);
            }
            return path;
        }

        /// <summary>
        /// A mapped path that exists is used as is. Otherwise ListPages.TemplateFor may supply a
        /// template path, and when it gives null the mapped path itself is returned.
        /// </summary>
        private string MapFile(string virtualPath)
        {
            string path = Map(virtualPath);
            return Previous.FileExists(path) ? path : ListPages.TemplateFor(path) ?? path;
        }

        public override bool FileExists(string virtualPath) { return Previous.FileExists(MapFile(virtualPath)); }
        public override bool DirectoryExists(string virtualDir) { return Previous.DirectoryExists(Map(virtualDir)); }
        /// <summary>
        /// The wrapper keeps the requested virtual path while its content comes from the mapped
        /// file, so ASP.NET treats the page under the URL it was asked for.
        /// </summary>
        public override VirtualFile GetFile(string virtualPath) { return new MappedFile(virtualPath, Previous.GetFile(MapFile(virtualPath))); }
        public override VirtualDirectory GetDirectory(string virtualDir) { return Previous.GetDirectory(Map(virtualDir)); }

        public override CacheDependency GetCacheDependency(string virtualPath, IEnumerable virtualPathDependencies, DateTime utcStart)
        {
            // Returning null gives ASP.NET no cache dependency for any path served through this
            // provider.
            return null;
        }

        private class MappedFile : VirtualFile
        {
            private readonly VirtualFile file;

            public MappedFile(string virtualPath, VirtualFile file) : base(virtualPath) { this.file = file; }

            public override System.IO.Stream Open() { return file.Open(); }
        }
    }
}
