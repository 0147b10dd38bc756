/*
 * Exception signalling a missing session Sid, whose Message always returns the localized
 * UIResource authentication error text.
 */
using System;
using ElriFen.EnterpriseSolution.Resources;

namespace ElriFen.EnterpriseSolution.Aop.Interceptor
{
    public class AuthenticationException:Exception
    {
        public override string Message
        {
            get
            {
                return UIResource.Authentication_ErroMessage;
            }
        }
    }
}
