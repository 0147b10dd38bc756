/*
 * Checks, decodes and stores signed, encrypted product licenses for SharePoint features, keeping
 * them as strings in the farm's property bag or in a site collection's root web properties. A
 * license string is split into a key segment, a signature and a payload. The payload is verified
 * against an RSA public key, with a fallback to an older key, and is then decrypted and
 * deserialized. AddLicense runs its checks in a fixed order, reads what is already installed and
 * hands off to a per-type routine that appends or replaces entries and saves them. Lookups read
 * the farm store first and fall back to site stores only when the farm holds no Farm, CAL or
 * Server license.
 */
using ElriFen.SharePoint.Security;
using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.Globalization;
using System.IO;
using System.Data;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

using ElriFen.Common.Xml;
using ElriFen.License.Management;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Extensions;
using ElriFen.License.Resources;
using ElriFen.Common.Encrypt;

namespace ElriFen.License
{
	internal static partial class FeatureLicenseManager
	{
		#region Fields definition

		/// <summary>
		/// Prefix of the root web property that holds a site collection's licenses; the feature
		/// id's default Guid text is appended, so each feature has its own property.
		/// </summary>
		internal static readonly string ELRIFEN_SHAREPOINT_LICENSE 
			= "Rentanor_SharePoint_License_";

		/// <summary>
		/// Prefix of the farm property holding a feature's license collection, completed with the
		/// feature id in the same way.
		/// </summary>
		internal static readonly string ELRIFEN_FARM_LICENSE_KEY
			= "ElriFen_Farm_";

		internal static readonly string ELRIFEN_LICENSE_KEY
			= "ElriFen_";

		/// <summary>
		/// RSA public key in XML form that current licenses are verified against; the public
		/// DecryptLicense tries it first unless ObsoleteLicenseMode is set.
		/// </summary>
		private static readonly string RSA_PUBLIC_KEY = @"<root>
            <Modulus>1LFp7sOb/1VFfRrkNuF/4i+bw0v4Iv//KWVbF0Mx8PVQaUvfKjeK0Rm3FiwXYfXu3/ZD6JPk/EMB4I5KnKcFQFdmNuQ3YoGiSsye+4hMfceDkAFku9myouVhL2EPfq4EDrWBv5COF/mb/axKqMgR42IcagXbqUFftmxFN6/gec0=</Modulus>
            <Exponent>AQAB</Exponent>
            </root>";

		/// <summary>
		/// Older RSA public key; a license that verifies only with it is marked IsObsoleted by the
		/// public DecryptLicense.
		/// </summary>
		private static readonly string OBSOLETE_RSA_PUBLIC_KEY 
			= @"<RSAKeyValue>
            <Modulus>
                wTWCNPQlBb+UU3GlGkXKvIzmjt/tgGEZOpEM9/lAHmCLczpKkbLlvIn51urLiyQ5vJYJ3ci2G1gojzaM6jMNSrnM9f+fcfB2JDiksGP42xFggP1HWx0JBMSUbQORn9yoTYVsYlmrcplWc3pP8fDXU59mxD8cTelwk0PKppTelZ0=
            </Modulus>
            <Exponent>AQAB</Exponent>
            </RSAKeyValue>";

		/// <summary>
		/// Fixed character counts of the leading key and signature segments of a license string; a
		/// string shorter than their sum, 208, is rejected before any parsing.
		/// </summary>
		private static readonly int
			DES_KEY_LENGTH = 36, 
			SIGNATURE_LENGTH = 172;

		/// <summary>
		/// When set, only the older key is tried and the result is not flagged IsObsoleted, because
		/// that flag is set only on the fallback path.
		/// </summary>
		internal static bool ObsoleteLicenseMode = false;

		#endregion

		#region Decrypt license

		/// <summary>
		/// Decodes a license string with the key chosen by ObsoleteLicenseMode; callers get either
		/// a FeatureLicense or an exception.
		/// </summary>
		internal static FeatureLicense DecryptLicense(string encrypted)
		{
			if (FeatureLicenseManager.ObsoleteLicenseMode)
			{
				return DecryptLicense(encrypted, OBSOLETE_RSA_PUBLIC_KEY);
			}
			else
			{
				// Only a FormatException from the current key leads to the retry with the older
				// key; any other exception type passes straight out.
				try
				{
					return DecryptLicense(encrypted, RSA_PUBLIC_KEY);
				}
				catch (FormatException ex)
				{
					// A license that verifies with the older key comes back with IsObsoleted set,
					// which AddLicense then compares with the feature's UseLowVersionLicense
					// setting.
					try
					{
						FeatureLicense license = DecryptLicense(encrypted, OBSOLETE_RSA_PUBLIC_KEY);
						license.IsObsoleted = true;
						return license;
					}
					catch (Exception)
					{
						// Wraps the failure from the current key, not the one from the older key,
						// so the inner exception describes the first attempt.
						throw new FormatException(ExceptionMessageRes.InvalidFormat, ex);
					}
				}
			}
		}

		/// <summary>
		/// Splits the string at fixed offsets, verifies the signature and only then decrypts and
		/// deserializes. Example: a 300-character string gives a key from characters 0 to 35, a
		/// signature from 36 to 207 and a 92-character payload from 208 onward.
		/// </summary>
		private static FeatureLicense DecryptLicense(string encrypted, string rsaPublicKey)
		{
			if (encrypted.Length < DES_KEY_LENGTH + SIGNATURE_LENGTH)
				throw new FormatException();

			string desKey = encrypted.Substring(0, DES_KEY_LENGTH);
			string signature = encrypted.Substring(DES_KEY_LENGTH, SIGNATURE_LENGTH);
			encrypted = encrypted.Substring(DES_KEY_LENGTH + SIGNATURE_LENGTH);

			string serializedLicense;
			FeatureLicense featureLicense;

			// The signature is checked over the still-encrypted payload text, so the key segment
			// is used only after verification succeeds.
			if (RSASignature.VerifySignature(encrypted, signature,rsaPublicKey))
			{
				try
				{
					serializedLicense = TripleDESEncrypt.Decrypt(encrypted, desKey);
					featureLicense = XmlSerializerT<FeatureLicense>.Deserialize(serializedLicense);
				}
				catch (Exception ex)
				{
					// Any decryption or XML failure becomes a FormatException, which is what lets
					// the public overload fall back to the older key.
					throw new FormatException(ExceptionMessageRes.FailedToDecryptLicenseCode, ex);
				}
			}
			else
			{
				throw new FormatException(ExceptionMessageRes.FailedToVerifySignature);
			}
			return featureLicense;
		}

        #endregion

        #region License search methods

        /// <summary>
        /// Local farm -> Site's product license location (IIS security have to be set)
        /// </summary>
        private static FeatureLicenseCollection FindLicenseCollection(Guid featureId)
        {
            FeatureLicenseCollection featureLicenses = new FeatureLicenseCollection();

            // The farm collection is what the caller gets whenever its summary is a Farm, CAL or
            // Server license.
            featureLicenses = GetLicenseCollectionFromFarm(featureId);

            FeatureLicense license = featureLicenses.GetLicenseSummary();
            if (license.LicenseType == FeatureLicenseType.Farm ||
                license.LicenseType == FeatureLicenseType.CAL ||
                license.LicenseType == FeatureLicenseType.Server)
            {
                //If license exists and the location is farm, no need to search site license.
                return featureLicenses;
            }

            {
                bool foundLicense = false;
                // Sites are scanned in order under the system account, and featureLicenses is
                // overwritten by each site that is read. If no site qualifies, the caller receives
                // the last site read, or the farm collection when every site read failed.
                foreach (Guid licensedSite in GlobalEnvironment.LicensedSites)
                {
                    try
                    {
                        SecurityUtility.RunWithSystemAccountPrivileges(licensedSite,
                            delegate(SPSite privilegedSite)
                            {
                                featureLicenses = GetLicenseCollectionFromSite(privilegedSite, featureId);

                                FeatureLicense license1 = featureLicenses.GetLicenseSummary();
                                if (featureLicenses.EncryptedLicenses.Count > 0 &&
                                    license1.LicenseCategory != FeatureLicenseCategory.Trial)
                                {
                                    foundLicense = true;
                                }
                            });
                    }
                    catch { }
                    // Exceptions from a site are swallowed by the empty catch above, so the scan
                    // moves on. The first site with at least one license whose summary is not a
                    // trial ends the loop.
                    if (foundLicense)
                        break;
                }
                // StoredInSite records only whether a qualifying site license was found, not which
                // store the returned collection came from.
                featureLicenses.StoredInSite = foundLicense;
            }
            return featureLicenses;
        }

		/// <summary>
		/// Local farm -> Site's product license location (IIS security have to be set)
		/// </summary>
		private static FeatureLicenseCollection GetLicenseCollection(SPSite site, Guid featureId)
		{
			FeatureLicenseCollection featureLicenses = new FeatureLicenseCollection();

			// Uses the same farm-first rule as FindLicenseCollection, but the fallback is the
			// single site passed in rather than a scan of licensed sites.
			featureLicenses = GetLicenseCollectionFromFarm(featureId);

			FeatureLicense license = featureLicenses.GetLicenseSummary();
			if (license.LicenseType == FeatureLicenseType.Farm ||
				license.LicenseType == FeatureLicenseType.CAL ||
				license.LicenseType == FeatureLicenseType.Server)
			{
				//If license exists and the location is farm, no need to search site license.
				return featureLicenses;
			}

			featureLicenses = GetLicenseCollectionFromSite(site, featureId);
			// The result is marked StoredInSite even when the site holds no license string, so
			// callers can receive an empty collection flagged as site-stored.
			featureLicenses.StoredInSite = true;

			return featureLicenses;
		}

		internal static FeatureLicenseCollection GetLicenseCollectionFromFarm(Guid featureId)
		{
			// A missing or empty farm property yields an empty collection that carries the feature
			// id, so callers get a collection rather than null.
			string serializedLicense = SPFarm.Local.GetPropertyString(FeatureLicenseManager.ELRIFEN_FARM_LICENSE_KEY + featureId.ToString());
			if (!string.IsNullOrEmpty(serializedLicense))
			{
				return FeatureLicenseCollection.Decrypt(serializedLicense, featureId);
			}
			else
			{
				return new FeatureLicenseCollection { FeatureId = featureId };
			}
		}

		private static FeatureLicenseCollection GetLicenseCollectionFromSite(SPSite site, Guid featureId)
		{
			string key = FeatureLicenseManager.ELRIFEN_SHAREPOINT_LICENSE + featureId.ToString();

			string encrypted = string.Empty;
			// The property is read with elevated privileges inside the delegate, but decryption
			// happens afterwards; encrypted stays empty if the delegate does not assign it.
			SecurityUtility.RunWithElevatedPrivileges(site, delegate(SPSite delegateSite)
			{
				encrypted = delegateSite.RootWeb.Properties[key];
			});

			if (!string.IsNullOrEmpty(encrypted))
			{
				return FeatureLicenseCollection.Decrypt(encrypted, featureId);
			}
			else
			{
				return new FeatureLicenseCollection { FeatureId = featureId };
			}
		}

		/// <summary>
		/// Reads the root web licenses for several features in one elevated call, then decrypts
		/// each outside it. A Farm-type summary with a Regular or NFR category is copied to the
		/// farm store and kept even if it names another site. Any other collection is kept only
		/// when its summary's SiteId equals this site's ID.
		/// </summary>
		internal static List<FeatureLicenseCollection> GetLicenseCollectionsFromSite(SPSite site, IEnumerable<Guid> featureIds)
		{
			//read all license in the site with SecurityUtility.RunWithElevatedPrivileges, 
			//then call FeatureLicenseCollection.Decrypt.
			Dictionary<Guid, string> encrypteds = new Dictionary<Guid, string>();

			SecurityUtility.RunWithElevatedPrivileges(site, delegate(SPSite delegateSite)
			{
				encrypteds = GetWebEncryptedLicenses(featureIds, delegateSite.RootWeb);
			});

			List<FeatureLicenseCollection> collections = new List<FeatureLicenseCollection>();

			#region Decrypt licenses


			foreach (Guid featureId in encrypteds.Keys)
			{
				string serializedCollection = encrypteds[featureId];
				if (!string.IsNullOrEmpty(serializedCollection))
				{
					try
					{
						// A feature whose license fails to decrypt or summarize is skipped
						// silently by the empty catch below.
						FeatureLicenseCollection col = FeatureLicenseCollection.Decrypt(serializedCollection, featureId);
						FeatureLicense license = col.GetLicenseSummary();

						// FixLicenseInfo runs before the checks. A Farm license stored as Invalid,
						// with a FarmId and a positive LicenseCount, is therefore promoted to
						// Regular here and then copied to the farm.
						FixLicenseInfo(license, featureId);
						if (license.LicenseType == FeatureLicenseType.Farm)
						{
							if (license.LicenseCategory == FeatureLicenseCategory.Regular ||
							license.LicenseCategory == FeatureLicenseCategory.NFR)
							{
								col.SaveToFarm();
								collections.Add(col);
								continue;
							}
						}

						if (license.SiteId == site.ID)
						{
							collections.Add(col);
						}
					}
					catch { }
				}
			}

			#endregion


			return collections;
		}

		private static Dictionary<Guid, string> GetWebEncryptedLicenses(IEnumerable<Guid> featureIds, SPWeb web)
		{
			string serializedCollection, licenseKey;
			Dictionary<Guid, string> encrypteds = new Dictionary<Guid, string>();

			// Feature ids already collected are skipped, and empty or absent properties are left
			// out, so every returned entry holds a non-empty string.
			foreach (Guid featureId in featureIds)
			{
                if (encrypteds.ContainsKey(featureId))
                    continue;

                licenseKey = FeatureLicenseManager.ELRIFEN_SHAREPOINT_LICENSE + featureId.ToString();
				serializedCollection = web.Properties[licenseKey];
				if (!string.IsNullOrEmpty(serializedCollection))
				{
	                encrypteds.Add(featureId, serializedCollection);
				}
			}
			return encrypteds;
		}

		#endregion

		#region find license
		internal static FeatureLicense GetLicenseSummary(SPSite site, Guid featureId)
		{
			// Builds the summary for one site: farm licenses take precedence, then the site's own.
			// FixLicenseInfo then merges farm premium support and repairs the category before the
			// trial check.
			FeatureLicenseCollection collection = GetLicenseCollection(site, featureId);
			FeatureLicense license = collection.GetLicenseSummary();
			FixLicenseInfo(license, featureId);
			// A trial summary that is obsolete or site-stored is replaced by a newly constructed
			// FeatureLicense carrying whatever defaults that type has.
			if (license.IsObsoleted || license.StoredInSite)
			{
				//If all useful licenses are obsoleted, return empty
				if (license.LicenseCategory == FeatureLicenseCategory.Trial)
				{
					license = new FeatureLicense();
				}
			}
			return license;
		}

        private static FeatureLicense FindLicenseSummary(Guid featureId)
        {
            // Site-independent counterpart of GetLicenseSummary, built on the LicensedSites scan;
            // CheckLicenseType uses it to learn what is already installed.
            FeatureLicenseCollection collection = FindLicenseCollection(featureId);
            FeatureLicense license = collection.GetLicenseSummary();
            FixLicenseInfo(license, featureId);
            if (license.IsObsoleted || license.StoredInSite)
            {
                //If all useful licenses are obsoleted, return empty
                if (license.LicenseCategory == FeatureLicenseCategory.Trial)
                {
                    license = new FeatureLicense();
                }
            }
            return license;
        }

		private static void FixLicenseInfo(FeatureLicense licenseSummary, Guid featureId)
		{
			// A site collection summary borrows premium support from the farm summary when the
			// farm has it. If both have it and the farm's expiry is later, only the date is taken;
			// in every other case the farm's flag and date are copied over the site's.
			if (licenseSummary.LicenseType == FeatureLicenseType.SiteCollection)
			{
				FeatureLicenseCollection license = GetLicenseCollectionFromFarm(featureId);
				FeatureLicense farmLicense = license.GetLicenseSummary();
				if (farmLicense.HasPremiumSupport)
				{
					if (licenseSummary.HasPremiumSupport && farmLicense.PremuimSupportExpireDate > licenseSummary.PremuimSupportExpireDate)
					{
						licenseSummary.PremuimSupportExpireDate = farmLicense.PremuimSupportExpireDate;
					}
					else
					{
						licenseSummary.HasPremiumSupport = farmLicense.HasPremiumSupport;
						licenseSummary.PremuimSupportExpireDate = farmLicense.PremuimSupportExpireDate;
					}
				}

				// An Invalid category is promoted to Regular when the license names a site and
				// grants a positive count; Farm summaries follow the same rule, keyed on FarmId.
				if (licenseSummary.LicenseCategory == FeatureLicenseCategory.Invalid
					&& licenseSummary.SiteId != Guid.Empty
					&& licenseSummary.LicenseCount > 0)
				{
					licenseSummary.LicenseCategory = FeatureLicenseCategory.Regular;
				}
			}
			else if (licenseSummary.LicenseType == FeatureLicenseType.Farm
				&& licenseSummary.LicenseCategory == FeatureLicenseCategory.Invalid
				&& licenseSummary.FarmId != Guid.Empty
				&& licenseSummary.LicenseCount > 0)
			{
				licenseSummary.LicenseCategory = FeatureLicenseCategory.Regular;
			}
		}
		#endregion
		#region Validation

		private static bool IsLicenseAcceptable(FeatureLicense license, ElriFenFeature spbFeature)
		{
			bool acceptable = false;

			// A feature whose acceptable type is Invalid accepts any license; otherwise the types
			// must match, except that a trial of any type passes.
			FeatureLicenseType acceptableType = spbFeature.GetAcceptableLicenseType();
			if (acceptableType == FeatureLicenseType.Invalid)
			{
				acceptable = true;
			}
			else
			{
				acceptable = acceptableType == license.LicenseType || license.LicenseCategory == FeatureLicenseCategory.Trial;
			}

			return acceptable;
		}

		private static bool IsLicenseVersionAvailable(FeatureLicense license)
		{
			// A license with a creation date but no version number is rejected; one whose
			// CreateDate is DateTime.MinValue passes even without a version.
			if (license.CreateDate > DateTime.MinValue && String.IsNullOrEmpty(license.VersionNumber))
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		private static void CheckLicenseType(SPSite site, Guid featureId, FeatureLicense license)
		{
			FeatureLicense installedLicense = new FeatureLicense();
            try
            {
                // Compares the incoming license with the installed summary found across the farm
                // and the licensed sites; an InvalidLicenseException during that lookup is treated
                // as a default, empty summary.
                installedLicense = FindLicenseSummary(featureId); //get installed license
            }
            catch (InvalidLicenseException)
            {
                installedLicense = new FeatureLicense();
            }

			//No license installed
			if (installedLicense.LicenseCategory == FeatureLicenseCategory.Trial)
			{
				// A second trial is refused while the installed summary is itself a trial.
				if (license.LicenseCategory == FeatureLicenseCategory.Trial)
					throw new InvalidLicenseException(ExceptionMessageRes.TrialOnlyAllowOnceTime);
			}
            else if (installedLicense.LicenseType == FeatureLicenseType.Farm ||
                installedLicense.LicenseType == FeatureLicenseType.Server ||
                installedLicense.LicenseType == FeatureLicenseType.CAL ||
                installedLicense.LicenseType == FeatureLicenseType.SiteCollection)
			{
				// Support licenses skip every type check below, and Other licenses return at once,
				// so both may be added on top of any installed type.
				if (license.LicenseType != FeatureLicenseType.Support)
				{
					if (license.LicenseType == FeatureLicenseType.Other)
					{
						return;
					}

					// A trial cannot go over an installed license of these types.
					// ChangeLicenseType is the only way a non-trial license may differ in type
					// from the installed one; any other mismatch throws with both display names.
					if (license.LicenseCategory == FeatureLicenseCategory.Trial)
					{
						throw new InvalidLicenseException(ExceptionMessageRes.TrialCanNotOverrideOther);
					}
					else if (license.OpreationType == FeatureLicenseOperation.ChangeLicenseType)
					{
						return;
					}
					else if (license.LicenseType != installedLicense.LicenseType)
					{
						string oldType = GetLicenseTypeDisplayName(installedLicense.LicenseType);
						string newType = GetLicenseTypeDisplayName(license.LicenseType);

						string message = string.Format(ExceptionMessageRes.LicenseTypeCanNotChange, oldType, newType);
						throw new InvalidLicenseException(message);
					}
				}
			}
		}

		#endregion

		#region Add license
		internal static void AddLicense(SPSite contextSite, SPFeatureDefinition featureDefinition, string encrypted)
		{
			ElriFenFeature spbFeature = new ElriFenFeature(featureDefinition);

			// Checks run in this order, and each throws on failure: feature id match, version
			// presence, acceptable type, older key against UseLowVersionLicense in both
			// directions, product version for non-trials, expiry, then installed-type rules.
			FeatureLicense license = FeatureLicenseManager.DecryptLicense(encrypted);

			FeatureLicenseCollection existFeatureLicenses = null;

            if (license.FeatureId != featureDefinition.Id)
                throw new InvalidLicenseException(ExceptionMessageRes.LicenseCanNotActivateProduct);

			if (!IsLicenseVersionAvailable(license))
				throw new InvalidLicenseException(ExceptionMessageRes.InvalidLicenseVersion);

			if (!IsLicenseAcceptable(license, spbFeature))
				throw new InvalidLicenseException(string.Format(ExceptionMessageRes.LicenseTypeNotAcceptable, FeatureLicenseManager.GetLicenseTypeDisplayName(license.LicenseType)));

			// The exception carries the decoded license, so whoever catches it has the obsolete
			// license at hand.
			if (license.IsObsoleted && !spbFeature.UseLowVersionLicense())
				throw new ObsoleteLicenseException(license);

			if (!license.IsObsoleted && spbFeature.UseLowVersionLicense())
				throw new InvalidLicenseException(ExceptionMessageRes.CanOnlyUseOldLicense);

			//validate version number of licenses
			if (license.LicenseCategory != FeatureLicenseCategory.Trial && !license.IsProductVersionValid(spbFeature.ProductVersion, spbFeature.MarjorReleaseDate))
			{
				string message = string.Format(ExceptionMessageRes.LicenseVersionInvalid, license.ProductName, license.VersionNumber);
				throw new InvalidLicenseException(message);
			}

			if (!license.IsValid)
			{
				throw new InvalidLicenseException(string.Format(ExceptionMessageRes.LicenseHasExpired, license.InvalidDate.ToShortDateString()));
			}

			CheckLicenseType(contextSite, featureDefinition.Id, license);

			//get existed licenses
            try
            {
			    // Existing licenses come from the same farm-then-sites search; a lookup failure
			    // starts from an empty collection for this feature.
			    existFeatureLicenses = FindLicenseCollection(featureDefinition.Id);
            }
            catch (InvalidLicenseException)
            {
                existFeatureLicenses = new FeatureLicenseCollection();
                existFeatureLicenses.FeatureId = featureDefinition.Id;
            }

			// Duplicates are detected by exact string equality against the collection just found.
			if (existFeatureLicenses.EncryptedLicenses.Contains(encrypted))
			{
				throw new DuplicatedLicenseException();
			}

			// Only Server, CAL, Farm and SiteCollection are dispatched; every other type,
			// including Support and Other, throws here. SiteCollection ignores the found
			// collection and reads the target site's own store.
			switch (license.LicenseType)
			{
				case FeatureLicenseType.Server:
					AddServerLicense(existFeatureLicenses, license.FeatureId, encrypted);
					break;
				case FeatureLicenseType.CAL:
					AddCALLicense(existFeatureLicenses, license.FeatureId, encrypted);
					break;
				case FeatureLicenseType.Farm:
					AddFarmLicense(existFeatureLicenses, license.FeatureId, encrypted);
					break;
				case FeatureLicenseType.SiteCollection:
					AddSiteCollectionLicense(license.FeatureId, encrypted);
					break;
				default:
					throw new InvalidLicenseException(string.Format(ExceptionMessageRes.InvalidLicenseType, license.LicenseType.ToString()));
			}
		}

		private static void AddSiteCollectionLicense(Guid featureId, string encrypted)
		{
			// The license is decoded again to obtain its SiteId. The site collection it names, not
			// the caller's site, is opened with elevated privileges.
			FeatureLicense license = FeatureLicenseManager.DecryptLicense(encrypted);
			try
			{
				SecurityUtility.RunWithElevatedPrivileges(license.SiteId, delegate(SPSite privilegedSite)
				{
					FeatureLicenseCollection licenseCollection = new FeatureLicenseCollection();
					licenseCollection = GetLicenseCollectionFromSite(privilegedSite, featureId);

					// Repeats the duplicate check against that site's own store, since the
					// collection AddLicense checked may have come from the farm or from another
					// site.
					if (licenseCollection.EncryptedLicenses.Contains(encrypted))
					{
						throw new DuplicatedLicenseException();
					}

					licenseCollection.FeatureId = featureId;

					if (license.LicenseType == FeatureLicenseType.SiteCollection
						|| license.LicenseType == FeatureLicenseType.Support
						|| license.LicenseType == FeatureLicenseType.Other)
					{
						// Add and premium-support operations append. Replace, type change and
						// Default clear the stored list first, so the new license becomes the only
						// entry.
						if (license.OpreationType == FeatureLicenseOperation.AddLicense
							|| license.OpreationType == FeatureLicenseOperation.UpdatePremiumSupport)
						{
							licenseCollection.EncryptedLicenses.Add(encrypted);
						}
						else if (license.OpreationType == FeatureLicenseOperation.ReplaceLicense
							|| license.OpreationType == FeatureLicenseOperation.ChangeLicenseType
							|| license.OpreationType == FeatureLicenseOperation.Default)
						{
							licenseCollection.EncryptedLicenses.Clear();
							licenseCollection.EncryptedLicenses.Add(encrypted);
						}
						else
						{
							throw new InvalidOperationException(string.Format(ExceptionMessageRes.InvalidLicenseOperation, license.OpreationType.ToString()));
						}

						licenseCollection.SaveToSite(privilegedSite);

						// After the site save, the site's collection is also written with
						// SaveToFarm when the farm holds any trial license or when the operation
						// is a type change.
						bool foundTrialLicense = false;
						FeatureLicenseCollection farmCollection = GetLicenseCollectionFromFarm(featureId);
						List<FeatureLicense> farmLicenses = farmCollection.GetFeatureLicenses();
						foreach (FeatureLicense farmLicense in farmLicenses)
						{
							if (farmLicense.LicenseCategory == FeatureLicenseCategory.Trial)
							{
								farmCollection.EncryptedLicenses.Clear();
								foundTrialLicense = true;
								break;
							}
						}

						if (license.OpreationType == FeatureLicenseOperation.ChangeLicenseType)
						{
							farmCollection.EncryptedLicenses.Clear();
							foundTrialLicense = true;
						}

						if (foundTrialLicense)
						{
							licenseCollection.SaveToFarm();
						}
					}
					else
					{
						throw new ArgumentException("encrypted");
					}
				});
			}
            catch (FileNotFoundException ex)
			{
				// A FileNotFoundException while opening the named site is reported as a missing
				// site collection, with its id in the message.
				throw new InvalidLicenseException(string.Format(ExceptionMessageRes.SiteCollectionNotFound, license.SiteId), ex);
			}
		}

		private static void AddFarmLicense(FeatureLicenseCollection licenseCollection, Guid featureId, string encrypted)
		{
			FeatureLicense license = FeatureLicenseManager.DecryptLicense(encrypted);
			// A Farm license must name this farm's id unless it is a trial, which may be installed
			// on any farm.
			if (license.FarmId != SPFarm.Local.Id && license.LicenseCategory != FeatureLicenseCategory.Trial)
			{
				throw new InvalidLicenseException(ExceptionMessageRes.LicenseCanNotActivateOnFarm);
			}

			if (license.LicenseType == FeatureLicenseType.Farm
				|| license.LicenseType == FeatureLicenseType.Support
				|| license.LicenseType == FeatureLicenseType.Other)
			{
				if (license.OpreationType == FeatureLicenseOperation.AddLicense
					|| license.OpreationType == FeatureLicenseOperation.UpdatePremiumSupport)
				{
					licenseCollection.EncryptedLicenses.Add(encrypted);
				}
				else if (license.OpreationType == FeatureLicenseOperation.ReplaceLicense
					|| license.OpreationType == FeatureLicenseOperation.ChangeLicenseType
					|| license.OpreationType == FeatureLicenseOperation.Default)
				{
					licenseCollection.EncryptedLicenses.Clear();
					licenseCollection.EncryptedLicenses.Add(encrypted);
				}
				else
				{
					throw new InvalidOperationException(string.Format(ExceptionMessageRes.InvalidLicenseOperation, license.OpreationType.ToString()));
				}
			}
			else
			{
				throw new ArgumentException("encrypted");
			}

			// Saving comes after the type and operation checks, so a rejected license leaves the
			// stored farm licenses unchanged.
			licenseCollection.SaveToFarm();
		}

		private static void AddCALLicense(FeatureLicenseCollection licenseCollection, Guid featureId, string encrypted)
		{
			FeatureLicense license = FeatureLicenseManager.DecryptLicense(encrypted);
			// Unlike Farm licenses, CAL licenses must match this farm's id even when they are
			// trials.
			if (license.FarmId != SPFarm.Local.Id)
			{
				throw new InvalidLicenseException(ExceptionMessageRes.LicenseCanNotActivateOnFarm);
			}

			if (license.LicenseType == FeatureLicenseType.CAL
				|| license.LicenseType == FeatureLicenseType.Support
				|| license.LicenseType == FeatureLicenseType.Other)
			{
				if (license.OpreationType == FeatureLicenseOperation.AddLicense
					|| license.OpreationType == FeatureLicenseOperation.UpdatePremiumSupport)
				{
					licenseCollection.EncryptedLicenses.Add(encrypted);
				}
				else if (license.OpreationType == FeatureLicenseOperation.ReplaceLicense)
				{
					// For CAL, only ReplaceLicense clears the list; ChangeLicenseType and Default
					// throw InvalidOperationException.
					licenseCollection.EncryptedLicenses.Clear();
					licenseCollection.EncryptedLicenses.Add(encrypted);
				}
				else
				{
					throw new InvalidOperationException(string.Format(ExceptionMessageRes.InvalidLicenseOperation, license.OpreationType.ToString()));
				}
			}
			else
			{
				throw new ArgumentException("encrypted");
			}

			licenseCollection.SaveToFarm();
		}

		private static void AddServerLicense(FeatureLicenseCollection licenseCollection, Guid featureId, string encrypted)
		{
			FeatureLicense license = FeatureLicenseManager.DecryptLicense(encrypted);
			if (license.FarmId != SPFarm.Local.Id)
			{
				throw new InvalidLicenseException(ExceptionMessageRes.LicenseCanNotActivateOnFarm);
			}

			if (license.LicenseType == FeatureLicenseType.Server
				|| license.LicenseType == FeatureLicenseType.Support
				|| license.LicenseType == FeatureLicenseType.Other)
			{
				if (license.OpreationType == FeatureLicenseOperation.AddLicense
					|| license.OpreationType == FeatureLicenseOperation.UpdatePremiumSupport)
				{
					licenseCollection.EncryptedLicenses.Add(encrypted);
				}
				else if (license.OpreationType == FeatureLicenseOperation.ReplaceLicense
					|| license.OpreationType == FeatureLicenseOperation.ChangeLicenseType)
				{
					// For Server, both ReplaceLicense and ChangeLicenseType clear the list;
					// Default throws.
					licenseCollection.EncryptedLicenses.Clear();
					licenseCollection.EncryptedLicenses.Add(encrypted);
				}
				else
				{
					throw new InvalidOperationException(string.Format(ExceptionMessageRes.InvalidLicenseOperation, license.OpreationType.ToString()));
				}
			}
			else
			{
				throw new ArgumentException("encrypted");
			}

			// The active server list is recomputed against the updated licenses before saving, so
			// both are stored together.
			TryActivateServers(licenseCollection);

			licenseCollection.SaveToFarm();
		}

		private static void TryActivateServers(FeatureLicenseCollection licenseCollection)
		{
			// Rebuilds ActivedServer from the collection's summary. A server is kept or added only
			// if it is a current web front end, is listed in ServerIds, is not in
			// ExcludedServerIds, and the list's count is at most license.Amount at that point.
			List<Guid> feServers = LicenseUtilityEx.GetWebFrontEndServerIds();

			FeatureLicense license = licenseCollection.GetLicenseSummary();
			List<Guid> newActivedServerIds = new List<Guid>();
			if (licenseCollection.ActivedServer.Count > 0)
			{
				// Servers that were already active are placed first, so newly seen front ends only
				// fill the room that remains.
				foreach (Guid serverId in licenseCollection.ActivedServer)
				{
					if (!license.ExcludedServerIds.Contains(serverId)
						&& license.ServerIds.Contains(serverId)
						&& feServers.Contains(serverId)
						&& newActivedServerIds.Count <= license.Amount)
					{
						newActivedServerIds.Add(serverId);
					}
				}
			}

			foreach (Guid feServerId in feServers)
			{
				if (!licenseCollection.ActivedServer.Contains(feServerId)
					&& license.ServerIds.Contains(feServerId)
					&& !license.ExcludedServerIds.Contains(feServerId)
					&& newActivedServerIds.Count <= license.Amount)
				{
					newActivedServerIds.Add(feServerId);
				}
			}

			// The list is replaced in place, so the collection the caller saves carries the new
			// set.
			licenseCollection.ActivedServer.Clear();
			licenseCollection.ActivedServer.AddRange(newActivedServerIds);
		}
		#endregion

		#region Activate Server
		internal static void ActivateServer(Guid serverId, SPSite site, Guid featureId)
		{
			FeatureLicenseCollection licenseCollection = null;
            //get existed licenses
            try
            {
                // Adds the server id to the farm store's active list without consulting the
                // license summary or its server limits; an InvalidLicenseException while reading
                // starts an empty collection.
                licenseCollection = GetLicenseCollectionFromFarm(featureId);
            }
            catch (InvalidLicenseException)
            {
                licenseCollection = new FeatureLicenseCollection();
                licenseCollection.FeatureId = featureId;
            }

			// The Contains check keeps each server id at most once.
			if (!licenseCollection.ActivedServer.Contains(serverId))
			{
				licenseCollection.ActivedServer.Add(serverId);
			}

			licenseCollection.SaveToFarm();
		}

		internal static void DeactivateServer(Guid serverId, SPSite site, Guid featureId)
		{
			FeatureLicenseCollection licenseCollection = null;
            //get existed licenses
            try
            {
                licenseCollection = GetLicenseCollectionFromFarm(featureId);
            }
            catch (InvalidLicenseException)
            {
                licenseCollection = new FeatureLicenseCollection();
                licenseCollection.FeatureId = featureId;
            }

			// Removing an absent id changes nothing, but the collection is still saved.
			if (licenseCollection.ActivedServer.Contains(serverId))
			{
				licenseCollection.ActivedServer.Remove(serverId);
			}

			licenseCollection.SaveToFarm();
		}
		#endregion

		#region Extensions
		internal static string GetLicenseTypeDisplayName(FeatureLicenseType licenseType)
		{
			string licenseName = string.Empty;
			// The resource key is the enum name after LicenseType_, for example LicenseType_CAL
			// for FeatureLicenseType.CAL, looked up in the current UI culture. Only the four named
			// types have display names; any other type throws ArgumentException.
			string licenseKey = string.Format("LicenseType_{0}", licenseType.ToString());

			if (licenseType == FeatureLicenseType.CAL
				|| licenseType == FeatureLicenseType.Farm
				|| licenseType == FeatureLicenseType.Server
				|| licenseType == FeatureLicenseType.SiteCollection)
			{
				licenseName = LicenseCenterMainFormRes.ResourceManager.GetString(licenseKey, CultureInfo.CurrentUICulture);
			}
			else
			{
				throw new ArgumentException(string.Format("{0}, cannot find display name for the license type.", licenseType.ToString()));
			}

			return licenseName;
		}
		#endregion
	}
}
