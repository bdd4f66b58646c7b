/*
 * Contract for the Noah module connection: connect, read or pick the current patient, add journal
 * entries, store per-user setup data, and raise cancellable disconnect and patient-switch events.
 */
using System;

namespace Noah.Integration
{
    using System.ComponentModel;

    public interface INoahModuleService : IDisposable
    {
        bool Connected { get; }

        JournalEntry Connect();
        Patient GetCurrentPatient();
        Patient SelectCurrentPatient();
        JournalEntry CreateJournalEntryForCurrentPatient(string subject, string text);
        T GetUserData<T>();
        void SetUserData<T>(T data);

        event EventHandler NoahDisconnected;
        event CancelEventHandler NoahDisconnecting;
        event CancelEventHandler CurrentPatientChanging;
    }
}
