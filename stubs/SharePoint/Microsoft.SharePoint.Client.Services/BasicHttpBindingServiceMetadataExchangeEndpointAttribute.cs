// Stand-in for Microsoft.SharePoint.Client.Services.BasicHttpBindingServiceMetadataExchangeEndpointAttribute, which no
// registry serves: marks a WCF service class of the _vti_bin folder as one that offers a metadata exchange endpoint
// beside its basic HTTP endpoint. It is a declaration read by a service host, with no behaviour of its own.
using System;

namespace Microsoft.SharePoint.Client.Services
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class BasicHttpBindingServiceMetadataExchangeEndpointAttribute : Attribute
    {
    }
}
