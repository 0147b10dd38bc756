using System;
using Microsoft.SharePoint;

namespace ElriFen.License
{
    /// <summary>
    /// A product whose licence 017's LicenseManager reads: its feature id, name, version and release date, and the site
    /// the licence is read through.
    /// </summary>
    public class ProductInfo
    {
        public ProductInfo(Guid id, string name, Version version, DateTime releaseDate, SPSite site)
        {
            Id = id;
            Name = name;
            Version = version;
            ReleaseDate = releaseDate;
            Site = site;
        }

        public Guid Id { get; private set; }

        public string Name { get; private set; }

        public Version Version { get; private set; }

        public DateTime ReleaseDate { get; private set; }

        public SPSite Site { get; private set; }
    }
}
