/*
 * Declares a memberless marker attribute that may be placed only on methods, as SystemLogManager
 * does.
 */
using System;

namespace  ElriFen.EnterpriseSolution.BLL.Aop.WrapAttribute
{
    [AttributeUsage(AttributeTargets.Method)]
    public class TransactionAttribute : Attribute
    {
    }
}
