/*
 * Reports and registers product licenses on a SharePoint farm. GetLicenseInfo and GetLicenseStatus
 * both open the first site collection of the central administration web application and build an
 * ElriFen.License.LicenseInfo record for the product. They turn its dates and server amount into
 * display strings or boolean flags. RegisterLicenseFile reads a server-side file as text and
 * passes it to RegisterLicenseCode. That method adds each non-comment line as a license on the
 * first site of the first web application it finds. All four public methods carry the same four
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint;
using ElriFen.SharePoint.Aop.WrapAttribute;
using ElriFen.License;
using LicenseInfo = ElriFen.EnterpriseSolution.SystemInterface.LicenseModule.LicenseInfo;
using ElriFen.EnterpriseSolution.SystemInterface.Common;
using ElriFen.EnterpriseSolution.SystemInterface.LicenseModule;
using ElriFen.EnterpriseSolution.BLL.Resources;
using System.IO;
using ElriFen.EnterpriseSolution.BLL.ServerModule;
using ElriFen.Core.Aop.WrapAttribute;
using System.Web;

namespace ElriFen.EnterpriseSolution.BLL.LicenseModule
{
    public class LicenseManager : ILicenseManager
    {
        #region ILicenseManager Members

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public LicenseInfo GetLicenseInfo(LicenseParameter paremeter)
        {
            // Indexing Sites[0] relies on the central administration application having at least
            // one site collection; the using blocks dispose the site and web.
            using (SPSite webSite = SPWebService.AdministrationService.GetChild<SPAdministrationWebApplication>().Sites[0])
            {
                using (SPWeb web = webSite.OpenWeb())
                {
                    ServerService server = new ServerService();
                    // Every date, validity and server-amount value below is read from this record.
                    ElriFen.License.LicenseInfo native = new ElriFen.License.LicenseInfo(
                        new ElriFen.License.ProductInfo(paremeter.ProductId,paremeter.ProductName, paremeter.Version, paremeter.ReleaseDate
                        , webSite));
                    LicenseInfo info = new LicenseInfo();
                    info.IsValid = native.Valid;
                    // The "B" format gives the hyphenated GUID wrapped in braces.
                    info.FarmId = SPFarm.Local.Id.ToString("B");
                    // MinValue stands for no date and maps to the None resource, and MaxValue maps
                    // to Never. Any other value becomes a short date string in the current
                    // culture.
                    if (native.InvalidDate == DateTime.MinValue)
                    {
                        info.ExpirationDate = DomainResource.DateTime_None;
                    }
                    else if (native.InvalidDate == DateTime.MaxValue)
                    {
                        info.ExpirationDate = DomainResource.DateTime_Never;
                    }
                    else
                    {
                        info.ExpirationDate = native.InvalidDate.ToShortDateString();
                    }
                    // The server count is taken live from the farm, not from the license.
                    info.NumberOfServersInFarm = server.GetFrontEndServerCount();
                    // This object is used only for LicenseManagementMessage, which is read after
                    // its properties are set.
                    LicenseUtilityEx ex = new LicenseUtilityEx(web, paremeter.ProductId, paremeter.ProductName, paremeter.BuyUrl);
                    ex.FeatureId = paremeter.ProductId;
                    ex.ProductName = paremeter.ProductName;
                    ex.ProductVersion = paremeter.Version;
                    ex.MajorVersionReleaseDate = paremeter.ReleaseDate;
                    // The farm-wide summary for this product id supplies both the category and the
                    // license type name.
                    FeatureLicense summary = FeatureLicenseManager.GetLicenseCollectionFromFarm(paremeter.ProductId).GetLicenseSummary();
                    // A farm with no license category is reported as Trial.
                    if (summary.LicenseCategory == FeatureLicenseCategory.None)
                    {
                        info.Category = FeatureLicenseCategory.Trial.ToString();
                    }
                    else
                    {
                        info.Category = summary.LicenseCategory.ToString();
                    }
                    info.LicenseType = summary.LicenseTypeDisplayName;
                    info.Message = ex.LicenseManagementMessage;
                    info.Version = paremeter.Version;
                    // ShowMessage is false only for a valid license whose category is NFR or Beta.
                    // For example, a valid Trial gives true, and an invalid NFR also gives true.
                    if (info.IsValid)
                    {
                        if (summary.LicenseCategory == FeatureLicenseCategory.NFR || summary.LicenseCategory == FeatureLicenseCategory.Beta)
                        {
                            info.ShowMessage = false;
                        }
                        else
                        {
                            info.ShowMessage = true;
                        }
                    }
                    else
                    {
                        info.ShowMessage = true;
                    }
                    info.PurchaseLink = paremeter.BuyUrl;
                    // The premium support date uses the same three-way mapping as the expiration
                    // date.
                    if (native.PremuimSupportExpireDate == DateTime.MinValue)
                    {
                        info.PremiumSupportExpirationDate = DomainResource.DateTime_None;
                    }
                    else if (native.PremuimSupportExpireDate == DateTime.MaxValue)
                    {
                        info.PremiumSupportExpirationDate = DomainResource.DateTime_Never;
                    }
                    else
                    {
                        info.PremiumSupportExpirationDate = native.PremuimSupportExpireDate.ToShortDateString();
                    }

                    // A zero server amount is shown as the ServerAmount_None resource, while 5 is
                    // shown as "5".
                    if (native.ServerAmount != 0)
                    {
                        info.ServerAmount = native.ServerAmount.ToString();
                    }
                    else
                    {
                        info.ServerAmount = DomainResource.ServerAmount_None;
                    }
                    return info;
                }
            }
        }

        /// <summary>
        /// Reads the whole file at serverFileName, a path on the server, as text with
        /// StreamReader's default encoding detection. It then delegates to RegisterLicenseCode, so
        /// the file may hold several codes, one per line.
        /// </summary>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public LicenseRegisterResult RegisterLicenseFile(Guid featureId,string serverFileName)
        {
            string content = null;
            using (Stream reader = File.OpenRead(serverFileName))
            {
                using (StreamReader sr = new StreamReader(reader))
                {
                    content = sr.ReadToEnd();
                }
            }
            return RegisterLicenseCode(featureId, content);

        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public LicenseRegisterResult RegisterLicenseCode(Guid featureId, string code)
        {
            //avoid the form digest validation error
            HttpContext.Current.Items["FormDigestValidated"] = true;

            // Failures come back in the result rather than as exceptions, and Message holds the
            // full exception text.
            LicenseRegisterResult result = new LicenseRegisterResult();
            try
            {
                // Administration applications are listed before content ones, so the first entry
                // comes from the administration service whenever it has any.
                List<SPWebApplication> applications = GetAllWebApplications();
                SPWebApplication application = applications.Count > 0 ? applications[0] : null;
                if (application != null)
                {
                    // The text is split on CRLF or LF with empty lines dropped. For example,
                    // "A\r\n\r\n//note\nB" gives "A", "//note" and "B", and only A and B are
                    // added.
                    string[] strCodes = code.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    using (SPSite webSite = application.Sites[0])
                    {
                        foreach (string item in strCodes)
                        {
                            // Only lines that begin with "//" are skipped; a line containing "//"
                            // further along is still added.
                            if (item.IndexOf("//") != 0)
                            {
                                FeatureLicenseManager.AddLicense(webSite, item);
                            }
                        }
                    }
                    // Success is reported even when every line was a comment and nothing was
                    // added.
                    result.Success = true;
                }
                else
                {
                    // This branch is reached only when both services yielded no web applications.
                    result.Success = false;
                    result.Message = "webApplication is null.";
                }
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.ToString();
            }
            return result;
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public LicenseStatus GetLicenseStatus(LicenseParameter paremeter)
        {
            // Every flag stays at its default false unless one of the checks below sets it.
            LicenseStatus status = new LicenseStatus();
            using (SPSite webSite = SPWebService.AdministrationService.GetChild<SPAdministrationWebApplication>().Sites[0])
            {
                using (SPWeb web = webSite.OpenWeb())
                {
                    ServerService server = new ServerService();
                    ElriFen.License.LicenseInfo native = new ElriFen.License.LicenseInfo(
                        new ElriFen.License.ProductInfo(paremeter.ProductId, paremeter.ProductName,
                        paremeter.Version, paremeter.ReleaseDate, webSite));
                    // A zero server amount skips the check. With an amount of 2 and 3 front-end
                    // servers, the flag is set.
                    if (native.ServerAmount != 0 && server.GetFrontEndServerCount() > native.ServerAmount)
                    {
                        status.IsActualServerAmountOutnumber = true;
                    }
                    // Only calendar dates are compared, so the flag is set from the day after the
                    // expiry date, not on the date itself. A MinValue date is skipped, and a
                    // MaxValue date can never be exceeded.
                    if (native.PremuimSupportExpireDate != DateTime.MinValue && CovertToOnlyDate(DateTime.Now)
                        > CovertToOnlyDate(native.PremuimSupportExpireDate))
                    {
                        status.IsPremiumSupportExpirationDateExpired = true;
                    }
                    // This check follows the same rule for the product expiration date: MinValue
                    // is skipped and only a later day counts as expired.
                    if (native.InvalidDate != DateTime.MinValue && CovertToOnlyDate(DateTime.Now)
                        > CovertToOnlyDate(native.InvalidDate))
                    {
                        status.IsProductExpirationDateExpired = true;
                    }
                    return status;
                }
            }

        }

        /// <summary>
        /// Drops the time of day by formatting to the current culture's short date and parsing it
        /// back with that same culture.
        /// </summary>
        private DateTime CovertToOnlyDate(DateTime dateTime)
        {
            return Convert.ToDateTime(dateTime.ToShortDateString());
        }
        #endregion




        /// <summary>
        /// Gathers administration and then content web applications, skipping a service that is
        /// null. It returns an empty list if both are null.
        /// </summary>
        private List<SPWebApplication> GetAllWebApplications()
        {
            List<SPWebApplication> applications = new List<SPWebApplication>();
            if (SPWebService.AdministrationService != null)
            {
                foreach (SPWebApplication application in SPWebService.AdministrationService.WebApplications)
                {
                    applications.Add(application);
                }
            }
            if (SPWebService.ContentService != null)
            {
                foreach (SPWebApplication application in SPWebService.ContentService.WebApplications)
                {
                    applications.Add(application);
                }
            }
            return applications;
        }


    }
}
