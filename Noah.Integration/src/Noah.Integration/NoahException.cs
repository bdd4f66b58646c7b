/*
 * Base exception for Noah failures, keeping a string error code alongside the message and inner
 * exception.
 */
namespace Noah.Integration
{
    using Himsa.Noah.Modules;
    using System;

    public class NoahException : Exception
    {
        public string ErrorCode { get; }

        internal NoahException(string message, string errorCode, Exception innerException) : base(message, innerException)
        {
            this.ErrorCode = errorCode;
        }
    }
}
