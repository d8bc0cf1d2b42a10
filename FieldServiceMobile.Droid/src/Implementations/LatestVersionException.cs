/*
 * Custom exception that can carry a message, a wrapped inner exception, or both.
 */
using System;

namespace FieldServiceMobile.Droid.Implementations
{
    class LatestVersionException : Exception
    {
        public LatestVersionException(string message) : base(message) { }
        /// <summary>
        /// The message is left empty, so details come only from the wrapped exception.
        /// </summary>
        public LatestVersionException(Exception innerException) : base("", innerException) { }
        public LatestVersionException(string message, Exception innerException) : base(message, innerException) { }
    }
}
