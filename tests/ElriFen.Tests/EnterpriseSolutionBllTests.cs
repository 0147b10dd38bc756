/*
 * Runs the enterprise-solution managers behind AopProxyWrapper proxies, against the test database
 * and the farm that PermissionManagerFarm sets up. The constructor opens ProductDatabase and gives
 * the wrapper a SystemLog, so a proxied call that throws is written to the log instead of raised.
 * Dispose clears that static log and disposes the farm. The tests cover the system-log round trip,
 * people-picker resolution, the forms claim service, and the licence trial before and after it
 * lapses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElriFen.EnterpriseSolution.BLL.LicenseModule;
using ElriFen.EnterpriseSolution.BLL.Log;
using ElriFen.EnterpriseSolution.BLL.LogModule;
using ElriFen.EnterpriseSolution.BLL.PeoplePickerModule;
using ElriFen.EnterpriseSolution.SystemInterface.LicenseModule;
using ElriFen.EnterpriseSolution.SystemInterface.LogModule;
using ElriFen.License;
using ElriFen.EnterpriseSolution.SystemInterface.PeoplePickerModule;
using ElriFen.EnterpriseSolution.Services.Contracts;
using ElriFen.EnterpriseSolution.Services.Services;
using ElriFen.PermissionTracking.Core.Aop.AopProxy;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>017's managers, proxied with 028's interceptors as AopProxyWrapper does, on a farm and a database of the test.</summary>
    public class EnterpriseSolutionBllTests : IDisposable
    {
        /// <summary>
        /// One farm per test instance; its SiteId and RootWebId are passed to the people picker and
        /// the claim service.
        /// </summary>
        private readonly PermissionManagerFarm farm = new PermissionManagerFarm();

        public EnterpriseSolutionBllTests()
        {
            ProductDatabase.Open();
            // AopProxyWrapper.Log is static state shared by every proxy, so it is set for each
            // test here and reset in Dispose.
            AopProxyWrapper.Log = new SystemLog();
        }

        public void Dispose()
        {
            AopProxyWrapper.Log = null;
            farm.Dispose();
        }

        /// <summary>
        /// Exists only so the proxy has an interface to wrap; its one implementation always throws,
        /// which drives the failure path.
        /// </summary>
        public interface IFailing
        {
            int Run();
        }

        public class Failing : IFailing
        {
            public int Run()
            {
                throw new InvalidOperationException("disk full");
            }
        }

        [Fact]
        public void AFailureLoggedToTheSystemLogIsReadBackAndCleared()
        {
            ISystemLog logs = AopProxyWrapper.GetProxy<ISystemLog>(new SystemLogManager());
            // Cleared first so that the Single assertion below sees only the row this test causes.
            logs.ClearLogs();

            // The failure is swallowed by the proxy and written as a system log row by 017's SystemLog.
            Assert.Equal(0, AopProxyWrapper.GetProxy<IFailing>(new Failing()).Run());

            // Type, Method and Exception are checked with Contains because each field may hold
            // more than the bare name.
            LogDTO log = Assert.Single(logs.GetAllLogs());
            Assert.Contains(typeof(Failing).FullName, log.Type);
            Assert.Contains("Run", log.Method);
            Assert.Contains("disk full", log.Exception);

            logs.ClearLogs();
            Assert.Empty(logs.GetAllLogs());
        }

        [Fact]
        public void ThePeoplePickerResolvesUsersAndSharePointGroupsOfTheSite()
        {
            IPeoplePickerManager picker = AopProxyWrapper.GetProxy<IPeoplePickerManager>(new PeoplePickerManager(new SystemLog()));

            // A user found by login name comes back as exactly one entry of type User.
            PeoplePickerEntry alice = Assert.Single(picker.ResolvePrincipal(farm.SiteId, "PM\\alice", PeoplePickerPrincialType.User).Entries);
            Assert.Equal("PM\\alice", alice.LoginName);
            Assert.Equal(PeoplePickerPrincialType.User, alice.PrincialType);

            PeoplePickerEntry group = Assert.Single(picker.ResolvePrincipal(farm.SiteId, "Root Members", PeoplePickerPrincialType.SharePointGroup).Entries);
            Assert.Equal(PeoplePickerPrincialType.SharePointGroup, group.PrincialType);
            // The id must match the one the same group has in the claim-service test below.
            Assert.Equal(5, group.PrincipalId);

            // An unknown login with the All filter gives an empty entry list, not an exception.
            Assert.Empty(picker.ResolvePrincipal(farm.SiteId, "PM\\nobody", PeoplePickerPrincialType.All).Entries);

        }

        [Fact]
        public void TheFormsClaimServiceGivesAUsersSharePointGroupsAndEnsuresUsers()
        {
            IFormsClaimProvider service = new FormsClaimProviderServices();

            // The groups come from the user's actual memberships: the members group is present and
            // the visitors group is not.
            IList<PrincipalInfo> groups = service.GetGroupsFromUser(farm.SiteId, farm.RootWebId, "PM\\alice");
            Assert.Contains(groups, g => g.LoginName == "Root Members" && g.PrincipalId == 5);
            Assert.DoesNotContain(groups, g => g.LoginName == "Root Visitors");

            // EnsureUser returns the principal under the same login name it was asked for.
            PrincipalInfo carol = service.EnsureUser(farm.SiteId, farm.RootWebId, "PM\\carol");
            Assert.Equal("PM\\carol", carol.LoginName);
        }

        [Fact]
        public void OnAFreshFarmTheLicenceIsInItsTrialAndRefusedWhenTheTrialIsOver()
        {
            ILicenseManager licence = AopProxyWrapper.GetProxy<ILicenseManager>(new LicenseManager());
            // The product's shared licence parameters; its ProductId keys the farm licence data
            // changed below.
            LicenseParameter product = ElriFen.EnterpriseSolution.Core.ProjectGlobal.LicenseParameter;

            ElriFen.EnterpriseSolution.SystemInterface.LicenseModule.LicenseInfo trial = licence.GetLicenseInfo(product);
            Assert.True(trial.IsValid);
            // On a fresh farm the trial ends 30 days from today, compared as a short date in the
            // current culture.
            Assert.Equal(DateTime.Today.AddDays(30).ToShortDateString(), trial.ExpirationDate);
            Assert.Equal(LicenseUtilityRes.TRIAL_LICENSE_PO, trial.Message);
            Assert.True(trial.ShowMessage);
            Assert.False(licence.GetLicenseStatus(product).IsProductExpirationDateExpired);

            // The trial start is moved back, as the licence engine keeps it with the farm.
            FeatureLicenseCollection farmData = FeatureLicenseManager.GetLicenseCollectionFromFarm(product.ProductId);
            // 31 days back is one day past the 30-day trial, so the next reading must report the
            // licence expired.
            farmData.ProductInstallationDate = DateTime.Today.AddDays(-31);
            // Saving writes the date into the farm, where the manager reads it on its next call.
            farmData.SaveToFarm();

            ElriFen.EnterpriseSolution.SystemInterface.LicenseModule.LicenseInfo over = licence.GetLicenseInfo(product);
            Assert.False(over.IsValid);
            Assert.Equal(string.Format(LicenseUtilityRes.TRIAL_EXPIRED, product.ProductName), over.Message);
            Assert.True(licence.GetLicenseStatus(product).IsProductExpirationDateExpired);
        }
    }
}
