/*
 * Wraps the Noah module API as a disposable service. The constructor wires Noah's callbacks and
 * notifications to private handlers, Connect is the only place Connected becomes true, and Dispose
 * disconnects. Journal entries travel as Noah actions tagged with a fixed data-type triple and
 * carry UTF-8 text; the service builds them on write and recognises them on launch. Per-user setup
 * data round-trips through BinaryFormatter. Noah's disconnect and patient-switch requests go to
 * subscribers of cancellable events, while a forced disconnect clears Connected and raises
 * NoahDisconnected.
 */
using Himsa.Noah.Modules;
using System;
using System.Diagnostics;
using System.Text;

namespace Noah.Integration
{
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;

    public class NoahModuleService : INoahModuleService
    {
        /// <summary>
        /// Adapter handed to Noah at connect time, routing Noah's disconnect and switch-patient
        /// queries to AcceptToDisconnect and CanSwitchPatient.
        /// </summary>
        private readonly ICallbackHandler _callbackHandler;
        private readonly ModuleAPI _moduleApi;
        private const int MANUFACTURER_ID = 207;
        private const int MODULE_ID = 1;
        /// <summary>
        /// Manufacturer ID sits in the high 16 bits and module ID in the low 16: (207 &lt;&lt; 16)
        /// | 1 = 13,565,953, because the shift binds tighter than the OR. Connect also compares it
        /// with the module ID in the launch info.
        /// </summary>
        private const int MANUFACTURER_MODULE_ID = MANUFACTURER_ID << 16 | MODULE_ID;
        /// <summary>
        /// Code, format and extension together mark a journal-entry action; BuildJournalEntryAction
        /// writes this triple and BuildJournalEntry requires all three to match.
        /// </summary>
        private const short JOURNALENTRY_DATATYPE_CODE = 256;
        private const short JOURNALENTRY_DATATYPE_FORMAT = 100;
        private const short JOURNALENTRY_DATATYPE_FORMATEXT = 0;
        private bool _disposed;

        /// <summary>
        /// True only after a Connect that returns EOK; a forced disconnect resets it, and Dispose
        /// disconnects only while it is true.
        /// </summary>
        public bool Connected { get; private set; }

        public NoahModuleService()
        {
            this._callbackHandler = new NoahCallbackHandler(this.AcceptToDisconnect, this.CanSwitchPatient);
            _moduleApi = new ModuleAPI();
            // Subscribed at construction, so forced-disconnect notifications are handled from the
            // first Connect on.
            _moduleApi.EventPublisher.Notify += this.EventPublisher_Notify;
        }

        public JournalEntry Connect()
        {
            Trace.WriteLine("Connecting to Noah...");

            var connectResult = this._moduleApi.Connect(MANUFACTURER_MODULE_ID, this._callbackHandler, false, true);
            // Assigned before the check, so a failed attempt leaves Connected false even after an
            // earlier success.
            this.Connected = connectResult == ConnectRes.EOK;

            if (!this.Connected)
            {
                Trace.TraceWarning($"Noah Connection Result - {connectResult}");
                throw new NoahConnectionException(connectResult, null);
            }

            Trace.TraceInformation($"Noah Connection Result - {connectResult}");

            JournalEntry journalEntry = null;
            var launchInfo = this._moduleApi.GetLaunchInfo();

            // The launch action is read only when Noah launched this very module; otherwise, or
            // when that action is not a journal entry, the result is null.
            if (launchInfo.ModuleId == MANUFACTURER_MODULE_ID)
            {
                journalEntry = this.BuildJournalEntry(launchInfo.Action);
                Trace.TraceInformation("Opening Journal Entry.");
            }

            Trace.WriteLine("Connecting to Noah... Complete.");

            return journalEntry;
        }

        public Patient GetCurrentPatient()
        {
            Trace.WriteLine("Get Current Noah Patient...");

            Patient patient = null;
            var nativePatient = _moduleApi.CurrentPatient;

            if (nativePatient != null)
            {
                patient = new Patient(nativePatient);
            }

            Trace.WriteLine("Get Current Noah Patient... Complete.");

            return patient;
        }

        public Patient SelectCurrentPatient()
        {
            Trace.WriteLine("Select Current Noah Patient...");

            // A null info array is passed and both out values are discarded; only the result code
            // is used.
            var result = this._moduleApi.SetPatientByInfo((int[])null, out int disease, out int pkInt);

            if (result != SwitchPatientRes.EOK)
            {
                Trace.TraceWarning($"Noah Switch Patient Result - {result}");
                throw new NoahSwitchPatientException(result, null);
            }

            Trace.TraceInformation($"Noah Switch Patient Result - {result}");
            Trace.WriteLine("Select Current Noah Patient... Complete.");

            // Read again from the API after the switch; this can still be null if Noah reports no
            // current patient.
            return this.GetCurrentPatient();
        }

        public T GetUserData<T>()
        {
            Trace.WriteLine("Get Noah User Data...");

            var data = this._moduleApi.CurrentUser.GetSetupData();

            // No stored setup data yields default(T), such as null for a reference type, and
            // returns before the completion trace.
            if (data == null)
            {
                return default(T);
            }

            T deserialized;
            var formatter = new BinaryFormatter();

            using (var stream = new MemoryStream(data))
            {
                // The cast throws InvalidCastException if the stored bytes deserialize to a type
                // other than T, such as data saved by SetUserData with a different type.
                deserialized = (T)formatter.Deserialize(stream);
            }

            Trace.WriteLine("Get Noah User Data... Complete.");

            return deserialized;
        }

        public void SetUserData<T>(T data)
        {
            Trace.WriteLine("Set Noah User Data...");

            var formatter = new BinaryFormatter();

            using (var stream = new MemoryStream())
            {
                // The whole object graph is serialized, so T and everything it references must be
                // serializable, or the call throws before anything is stored.
                formatter.Serialize(stream, data);
                this._moduleApi.CurrentUser.SetSetupData(stream.ToArray());
            }

            Trace.WriteLine("Set Noah User Data... Complete.");
        }

        public JournalEntry CreateJournalEntryForCurrentPatient(string subject, string text)
        {
            Trace.WriteLine("Create Patient Journal Entry...");

            JournalEntry journalEntry = null;

            // Without a session nothing is written and null is returned; a blank subject or text
            // throws ArgumentException from JournalEntry before the action is added.
            if (_moduleApi.CurrentSession != null)
            {
                // Local time from DateTime.Now; BuildJournalEntryAction also copies this value
                // into the action's ActionGroup.
                journalEntry = new JournalEntry(subject, text, DateTime.Now);
                var action = this.BuildJournalEntryAction(journalEntry);
                _moduleApi.CurrentSession.Actions.Add(action);
            }

            Trace.WriteLine("Create Patient Journal Entry... Complete.");

            return journalEntry;
        }

        private JournalEntry BuildJournalEntry(Himsa.Noah.Modules.Action action)
        {
            Trace.WriteLine("Build Journal Entry...");

            // A null action or any mismatch in the triple is logged as not a journal entry and
            // gives null rather than an error.
            var isJournalEntry = action != null
                && action.DataType.Code == JOURNALENTRY_DATATYPE_CODE
                && action.DataType.Format == JOURNALENTRY_DATATYPE_FORMAT
                && action.DataType.FormatExt == JOURNALENTRY_DATATYPE_FORMATEXT;

            JournalEntry journalEntry = null;

            if (isJournalEntry)
            {
                var createdDate = action.CreateDate;
                var subject = action.Description;
                // Public data is decoded as UTF-8, matching how BuildJournalEntryAction encodes
                // it; a blank description or body makes the JournalEntry constructor throw.
                var text = Encoding.UTF8.GetString(action.GetPublicData());

                journalEntry = new JournalEntry(subject, text, createdDate);
            }
            else
            {
                Trace.TraceWarning("Noah Action Is Not A Journal Entry.");
            }

            Trace.WriteLine("Build Journal Entry... Complete.");

            return journalEntry;
        }

        private Himsa.Noah.Modules.Action BuildJournalEntryAction(JournalEntry journalEntry)
        {
            Trace.WriteLine("Build Journal Entry Noah Action...");

            Himsa.Noah.Modules.Action result = null;

            if (journalEntry != null)
            {
                result = new Himsa.Noah.Modules.Action
                {
                    ActionGroup = journalEntry.CreatedDate,
                    Description = journalEntry.Subject,
                    DataType = new DataType
                    {
                        Code = JOURNALENTRY_DATATYPE_CODE,
                        Format = JOURNALENTRY_DATATYPE_FORMAT,
                        FormatExt = JOURNALENTRY_DATATYPE_FORMATEXT
                    }
                };

                result.SetPublicData(Encoding.UTF8.GetBytes(journalEntry.Text));
            }

            Trace.WriteLine("Build Journal Entry Noah Action... Complete.");

            return result;
        }

        public event EventHandler NoahDisconnected;

        private void EventPublisher_Notify(object sender, EventArgs e)
        {
            // Event args that are not NotifyEventArgs, or a null notification, fall back to
            // AccBase, so only a real ForceDisconnect acts.
            var notification = (e as NotifyEventArgs)?.Notification ?? NotificationType.AccBase;
            if (notification == NotificationType.ForceDisconnect)
            {
                Trace.TraceWarning("Noah Force Disconnect Notification.");
                // Disconnect runs before Connected is cleared and NoahDisconnected is raised, so
                // handlers find the service already disconnected.
                this._moduleApi.Disconnect();
                this.Connected = false;
                this.NoahDisconnected?.Invoke(this, EventArgs.Empty);
            }
        }

        public event CancelEventHandler NoahDisconnecting;

        public event CancelEventHandler CurrentPatientChanging;

        private bool CanSwitchPatient()
        {
            Trace.TraceInformation("Noah Switch Patient Requested.");

            // Handlers run one at a time from the invocation list and share one CancelEventArgs;
            // the loop stops at the first that sets Cancel. With no subscribers the switch is
            // allowed.
            var invocationList = this.CurrentPatientChanging?.GetInvocationList();

            if (invocationList != null)
            {
                var e = new CancelEventArgs();

                foreach (CancelEventHandler handler in invocationList)
                {
                    handler(this, e);
                    if (e.Cancel)
                    {
                        break;
                    }
                }

                Trace.TraceInformation($"Noah Switch Patient {(e.Cancel ? "Denied" : "Allowed")}.");
                return !e.Cancel;
            }

            return true;
        }

        private bool AcceptToDisconnect()
        {
            Trace.TraceInformation("Noah Module Disconnect Requested.");

            // Same pattern as CanSwitchPatient: the first handler that cancels ends the loop and
            // denies the disconnect, and no subscribers means it is accepted.
            var invocationList = this.NoahDisconnecting?.GetInvocationList();

            if (invocationList != null)
            {
                var e = new CancelEventArgs();
                
                foreach (CancelEventHandler handler in invocationList)
                {
                    handler(this, e);
                    if (e.Cancel)
                    {
                        break;
                    }
                }

                Trace.TraceInformation($"Noah Module Disconnect {(e.Cancel ? "Denied" : "Allowed")}.");
                return !e.Cancel;
            }

            return true;
        }

        private class NoahCallbackHandler : ICallbackHandler
        {
            private readonly Func<bool> acceptToDisconnectFunc;
            private readonly Func<bool> canSwitchPatientFunc;

            public NoahCallbackHandler(Func<bool> acceptToDisconnectFunc, Func<bool> canSwitchPatientFunc)
            {
                // Both delegates are required; the service constructor passes its own private
                // methods.
                this.acceptToDisconnectFunc = acceptToDisconnectFunc ?? throw new ArgumentNullException(nameof(acceptToDisconnectFunc));
                this.canSwitchPatientFunc = canSwitchPatientFunc ?? throw new ArgumentNullException(nameof(canSwitchPatientFunc));
            }

            public bool AcceptToDisconnect()
            {
                return this.acceptToDisconnectFunc();
            }

            public bool CanSwitchPatient()
            {
                return this.canSwitchPatientFunc();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    // Disconnects only while Connected is true, then disposes the module API; with
                    // disposing false only the flag is set, and the flag makes repeat calls do
                    // nothing.
                    if (Connected)
                    {
                        this._moduleApi?.Disconnect();
                    }

                    this._moduleApi?.Dispose();
                }

                this._disposed = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }
    }
}
