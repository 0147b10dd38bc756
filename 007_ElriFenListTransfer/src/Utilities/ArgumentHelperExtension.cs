using System;

namespace ElriFen.ListTransfer.Utilities
{
    /// <summary>
    /// A class for argument validation
    /// </summary>
    public static class ArgumentHelperExtension
    {
        /// <summary>
        /// Validate the argument that can't be null or empty
        /// </summary>
        /// <param name="value">Argument to validate</param>
        /// <param name="argumentName">Argument name</param>
        /// <exception cref="System.ArgumentException"></exception>
        public static void RequireNotNullOrEmpty(this string value, string argumentName)
        {
            // Only null and the empty string are rejected, so a whitespace-only string passes. As
            // an extension method it can be called on a null string without a
            // NullReferenceException.
            if (String.IsNullOrEmpty(value))
                throw new ArgumentException("The value can't be null or empty", argumentName);
        }

        /// <summary>
        /// Validate the argument that can't be an empty GUID
        /// </summary>
        /// <param name="value">Argument to validate</param>
        /// <param name="argumentName">Argument name</param>
        /// <exception cref="System.ArgumentException"></exception>
        public static void RequireNotEmpty(this Guid value, string argumentName)
        {
            // Profile Guids start as Guid.Empty, so this rejects an ID that was never assigned.
            if (value == Guid.Empty)
                throw new ArgumentException("The value can't be empty", argumentName);
        }
    }
}
