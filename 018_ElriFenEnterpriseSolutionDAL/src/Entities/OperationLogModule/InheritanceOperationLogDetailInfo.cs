/*
 * Persists result lines under a parent OperationLogInfo, each with a scope name, URL, result type
 * and message. The static query returns one log's lines that have a chosen result type.
 */
using System;
using Castle.ActiveRecord;
using NHibernate.Criterion;

namespace ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule
{
    [ActiveRecord("InheritanceOperationLogDetailInfo")]
    public class InheritanceOperationLogDetailInfo : ActiveRecordBase<InheritanceOperationLogDetailInfo>
    {
        [PrimaryKey(PrimaryKeyType.Guid)]
        public Guid Id { get; set; }

        /// <summary>
        /// Version is NHibernate's optimistic-lock counter, so an update from a stale copy fails
        /// instead of overwriting.
        /// </summary>
        [Version("Version")]
        public int Version { get; set; }

        [Property]
        public string ScopeName { get; set; }

        [Property]
        public string Url { get; set; }

        [Property]
        public OperationResultType ResultType { get; set; }

        [Property]
        public string Message { get; set; }

        [BelongsTo("OperationLogInfoId")]
        public OperationLogInfo OperationLogInfo { get; set; }

        /// <summary>
        /// Both conditions must hold, and no match yields an empty array. "OperationLogInfo" and
        /// "ResultType" are property paths read at run time, so renaming those properties breaks
        /// this query without a compile error.
        /// </summary>
        public static InheritanceOperationLogDetailInfo[] GetInheritanceOperationLogDetailInfos(OperationLogInfo operationLogInfo, OperationResultType operationResultType)
        {
            return ActiveRecordMediator<InheritanceOperationLogDetailInfo>
                .FindAll(
                          Restrictions.And(
                                            Restrictions.Eq("OperationLogInfo", operationLogInfo),
                                            Restrictions.Eq("ResultType", operationResultType)
                                          )
                        );
                                
        }
    }
}
