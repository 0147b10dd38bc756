using System.Web.UI;

// The licence status icons that 024's LicenseControl asks for by name (files in WebResources/, built in under their
// file names).
[assembly: WebResource("ElriFen.ListManagement.Core.Images.LIC_Valid.png", "image/png")]
[assembly: WebResource("ElriFen.ListManagement.Core.Images.LIC_Warning.png", "image/png")]
[assembly: WebResource("ElriFen.ListManagement.Core.Images.LIC_Invalid.png", "image/png")]
