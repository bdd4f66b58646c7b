/*
 * Raised when a reply reports error status. It wraps the reply's error entry and its optional
 * actualerror entry. The message joins the error text, the known error code and the inner code, so
 * callers can branch on ErrorCode and still log the raw detail.
 */
using System;

namespace PelsaVan.ThirdPartyCertification
{
    public class TpcException : Exception
    {
        private readonly TpcResponseError _error;
        private readonly TpcResponseError _internalError;

        public TpcErrorCode ErrorCode
        {
            get
            {
                // An ID outside the enum, such as 57, becomes Undefined (0) instead of an unnamed
                // enum value.
                if (!Enum.IsDefined(typeof(TpcErrorCode), _error.ErrorCode))
                    return TpcErrorCode.Undefined;

                return (TpcErrorCode)_error.ErrorCode;
            }
        }

        public int InternalErrorCode { get { return _internalError?.ErrorCode ?? 0; } }

        public override string Message
        {
            get
            {
                // For error 200 with text "Failed" and no inner error, this gives "Failed
                // (200:0)".
                return string.Format("{0} ({1}:{2})", _error.Message, (int)ErrorCode, InternalErrorCode);
            }
        }

        internal TpcException(TpcResponseError error) : this(error, null)
        {
        }

        internal TpcException(TpcResponseError error, TpcResponseError internalError = null)
        {
            // A missing error entry is rejected here; a missing inner error is allowed, and
            // InternalErrorCode then reads 0.
            _error = error ?? throw new ArgumentNullException(nameof(error));
            _internalError = internalError;
        }
    }
}
