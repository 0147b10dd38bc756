/*
 * Maps each operation log record to a row of the OperationLogInfo table through Castle
 * ActiveRecord, with an incrementing int key and a Version column that NHibernate checks on update
 * for optimistic locking. Detail records hang off it as two inverse one-to-many collections and
 * one one-to-one, all with cascade on, so saving or deleting a record carries its details along.
 * The static methods count, page, filter by type, fetch by id and search by action name.
 */
using System;
using System.Collections.Generic;
using Castle.ActiveRecord;
using NHibernate.Criterion;

namespace ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule
{
    /// <summary>
    /// 操作日志详细Model
    /// </summary>
    [ActiveRecord("OperationLogInfo")]
    public class OperationLogInfo : ActiveRecordBase<OperationLogInfo>
    {
        #region 数据成员
        /// <summary>
        /// 操作日志类型
        /// </summary>
        OperationLogType _operationLogType;
        #endregion

        #region 属性

        /// <summary>
        /// ID
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Increment)]
        public int Id { get; set; }

        /// <summary>
        /// 版本，用于乐观锁
        /// </summary>
        [Version("Version")]
        public int Version { get; set; }

        /// <summary>
        /// 执行人
        /// </summary>
        [Property("ActionName")]
        public string ActionName { get; set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        [Property("Type")]
        public OperationLogType OperationLogType
        {
            // Mapped to the Type column; NHibernate stores an enum by its number by default, so
            // stored rows rely on OperationLogType values staying fixed.
            get
            {
                return _operationLogType;
            }
            set
            {
                _operationLogType = value;
            }
        }

        /// <summary>
        /// 操作时间
        /// </summary>
        [Property("Created")]
        public DateTime Created { get; set; }

        /// <summary>
        /// 操作人账户名，授予本次权限的账户
        /// </summary>
        [Property("Operator")]
        public String Operator { get; set; }

        /// <summary>
        /// 组操作，组织账户名称
        /// </summary>
        [Property("GroupOperationGroupName")]
        public string GroupOperationGroupName { get; set; }

        /// <summary>
        /// 操作组目标账户，从哪个账户克隆过来的
        /// </summary>
        [Property("TargetGroup")]
        public string TargetGroup { get; set; }

        /// <summary>
        /// 权限操作日志详细
        /// </summary>
        [HasMany(typeof(PermissionOperationLogDetailInfo), Inverse = true, Cascade = ManyRelationCascadeEnum.All, BatchSize = 50)]
        public IList<PermissionOperationLogDetailInfo> OperationLogDetailInfos { get; set; }

        /// <summary>
        /// 继承操作日志详细
        /// </summary>
        [HasMany(typeof(InheritanceOperationLogDetailInfo), Inverse = true, Cascade = ManyRelationCascadeEnum.All, BatchSize = 50)]
        public IList<InheritanceOperationLogDetailInfo> InheritanceLogDetailInfos { get; set; }

        /// <summary>
        /// 克隆某个账户权限到另一个账户中
        /// </summary>
        [OneToOne(MapType = typeof(CloneOperationFromUserLogInfo), Cascade = CascadeEnum.All)]
        public CloneOperationFromUserLogInfo CloneOperationFromUserLogInfo { get; set; }
        #endregion

        #region 数据逻辑
        public static int GetOperationLogInfosCount()
        {
            // Counts every row with no filter, for the caller to work out how many pages the paged
            // query below will yield.
            return Count();
        }

        public static OperationLogInfo[] GetOperationLogInfos(int pageIndex, int pageItemCount)
        {
            // pageIndex counts from 1: with pageIndex 3 and pageItemCount 20, it skips (3 - 1) *
            // 20 = 40 rows and returns up to 20, newest first.
            return SlicedFindAll((pageIndex - 1) * pageItemCount, pageItemCount, new[] { new Order("Created", false) });
        }

        public static OperationLogInfo[] GetOperationLogInfos(OperationLogType type)
        {
            // The criterion names the mapped property OperationLogType, not its Type column.
            return FindAll(Restrictions.Eq("OperationLogType", type));
        }

        public static OperationLogInfo GetOperationLogInfo(int id)
        {
            // FindFirst gives null when no row has this id.
            return FindFirst(Restrictions.IdEq(id));
        }

        public static OperationLogInfo[] GetOperationLogInfos(string actionLikeName)
        {
            // Wrapping the text in % matches any ActionName containing it, so "adm" becomes
            // "%adm%".
            return FindAll(Restrictions.Like("ActionName", string.Format("%{0}%", actionLikeName)));
        }

        #endregion
    }

}
