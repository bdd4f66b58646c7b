/*
 * Exception for a failed Noah connection; the enum name of the connect result becomes the
 * ErrorCode.
 */
namespace Noah.Integration
{
    using Himsa.Noah.Modules;
    using System;

    public class NoahConnectionException : NoahException
    {
        internal NoahConnectionException(ConnectRes connectResult, Exception innerException)
            : base("Unable to connect to Noah.", connectResult.ToString(), innerException) { }
    }
}
