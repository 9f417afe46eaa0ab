/*
 * Argument checks used by NotificationBroker: ThrowIfNull rejects null, and ThrowIfNullOrEmpty
 * rejects null and the empty string.
 */
using System;

namespace ZalmeVan.CommunicateToLucy
{
    /// <summary>
    /// Argument checks that throw when an argument is missing.
    /// </summary>
    public static class Preconditions
    {
        public static void ThrowIfNull(object argument)
        {
            // Both exceptions report the parameter name "argument", not the caller's parameter
            // name.
            if (argument == null)
                throw new ArgumentNullException(nameof(argument));
        }

        public static void ThrowIfNullOrEmpty(string argument)
        {
            if (argument == null)
                throw new ArgumentNullException(nameof(argument));
            if (argument.Length == 0)
                throw new ArgumentException("The value must not be empty.", nameof(argument));
        }
    }
}
