/*
 * Maps each log entry to a row of the LogInfo table through Castle ActiveRecord, with a Guid key,
 * a creation time and a text body kept in an ntext column. Its one query reads the whole table at
 * once, newest entries first.
 */
using System;
using Castle.ActiveRecord;
using NHibernate.Criterion;

namespace ElriFen.EnterpriseSolution.DAL.Entities.LogModule
{
    /// <summary>
    /// 日志Model
    /// </summary>
    [ActiveRecord("LogInfo")]
    public class LogInfo : ActiveRecordBase<LogInfo>
    {
        #region 属性

        /// <summary>
        /// 日志编号
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Guid)]
        public Guid Id { get; set;}

        /// <summary>
        /// 日志生成时间
        /// </summary>
        [Property("Created")]
        public DateTime Created { get; set; }

        /// <summary>
        /// 日志正文
        /// </summary>
        [Property("Content", ColumnType = "StringClob", SqlType = "ntext")]
        public string Content { get; set; }

        #endregion

        #region 数据逻辑

        /// <summary>
        /// 查询所有日志数据
        /// </summary>
        /// <returns></returns>
        public static LogInfo[] GetAllLogInfos()
        {
            // The false argument makes the sort descending, so the latest Created value comes
            // first.
            return FindAll(new Order("Created", false));
        }

        #endregion
    }
}
