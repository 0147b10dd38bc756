using System;

namespace ElriFen
{
    /// <summary>
    /// Argument checks shared by the products (the trace utilities of 007 and 029).
    /// </summary>
    public static class Validation
    {
        public static void ArgumentNotNull(object argument, string argumentName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }
    }
}
