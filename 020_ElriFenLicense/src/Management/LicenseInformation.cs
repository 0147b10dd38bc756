namespace ElriFen.License.Management
{
    /// <summary>
    /// License信息
    /// </summary>
    public class LicenseInformation
    {
        /// <summary>
        /// License类别。
        /// </summary>
        public string LicenseType { get; set; }

        /// <summary>
        /// 验证码。
        /// </summary>
        public string Code { get; set; }
    }
}
