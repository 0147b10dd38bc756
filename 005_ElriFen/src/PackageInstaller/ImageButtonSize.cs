/*
 * Defines two enums: the WSS version choices and three image button sizes with explicit numeric
 * values.
 */
namespace ElriFen.PackageInstaller
{
    /// <summary>
    /// Active WSS version
    /// </summary>
    public enum WssVersion
    {
        WSS3,
        WSS4,
        WSS5,
        /// <summary>
        /// With no explicit values, WSS3 through WSS5 get 0 to 2, so Unknown gets 3.
        /// </summary>
        Unknown
    }

    public enum ImageButtonSize
    {
        Small = 104,
        Medium = 120,
        Large = 156
    }
}
