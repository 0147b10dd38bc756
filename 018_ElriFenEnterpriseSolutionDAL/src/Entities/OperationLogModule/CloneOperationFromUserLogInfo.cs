/*
 * Maps a row that shares its key with one OperationLogInfo and records the FromUser string for
 * that log entry.
 */
using System;
using Castle.ActiveRecord;
using NHibernate.Criterion;

namespace ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule
{
    [ActiveRecord("CloneOperationFromUserLogInfo")]
    public class CloneOperationFromUserLogInfo : ActiveRecordBase<CloneOperationFromUserLogInfo>
    {
        /// <summary>
        /// The Foreign key type copies this Id from the one-to-one OperationLogInfo, so that
        /// association must be set before saving.
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Foreign)]
        public int Id { get; set; }

        [Version("Version")]
        public int Version { get; set; }

        [Property("FromUser")]
        public string FromUser { get; set; }

        [OneToOne]
        public OperationLogInfo OperationLogInfo { get; set; }
    }
}
