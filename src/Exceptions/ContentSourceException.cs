using System;

namespace MarketingMobileApp.Exceptions
{
    /// <summary>
    /// The content server gave no usable answer.
    /// </summary>
    public class ContentSourceException : Exception
    {
        public ContentSourceException(string message) : base(message) { }

        public ContentSourceException(string message, Exception innerException) : base(message, innerException) { }
    }
}
