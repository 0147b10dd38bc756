/*
 * Maps a user by name, display name and Sid, together with its access control lists and tasks.
 * Static lookups find a profile by Sid, Guid or name, or list all profiles. The instance methods
 * treat each task type as held by at most one task: GetTaskByType finds that task, and
 * ClearTaskByType deletes whatever GetTaskByType returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.ActiveRecord;
using NHibernate.Criterion;
using ElriFen.EnterpriseSolution.DAL.Entities.TaskModule;

namespace ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule
{
    [ActiveRecord("UserProfile")]
    public class UserProfile : ActiveRecordBase<UserProfile>
    {
        [PrimaryKey(PrimaryKeyType.Guid)]
        public Guid Id { get; set; }

        [Version("Version")]
        public int Version { get; set; }

        [Property("Name")]
        public string Name { get; set; }

        [Property("DisplayName")]
        public string DisplayName { get; set; }

        [Property("Sid")]
        public string Sid { get; set; }

        [Property("Token")]
        public string Token { get; set; }

        [Property("IsDefaultAdmin")]
        public bool IsDefaultAdmin { get; set; }

        [HasMany(typeof(AccessControlList))]
        public IList<AccessControlList> AccessControlLists { get; set; }

        [HasMany(typeof(Task))]
        public IList<Task> Tasks { get; set; }

        public static UserProfile GetUserProfileBySid(string sid)
        {
            // Returns null when no profile has this Sid.
            return UserProfile.FindOne(
                                        Restrictions.Eq("Sid", sid)
                                      );
        }

        public static UserProfile[] GetAllUserProfiles()
        {
            // The true flag sorts ascending by Name.
            return UserProfile.FindAll(
                                       new Order("Name", true)
                                       );
        }

        public static UserProfile GetUserProfileById(Guid id)
        {
            return UserProfile.FindOne(Restrictions.IdEq(id));
        }

        public static UserProfile GetUserProfileByName(string name)
        {
            return UserProfile.FindOne(Restrictions.Eq("Name", name));
        }

        /// <summary>
        /// get Task of certain task type
        /// </summary>
        /// <param name="taskType"></param>
        /// <returns></returns>
        public Task GetTaskByType(TaskType taskType)
        {
            // Zero matches and several matches both give null. For example, two tasks of the same
            // Type make tasks.Count 2, so nothing is returned.
            var tasks = Tasks.Where(task => task.Type == taskType).ToList();
            if (tasks.Count != 1) return null;

            return tasks[0];
        }

        public void ClearTaskByType(TaskType taskType)
        {
            var task = GetTaskByType(taskType);
            if (task != null)
            {
                // Deletes and flushes at once, so the row is gone from the database before this
                // returns. With no match or with duplicates, nothing is deleted.
                task.DeleteAndFlush();
            }
        }
    }
}
