/*
 * Persists per-account result lines under a parent OperationLogInfo, each with an account, scope,
 * URL, result type and message. The static query returns one log's lines that have a chosen result
 * type.
 */
using System;
using Castle.ActiveRecord;
using NHibernate.Criterion;

namespace ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule
{
    [ActiveRecord("PermissionOperationLogDetailInfo")]
    public class PermissionOperationLogDetailInfo : ActiveRecordBase<PermissionOperationLogDetailInfo>
    {
        [PrimaryKey(PrimaryKeyType.Guid)]
        public Guid Id { get; set; }

        [Version("Version")]
        public int Version { get; set; }

        [Property]
        public string AccountName { get; set; }

        [Property]
        public string ScopeName { get; set; }

        [Property]
        public string Url { get; set; }

        [Property]
        public OperationResultType ResultType { get; set; }

        [Property]
        public string Message { get; set; }

        /// <summary>
        /// The OperationLogInfoId column holds the parent's key, so each line belongs to exactly
        /// one log.
        /// </summary>
        [BelongsTo("OperationLogInfoId")]
        public OperationLogInfo OperationLogInfo { get; set; }

        /// <summary>
        /// Matches rows whose OperationLogInfo equals the given entity and whose ResultType equals
        /// the given value. The property names are string paths resolved at run time, and no match
        /// yields an empty array.
        /// </summary>
        public static PermissionOperationLogDetailInfo[] GetPermissionOperationLogDetailInfos(OperationLogInfo operationLogInfo, OperationResultType operationResultType)
        {
            return ActiveRecordMediator<PermissionOperationLogDetailInfo>
                .FindAll(
                          Restrictions.And(
                                            Restrictions.Eq("OperationLogInfo", operationLogInfo),
                                            Restrictions.Eq("ResultType", operationResultType)
                                          )
                        );
                                
        }
    }
}
