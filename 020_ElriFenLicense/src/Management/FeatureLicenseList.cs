using System;
using System.Collections.Generic;

namespace ElriFen.License.Management
{
    /// <summary>
    /// Feature的授权集合。
    /// </summary>
    public class FeatureLicenseList : List<FeatureLicense>
    {
        /// <summary>
        /// 获取或设置FeatureID
        /// </summary>
        public Guid FeatureID { get; set; }
    }
}
