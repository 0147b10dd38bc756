/*
 * Script web service for registering and querying the product license. Each method checks
 * authorization only, calls the ILicenseManager inherited from BaseWebService with ProjectGlobal's
 * license parameters, and returns the result as a JSON string.
 */
#region

using System;
using System.IO;
using System.Web.Script.Serialization;
using System.Web.Services;
using ElriFen.EnterpriseSolution.Core;

#endregion

namespace ElriFen.EnterpriseSolution.Services
{
    /// <summary>
    /// Summary description for LicenseManager
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [System.Web.Script.Services.ScriptService]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class LicenseManager : BaseWebService
    {
        private JavaScriptSerializer JavaScriptSerializer { get; set; }

        public LicenseManager()
        {
            // Length and recursion limits are raised as in the other services, so large license
            // results still serialize.
            JavaScriptSerializer = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue, RecursionLimit = 100 };
        }

        /// <summary>
        /// No license check here: VerifyLicense throws while the license is invalid, which would
        /// block registering one.
        /// </summary>
        [WebMethod]
        public string RegisterLicenseFile(string serverFileName)
        {
            VerifyAuthorization();
            // serverFileName is a name inside UploadLicenseData. It is replaced by its full path,
            // and a name that resolves outside that folder, e.g. "..\a.lic", throws before the
            // license manager sees it.
            var baseFolder = Path.GetFullPath(Context.Server.MapPath("../RegisterLicenseModule/UploadLicenseData/"))
                                 .TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            serverFileName = Path.GetFullPath(Path.Combine(baseFolder, serverFileName));
            if (!serverFileName.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid file name.", "serverFileName");
            }
            // this.LicenseManager is the inherited ILicenseManager property, not this service
            // class of the same name.
            return
                JavaScriptSerializer.Serialize(this.LicenseManager.RegisterLicenseFile(
                    ProjectGlobal.LicenseParameter.ProductId, serverFileName));
        }
        [WebMethod]
        public string RegisterLicenseCode(string code)
        {
            VerifyAuthorization();
            return
                JavaScriptSerializer.Serialize(this.LicenseManager.RegisterLicenseCode(
                    ProjectGlobal.LicenseParameter.ProductId, code));
        }

        /// <summary>
        /// Reports the status even when the license is invalid, since only authorization is
        /// checked.
        /// </summary>
        [WebMethod]
        public string GetLicenseStatus()
        {
            VerifyAuthorization();
            return
                JavaScriptSerializer.Serialize(
                    this.LicenseManager.GetLicenseStatus(ProjectGlobal.LicenseParameter));
        }
    }
}
