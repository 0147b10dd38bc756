/*
 * Signals an attempt to add a license that verifies only with the older key while the feature
 * expects current licenses; it can carry the rejected license.
 */
using ElriFen.License;

namespace ElriFen.License
{
	public class ObsoleteLicenseException : InvalidLicenseException
	{
		private FeatureLicense obsoletedLicense;
		
		public FeatureLicense ObsoletedLicense
		{
			get { return obsoletedLicense; }
			set { obsoletedLicense = value; }
		}
		#region Constructors
		public ObsoleteLicenseException() : base()
		{ }

		public ObsoleteLicenseException(FeatureLicense license) : base()
		{
            this.obsoletedLicense = license;
		}
		#endregion
	}
}
