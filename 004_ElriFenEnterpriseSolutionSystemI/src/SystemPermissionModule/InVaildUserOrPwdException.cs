/*
 * Exception type for a user name or password that is not valid; it carries no data.
 */
using System;

namespace ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule
{
    public class InVaildUserOrPwdException : ApplicationException
    {
        public InVaildUserOrPwdException()
        {
            
        }


    }


}
