/*
 * Maps a task of one TaskType owned by a UserProfile through UserProfileId, with PermissionCount
 * and ProcessIndex counters. UserProfile.Tasks is the other side of that link, and UserProfile
 * searches it by Type.
 */
using System;
using Castle.ActiveRecord;
using NHibernate.Criterion;
using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;

namespace ElriFen.EnterpriseSolution.DAL.Entities.TaskModule
{
    [ActiveRecord("Task")]
    public class Task : ActiveRecordBase<Task>
    {
        [PrimaryKey(PrimaryKeyType.Guid)]
        public Guid Id { get; set; }

        [Version("Version")]
        public int Version { get; set; }

        [Property("Name")]
        public string Name { get; set; }

        [Property("Type")]
        public TaskType Type { get; set; }

        [Property("PermissionCount")]
        public int PermissionCount { get; set; }

        [Property("ProcessIndex")]
        public int ProcessIndex { get; set; }

        [BelongsTo("UserProfileId")]
        public UserProfile User { get; set; }
    }
}
