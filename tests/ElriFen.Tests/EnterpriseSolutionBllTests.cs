using System;
using System.Collections.Generic;
using System.Linq;
using ElriFen.EnterpriseSolution.BLL.Log;
using ElriFen.EnterpriseSolution.BLL.LogModule;
using ElriFen.EnterpriseSolution.BLL.PeoplePickerModule;
using ElriFen.EnterpriseSolution.SystemInterface.LogModule;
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
        private readonly PermissionManagerFarm farm = new PermissionManagerFarm();

        public EnterpriseSolutionBllTests()
        {
            ProductDatabase.Open();
            AopProxyWrapper.Log = new SystemLog();
        }

        public void Dispose()
        {
            AopProxyWrapper.Log = null;
            farm.Dispose();
        }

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
            logs.ClearLogs();

            // The failure is swallowed by the proxy and written as a system log row by 017's SystemLog.
            Assert.Equal(0, AopProxyWrapper.GetProxy<IFailing>(new Failing()).Run());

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

            PeoplePickerEntry alice = Assert.Single(picker.ResolvePrincipal(farm.SiteId, "PM\\alice", PeoplePickerPrincialType.User).Entries);
            Assert.Equal("PM\\alice", alice.LoginName);
            Assert.Equal(PeoplePickerPrincialType.User, alice.PrincialType);

            PeoplePickerEntry group = Assert.Single(picker.ResolvePrincipal(farm.SiteId, "Root Members", PeoplePickerPrincialType.SharePointGroup).Entries);
            Assert.Equal(PeoplePickerPrincialType.SharePointGroup, group.PrincialType);
            Assert.Equal(5, group.PrincipalId);

            Assert.Empty(picker.ResolvePrincipal(farm.SiteId, "PM\\nobody", PeoplePickerPrincialType.All).Entries);

        }

        [Fact]
        public void TheFormsClaimServiceGivesAUsersSharePointGroupsAndEnsuresUsers()
        {
            IFormsClaimProvider service = new FormsClaimProviderServices();

            IList<PrincipalInfo> groups = service.GetGroupsFromUser(farm.SiteId, farm.RootWebId, "PM\\alice");
            Assert.Contains(groups, g => g.LoginName == "Root Members" && g.PrincipalId == 5);
            Assert.DoesNotContain(groups, g => g.LoginName == "Root Visitors");

            PrincipalInfo carol = service.EnsureUser(farm.SiteId, farm.RootWebId, "PM\\carol");
            Assert.Equal("PM\\carol", carol.LoginName);
        }
    }
}
