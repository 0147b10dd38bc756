// Stand-in for the directory server behind GarriRex.ActiveDirectory: a local XML file whose path is the setting
// ACTIVE_DIRECTORY (environment variable); no file means an empty directory. Format:
// <Directory>
//   <Domain Name="CONTOSO">
//     <User Sid="S-1-5-21-1-1001" Name="bob"> <MemberOf Sid="S-1-5-21-1-2001"/> ... </User>
//     <Group Sid="S-1-5-21-1-2001" Name="Sales"/>
//   </Domain>
// </Directory>
// A query names its domain through the operator; an operator with no domain, or one not in the file, searches all.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GarriRex.ActiveDirectory.Core
{
    internal static class Directory
    {
        internal static XElement FindBySid(IADOperator adOperator, string elementName, string sid)
        {
            if (string.IsNullOrEmpty(sid))
                return null;
            return Domains(adOperator)
                .SelectMany(domain => domain.Elements(elementName))
                .FirstOrDefault(entry => string.Equals((string)entry.Attribute("Sid"), sid, StringComparison.OrdinalIgnoreCase));
        }

        private static IEnumerable<XElement> Domains(IADOperator adOperator)
        {
            string path = Environment.GetEnvironmentVariable("ACTIVE_DIRECTORY");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return Enumerable.Empty<XElement>();
            List<XElement> domains = XDocument.Load(path).Root.Elements("Domain").ToList();
            ADOperatorInfo info = adOperator != null ? adOperator.GetOperatorInfo() : null;
            string domainName = info != null ? info.OperateDomainName : null;
            List<XElement> named = domains
                .Where(domain => string.Equals((string)domain.Attribute("Name"), domainName, StringComparison.OrdinalIgnoreCase))
                .ToList();
            return named.Count > 0 ? named : domains;
        }
    }
}
