// Stand-in for Microsoft.SharePoint.SPServiceContext and SPServiceContextScope, which no registry serves: the site
// whose service applications (business data, social data, managed metadata) a call uses.
using System;

namespace Microsoft.SharePoint
{
    public sealed partial class SPServiceContext
    {
        [ThreadStatic]
        private static SPServiceContext scoped;

        private SPServiceContext(SPSite site)
        {
            this.Site = site;
        }

        internal SPSite Site { get; }

        /// <summary>The context of the innermost SPServiceContextScope, else that of the request's site; null outside both.</summary>
        public static SPServiceContext Current
        {
            get
            {
                if (scoped != null)
                {
                    return scoped;
                }
                SPContext context = SPContext.Current;
                return context == null || context.Site == null ? null : new SPServiceContext(context.Site);
            }
        }

        public static SPServiceContext GetContext(SPSite site)
        {
            if (site == null)
            {
                throw new ArgumentNullException("site");
            }
            return new SPServiceContext(site);
        }

        internal static SPServiceContext Swap(SPServiceContext context)
        {
            SPServiceContext old = scoped;
            scoped = context;
            return old;
        }
    }

    /// <summary>Makes a service context the current one until it is disposed.</summary>
    public sealed partial class SPServiceContextScope : IDisposable
    {
        private readonly SPServiceContext previous;
        private bool disposed;

        public SPServiceContextScope(SPServiceContext serviceContext)
        {
            if (serviceContext == null)
            {
                throw new ArgumentNullException("serviceContext");
            }
            this.previous = SPServiceContext.Swap(serviceContext);
        }

        public void Dispose()
        {
            if (!this.disposed)
            {
                SPServiceContext.Swap(this.previous);
                this.disposed = true;
            }
        }
    }
}
