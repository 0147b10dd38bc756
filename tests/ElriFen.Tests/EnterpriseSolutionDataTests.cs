/*
 * Exercises the Castle ActiveRecord entities directly on the test PostgreSQL database: system-log
 * rows, operation logs with their detail and clone rows, user profiles found by SID, and tasks
 * whose updates are versioned by NHibernate. Each test opens ProductDatabase in the constructor.
 * Most tests start by deleting the table they check, so their counts and orderings see only their
 * own rows. The tests that don't delete use a fresh SID so they never collide with earlier rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.ActiveRecord;
using ElriFen.EnterpriseSolution.DAL.Entities.LogModule;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;
using ElriFen.EnterpriseSolution.DAL.Entities.TaskModule;
using NHibernate;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// 018's entities on a PostgreSQL database of the test run, used the way 017's and 027's managers use them.
    /// </summary>
    public class EnterpriseSolutionDataTests
    {
        public EnterpriseSolutionDataTests()
        {
            ProductDatabase.Open();
        }

        /// <summary>
        /// Builds content in the semicolon-delimited layout of a system-log row; after a Split on
        /// ';', index 1 is "Type-" plus the type, so type "A" gives "Type-A".
        /// </summary>
        private static string SystemLogContent(string type, string method, string exception)
        {
            return "[ElriFenStart]Time-now;Type-" + type + ";Method-" + method + ";Exception-" + exception + ";User-x[ElriFenEnd]";
        }

        [Fact]
        public void SystemLogIsWrittenReadNewestFirstAndCleared()
        {
            ActiveRecordBase<LogInfo>.DeleteAll();
            // 5000 characters check that long exception text is stored and read back whole.
            string longException = new string('e', 5000);
            // The older row is saved first, yet GetAllLogInfos must still return the newer Created
            // value first.
            var older = new LogInfo { Content = SystemLogContent("A", "First", "short"), Created = new DateTime(2024, 1, 1, 8, 0, 0) };
            older.Save();
            var newer = new LogInfo { Content = SystemLogContent("B", "Second", longException), Created = new DateTime(2024, 1, 1, 9, 30, 15) };
            newer.Save();

            LogInfo[] logs = LogInfo.GetAllLogInfos();

            // Stripping "Type-" from field 1 yields B then A, so the rows come back newest first.
            Assert.Equal(new[] { "B", "A" }, logs.Select(l => l.Content.Split(';')[1].Replace("Type-", "")));
            Assert.Equal(newer.Created, logs[0].Created);
            Assert.Equal(SystemLogContent("B", "Second", longException), logs[0].Content);
            // The Id is assigned on save, so a non-empty Guid shows the row came back with its
            // key.
            Assert.NotEqual(Guid.Empty, logs[0].Id);

            ActiveRecordBase<LogInfo>.DeleteAll();
            Assert.Empty(LogInfo.GetAllLogInfos());
        }

        [Fact]
        public void OperationLogKeepsItsDetailsAndIsPagedNewestFirst()
        {
            ActiveRecordBase<OperationLogInfo>.DeleteAll();
            var created = new DateTime(2024, 3, 1, 12, 0, 0, DateTimeKind.Utc);
            var clone = new OperationLogInfo { OperationLogType = OperationLogType.ClonePermission, Operator = "contoso\\admin", Created = created, ActionName = "Clone permissions" };
            // Both ends of the clone link are set before Save, and the read-back below expects the
            // clone row to carry the log's own Id.
            clone.CloneOperationFromUserLogInfo = new CloneOperationFromUserLogInfo { FromUser = "contoso\\alice", OperationLogInfo = clone };
            clone.Save();
            // The details are saved one by one after the log has been saved, because each detail
            // refers to its log.
            clone.OperationLogDetailInfos = new List<PermissionOperationLogDetailInfo>();
            foreach (var result in new[] { OperationResultType.Successful, OperationResultType.Failed, OperationResultType.Successful })
            {
                var detail = new PermissionOperationLogDetailInfo { AccountName = "contoso\\bob", ScopeName = "Docs", Url = "http://sp/docs", ResultType = result, Message = result.ToString(), OperationLogInfo = clone };
                clone.OperationLogDetailInfos.Add(detail);
                detail.Save();
            }
            // Two more logs, one and two hours after the clone, give three rows whose newest-first
            // order is Remove, Grant, Clone permissions.
            new OperationLogInfo { OperationLogType = OperationLogType.GrantPermission, Operator = "contoso\\admin", Created = created.AddHours(1), ActionName = "Grant" }.Save();
            new OperationLogInfo { OperationLogType = OperationLogType.RemovePermission, Operator = "contoso\\admin", Created = created.AddHours(2), ActionName = "Remove" }.Save();

            Assert.Equal(3, OperationLogInfo.GetOperationLogInfosCount());
            // Pages are counted from 1: page 1 of size 2 holds the two newest logs, and page 2
            // holds the one left over.
            Assert.Equal(new[] { "Remove", "Grant" }, OperationLogInfo.GetOperationLogInfos(1, 2).Select(l => l.ActionName));
            Assert.Equal(new[] { "Clone permissions" }, OperationLogInfo.GetOperationLogInfos(2, 2).Select(l => l.ActionName));

            OperationLogInfo read = OperationLogInfo.GetOperationLogInfo(clone.Id);
            Assert.Equal(OperationLogType.ClonePermission, read.OperationLogType);
            Assert.Equal(3, read.OperationLogDetailInfos.Count);
            Assert.Equal("contoso\\alice", read.CloneOperationFromUserLogInfo.FromUser);
            // The clone row shares its log's Id, so the two are keyed as one.
            Assert.Equal(clone.Id, read.CloneOperationFromUserLogInfo.Id);

            ActiveRecordBase<OperationLogInfo>.DeleteAll();
            Assert.Equal(0, OperationLogInfo.GetOperationLogInfosCount());
            // After DeleteAll, no Successful detail is found for the log that was read.
            Assert.Empty(PermissionOperationLogDetailInfo.GetPermissionOperationLogDetailInfos(read, OperationResultType.Successful));
        }

        [Fact]
        public void DetailsAndLogsAreFoundByTheProductsCriteria()
        {
            // A random SID keeps this profile unique, since this test deletes nothing.
            var user = new UserProfile { Name = "contoso\\carol", DisplayName = "Carol", Sid = "S-1-5-21-" + Guid.NewGuid().ToString("N") };
            user.Save();
            // The SID is placed in ActionName so the text search below can find this log by part
            // of it.
            var log = new OperationLogInfo { OperationLogType = OperationLogType.ChangeInheritance, Operator = user.Name, Created = DateTime.UtcNow, ActionName = "Break inheritance " + user.Sid };
            log.Save();
            foreach (var result in new[] { OperationResultType.Successful, OperationResultType.Warning, OperationResultType.Failed })
            {
                // One detail for each result type, so filtering on Warning must return exactly one
                // scope name.
                new InheritanceOperationLogDetailInfo { ScopeName = "Web " + result, Url = "http://sp/web", ResultType = result, OperationLogInfo = log }.Save();
            }

            Assert.Equal("Carol", UserProfile.GetUserProfileBySid(user.Sid).DisplayName);
            Assert.Null(UserProfile.GetUserProfileBySid("S-1-0-missing"));
            Assert.Equal(new[] { "Web Warning" },
                InheritanceOperationLogDetailInfo.GetInheritanceOperationLogDetailInfos(log, OperationResultType.Warning).Select(d => d.ScopeName));
            // Substring(9) drops the nine characters of "S-1-5-21-" and searches by the random
            // rest, which only this log's ActionName contains.
            Assert.Equal(new[] { log.Id }, OperationLogInfo.GetOperationLogInfos(user.Sid.Substring(9)).Select(l => l.Id));
            // Other rows may exist from earlier runs, so membership is checked with Contains and
            // DoesNotContain rather than equality.
            Assert.Contains(OperationLogInfo.GetOperationLogInfos(OperationLogType.ChangeInheritance), l => l.Id == log.Id);
            Assert.DoesNotContain(OperationLogInfo.GetOperationLogInfos(OperationLogType.GrantPermission), l => l.Id == log.Id);
        }

        [Fact]
        public void StaleTaskProgressIsRefused()
        {
            var user = new UserProfile { Name = "contoso\\dave", Sid = "S-1-5-21-" + Guid.NewGuid().ToString("N") };
            user.Save();
            // SaveAndFlush writes the row at once, so the two reads below load it from the
            // database.
            new Task { Name = "Clone to dave", Type = TaskType.CloneAccountPermission, PermissionCount = 10, ProcessIndex = 1, User = user }.SaveAndFlush();

            // Two separate loads give two copies of the same row with the same version.
            Task first = UserProfile.GetUserProfileBySid(user.Sid).GetTaskByType(TaskType.CloneAccountPermission);
            Task stale = UserProfile.GetUserProfileBySid(user.Sid).GetTaskByType(TaskType.CloneAccountPermission);
            first.ProcessIndex = 5;
            // This update raises the row's version, so the second copy now holds an old one.
            first.UpdateAndFlush();
            stale.ProcessIndex = 2;

            // The stale copy's version no longer matches, so NHibernate refuses the update and the
            // row keeps ProcessIndex 5.
            Assert.Throws<StaleObjectStateException>(() => stale.UpdateAndFlush());
            Assert.Equal(5, UserProfile.GetUserProfileBySid(user.Sid).GetTaskByType(TaskType.CloneAccountPermission).ProcessIndex);

            // ClearTaskByType removes the task of that type, after which GetTaskByType returns
            // null.
            UserProfile.GetUserProfileBySid(user.Sid).ClearTaskByType(TaskType.CloneAccountPermission);
            Assert.Null(UserProfile.GetUserProfileBySid(user.Sid).GetTaskByType(TaskType.CloneAccountPermission));
        }
    }
}
