/*
 * Runs an intercepted method call inside a Castle ActiveRecord TransactionScope. A normal return
 * votes commit, while any exception votes rollback and is thrown again to the caller. Disposing
 * the scope at the end of the using block then settles the transaction according to the vote.
 */
using System;
using AopAlliance.Aop;
using AopAlliance.Intercept;
using Castle.ActiveRecord;

namespace  ElriFen.EnterpriseSolution.BLL.Aop.Interceptor
{
    /// <summary>
    /// use ActiveRecordModel as the transaction model
    /// </summary>
    public class TransactionInterceptor:IMethodInterceptor
    {
        #region IMethodInterceptor Members

        public object Invoke(IMethodInvocation invocation)
        {
            object result = null;
            using (TransactionScope scope = new TransactionScope())
            {
                try
                {
                    result = invocation.Proceed();
                    scope.VoteCommit();
                }
                catch (Exception ex)
                {
                    scope.VoteRollBack();
                    throw ex;
                }
            }
            return result;
        }

        #endregion
    }
}
