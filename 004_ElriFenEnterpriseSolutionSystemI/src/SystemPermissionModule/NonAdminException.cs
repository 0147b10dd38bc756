/*
 * Exception type for a user who is not an administrator, with no added members.
 */
using System;

namespace ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule
{
    public class NonAdminException : ApplicationException
    {
    }
}
