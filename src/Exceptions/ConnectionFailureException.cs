/*
 * A ContentSourceException subtype that callers can catch on its own; both constructors hand the
 * message and inner exception straight to the base.
 */
using System;

namespace MarketingMobileApp.Exceptions
{
    public class ConnectionFailureException : ContentSourceException
    {
        public ConnectionFailureException(string message) : base(message) { }

        public ConnectionFailureException(string message, Exception innerException) : base(message, innerException) { }
    }
}
