using System;
namespace Unity.Cloud
{
    /// <summary>
    /// Provides facilities to check inputs and state. This can be useful to help debug your code and the code of others.
    /// </summary>
    public static class Preconditions
    {
        /// <summary>
        /// Only string values are checked; null and non-strings pass. A string longer than length
        /// throws.
        /// </summary>
        public static void ArgumentIsLessThanOrEqualToLength(object value, int length, string argumentName)
        {
            var stringArgument = value as string;
            if (stringArgument != null)
            {
                if (stringArgument.Length > length)
                {
                    throw new ArgumentException(argumentName);
                }
            }
        }

        /// <summary>
        /// Null throws, and so does a string that is empty or all whitespace. Non-string values
        /// pass.
        /// </summary>
        public static void ArgumentNotNullOrWhitespace(object value, string argumentName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(argumentName);
            }

            var stringArgument = value as string;
            if (stringArgument != null)
            {
                var trimmed = stringArgument.Trim();
                if (trimmed == string.Empty)
                {
                    throw new ArgumentNullException(argumentName);
                }
            }
        }
    }
}
