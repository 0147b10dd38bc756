/*
 * Persists a detail row linked to one OperationLogInfo by the OperationLogInfoId column, holding
 * only its Guid key and optimistic-lock Version.
 */
using System;
using Castle.ActiveRecord;
using NHibernate.Criterion;

namespace ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule
{
    [ActiveRecord("GroupOperationLogDetailInfo")]
    public class GroupOperationLogDetailInfo: ActiveRecordBase<GroupOperationLogDetailInfo>
    {
        [PrimaryKey(PrimaryKeyType.Guid)]
        public Guid Id { get; set; }

        [Version("Version")]
        public int Version { get; set; }

        [BelongsTo("OperationLogInfoId")]
        public OperationLogInfo OperationLogInfo { get; set; }
    }
}
