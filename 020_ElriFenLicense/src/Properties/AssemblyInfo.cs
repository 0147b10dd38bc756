using System.Runtime.CompilerServices;

// The tests reach the licence engine's internal classes (FeatureLicenseManager, FeatureLicenseCollection) as the
// licence pages do.
[assembly: InternalsVisibleTo("ElriFen.Tests")]
