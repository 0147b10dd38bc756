namespace ElriFen.License
{
    /// <summary>
    /// The message display mode enumeration.
    /// </summary>
    public enum MessageDisplayMode
    {
        /// <summary>
        /// The Link = 0.
        /// </summary>
        Link,

        /// <summary>
        /// The Text = 1.
        /// </summary>
        Text
    }

    /// <summary>
    /// The feature license type enumeration.
    /// </summary>
    public enum FeatureLicenseType
    {
        /// <summary>
        /// The Invalid = 0.
        /// </summary>
        Invalid, 

        /// <summary>
        /// The Site Collection = 1.
        /// </summary>
        SiteCollection, 

        /// <summary>
        /// The Server = 2.
        /// </summary>
        Server, 

        /// <summary>
        /// The Farm = 3.
        /// </summary>
        Farm,
        
        /// <summary>
        /// The CAL = 4.
        /// </summary>
        CAL, 
        
        /// <summary>
        /// The Support = 5.
        /// </summary>
        Support,

        /// <summary>
        /// The Other = 6.
        /// </summary>
        Other ,

        /// <summary>
        /// The Farm Scale = 7.
        /// </summary>
        FarmScale,
    }

    /// <summary>
    /// The feature license category enumeration.
    /// </summary>
    public enum FeatureLicenseCategory
    {
        /// <summary>
        /// The Invalid = 0.
        /// </summary>
        Invalid, 

        /// <summary>
        /// The Trial = 1.
        /// </summary>
        Trial, 

        /// <summary>
        /// The PO = 2.
        /// </summary>
        PO, 

        /// <summary>
        /// The NFR = 3.
        /// </summary>
        NFR, 

        /// <summary>
        /// The Regular = 4.
        /// </summary>
        Regular, None, Beta
    }

    /// <summary>
    /// The feature license operation enumeration.
    /// </summary>
    public enum FeatureLicenseOperation
    {
        /// <summary>
        /// The Invalid = 0.
        /// </summary>
        Invalid, 

        /// <summary>
        /// The Add License = 1.
        /// </summary>
        AddLicense,         

        /// <summary>
        /// Replace License = 2.
        /// </summary>
        ReplaceLicense, 

        /// <summary>
        /// Remove License = 3.
        /// </summary>
        RemoveLicense, 

        /// <summary>
        /// Activation = 4.
        /// </summary>
        Activation, 

        /// <summary>
        /// Deactivation = 5.
        /// </summary>
        Deactivation, 

        /// <summary>
        /// Premium Support = 6.
        /// </summary>
        UpdatePremiumSupport,

        /// <summary>
        /// Change License Type = 7.
        /// </summary>
        ChangeLicenseType,

        /// <summary>
        /// Default = 8: a code that names no operation replaces the stored ones.
        /// </summary>
        Default,
    }
}
