/*
 * Wraps a SharePoint farm feature definition and derives product information from it. The product
 * name and version are split out of the localized feature title. The free, beta, license type,
 * license version and major release date answers are read from the definition's property bag under
 * ProjectGlobal keys. Name, version string and parsed Version are filled together by
 * InitProductInfo when a getter finds its own field empty or null, and later reads return the
 * cached fields. The release date is cached the same way in its own field, while the other members
 * read the properties afresh on every call.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.SharePoint.Administration;

namespace ElriFen.License.Management
{
    /// <summary>
    /// Feature对象
    /// </summary>
    public class ElriFenFeature
    {
        /// <summary>
        /// 产品名称
        /// </summary>
        private string productName;
        /// <summary>
        /// 产品版本
        /// </summary>
        private string versionString;
        /// <summary>
        /// 产品版本
        /// </summary>
        private Version productVersion;
        /// <summary>
        /// Cached major release date; it stays DateTime.MinValue until MarjorReleaseDate is first
        /// read.
        /// </summary>
        private DateTime marjorReleaseDate;

        /// <summary>
        /// 创建ElriFenFeature实例
        /// </summary>
        /// <param name="feature">SPFeatureDefinition对象</param>
        public ElriFenFeature(SPFeatureDefinition feature)
        {
            Feature = feature;
        }

        /// <summary>
        /// 原生Feature包装
        /// </summary>
        public SPFeatureDefinition Feature { get; set; }

        /// <summary>
        /// Feature标题
        /// </summary>
        public string FeatureTitle
        {
            // Read with the current UI culture, so the name and version cached by InitProductInfo
            // come from whichever culture was active at the first read.
            get { return Feature.GetTitle(CultureInfo.CurrentUICulture); }
        }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName
        {
            get
            {
                // An empty name is not cached, so InitProductInfo runs again on every read; this
                // happens for example when the whole title matched the version pattern.
                if (string.IsNullOrEmpty(productName))
                {
                    InitProductInfo();
                }

                return productName;
            }
        }

        /// <summary>
        /// Feature描述
        /// </summary>
        public string ProductDescription
        {
            get { return Feature.GetDescription(CultureInfo.CurrentUICulture); }
        }

        /// <summary>
        /// 版本字符串
        /// </summary>
        public string VersionString
        {
            get
            {
                // Titles with no version part give an empty string here, so such features re-parse
                // the title on each read.
                if (string.IsNullOrEmpty(versionString))
                {
                    InitProductInfo();
                }

                return versionString;
            }
        }

        /// <summary>
        /// 产品版本
        /// </summary>
        public Version ProductVersion
        {
            get
            {
                // Stays null when the version string cannot be parsed, for example the Beta form
                // "Beta 2", so each read parses again.
                if (productVersion == null)
                {
                    InitProductInfo();
                }

                return productVersion;
            }
        }

        /// <summary>
        /// Fallback returned by GetMajorReleaseDate when the definition is null or has no major
        /// release date property.
        /// </summary>
        private static readonly DateTime DefaultReleaseDate = new DateTime(2010,5,12);

        public DateTime MarjorReleaseDate
        {
            get
            {
                // Both MinValue (not yet loaded) and the fallback date trigger a lookup, so a
                // feature without the property is looked up again on every read. A stored value of
                // "0" ticks gives MinValue and behaves the same way.
                if (marjorReleaseDate == DateTime.MinValue || marjorReleaseDate == DefaultReleaseDate)
                {
                    marjorReleaseDate = GetMajorReleaseDate(this.Feature);
                }
                return marjorReleaseDate;
            }
        }

        /// <summary>
        /// 判断该产品是不是免费产品
        /// </summary>
        /// <returns><c>true</c> 免费<see langword="else" /><c>false</c>.</returns>
        public bool IsFreeProduct()
        {
            // A null Feature and a missing property both give false; the comparison with FREE is
            // case-sensitive.
            if (Feature != null && Feature.Properties[ProjectGlobal.FeatureKey_LicenseVersion] != null)
            {
                var licenseVesion = Feature.Properties[ProjectGlobal.FeatureKey_LicenseVersion].Value;
                return licenseVesion == "FREE";
            }

            return false;
        }

        /// <summary>
        /// 是否为Beta版本。
        /// </summary>
        /// <returns></returns>
        public bool IsBetaVersion()
        {
            if (Feature != null && Feature.Properties[ProjectGlobal.FeatureKey_BetaVersion] != null)
            {
                var beta = Feature.Properties[ProjectGlobal.FeatureKey_BetaVersion].Value;
                // Unlike IsFreeProduct, this comparison ignores case, so TRUE and True also count.
                return beta.Equals("true", StringComparison.OrdinalIgnoreCase);
            }

            return false;
        }

        /// <summary>
        /// 获取接受的授权类型
        /// </summary>
        /// <returns>接受的授权类型.</returns>
        public FeatureLicenseType GetAcceptableLicenseType()
        {
            if (Feature.Properties[ProjectGlobal.FeatureKey_LicenseType] != null)
            {
                // Each comparison below is an exact, case-sensitive match against an enum member
                // name, so "server" or a value with spaces falls through to Invalid.
                var licenseType = Feature.Properties[ProjectGlobal.FeatureKey_LicenseType].Value;


                if (licenseType == FeatureLicenseType.Server.ToString())
                {
                    return FeatureLicenseType.Server;
                }

                if (licenseType == FeatureLicenseType.SiteCollection.ToString())
                {
                    return FeatureLicenseType.SiteCollection;
                }

                if (licenseType == FeatureLicenseType.Farm.ToString())
                {
                    return FeatureLicenseType.Farm;
                }

                if (licenseType == FeatureLicenseType.CAL.ToString())
                {
                    return FeatureLicenseType.CAL;
                }

                return FeatureLicenseType.Invalid;

            }
            // A missing property is reported the same way as an unrecognised value.
            return FeatureLicenseType.Invalid;
        }

        internal bool UseLowVersionLicense()
        {
            bool result = false;
            if (Feature.Properties[ProjectGlobal.FeatureKey_LicenseVersion] != null)
            {
                var licenseVersion = Feature.Properties[ProjectGlobal.FeatureKey_LicenseVersion].Value;
                // Only the exact strings 1.0 and 2.0 give true; any other value, such as 3.0 or 2,
                // gives false.
                result = licenseVersion == "2.0" || licenseVersion == "1.0";
            }
            else
            {
                // 没有版本信息时，使用1.0的授权方式
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Splits a title into name and version. A trailing four-part number, matched right to
        /// left, is tried first: "Report Viewer 2.1.1234.5" gives name "Report Viewer" and version
        /// " 2.1.1234.5", keeping the leading space the pattern consumed. Otherwise the text from
        /// the first "Beta" onward becomes the version, so "Viewer Beta 2" gives "Viewer " and
        /// "Beta 2". A title that starts with Beta (index 0), or has neither form, is returned
        /// whole with an empty version.
        /// </summary>
        private static void GetProductNameAndVersion(string featureTitle, out string productName, out string productVersion)
        {
            var regex = new Regex(@" *\d{1,2}\.\d{1,2}\.\d{3,4}\.\d+ *$", RegexOptions.RightToLeft);
            var m = regex.Match(featureTitle);
            if (m.Success)
            {
                productName = featureTitle.Remove(m.Index);
                productVersion = m.Value;
                return;
            }

            var index = featureTitle.IndexOf("Beta", StringComparison.OrdinalIgnoreCase);
            if (index > 0)
            {
                productName = featureTitle.Substring(0, index);
                productVersion = featureTitle.Substring(index);
                return;
            }

            productName = featureTitle;
            productVersion = string.Empty;
        }

        private static DateTime GetMajorReleaseDate(SPFeatureDefinition featureDefinition)
        {
            DateTime releaseDate = DateTime.MaxValue;
            // A null definition takes the else branch and returns the fallback date, not MaxValue.
            if (featureDefinition != null && featureDefinition.Properties[ProjectGlobal.FeatureKey_MajorReleaseDate] != null)
            {
                var releaseYearMonthDay = featureDefinition.Properties[ProjectGlobal.FeatureKey_MajorReleaseDate].Value;
                try
                {
                    // The property holds a tick count, not a formatted date. Non-numeric text,
                    // overflow or a count outside DateTime's range all end in the catch and give
                    // MaxValue.
                    var dateTimeLong = long.Parse(releaseYearMonthDay);
                    releaseDate = new DateTime(dateTimeLong);
                }
                catch
                {
                    releaseDate = DateTime.MaxValue;
                }

            }
            else
            {
                releaseDate = DefaultReleaseDate;
            }

            return releaseDate;
        }

        /// <summary>
        /// Called by the three lazy getters; it overwrites all three fields together.
        /// </summary>
        private void InitProductInfo()
        {
            string version;
            string name;
            GetProductNameAndVersion(FeatureTitle, out name, out version);
            productName = name;
            versionString = version;
            // If Version cannot parse the string, productVersion keeps its previous value (null on
            // the first call) and the error is ignored.
            try
            {
                productVersion = new Version(version);
            }
            catch
            {
            }
        }
    }
}
