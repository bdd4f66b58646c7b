/*
 * Exception for a failed or refused patient switch; the enum name of the switch result becomes the
 * ErrorCode under a fixed message.
 */
namespace Noah.Integration
{
    using Himsa.Noah.Modules;
    using System;

    public class NoahSwitchPatientException : NoahException
    {
        internal NoahSwitchPatientException(SwitchPatientRes switchPatientResult, Exception innerException)
            : base("Unable to switch the current patient.", switchPatientResult.ToString(), innerException) { }
    }
}
