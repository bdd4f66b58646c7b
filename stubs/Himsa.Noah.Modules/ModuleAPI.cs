// Stand-in for HIMSA's Noah module API: the module's connection to Noah, which answers from NoahHost.
namespace Himsa.Noah.Modules
{
    using System;

    public class ModuleAPI : IDisposable
    {
        public EventPublisher EventPublisher { get; } = new EventPublisher();

        public Patient CurrentPatient => NoahHost.CurrentPatient;

        public User CurrentUser { get; } = new User();

        public Session CurrentSession => NoahHost.CurrentSession;

        public ConnectRes Connect(int moduleId, ICallbackHandler callbackHandler, bool showSplash, bool allowSwitchPatient)
        {
            return NoahHost.Connect(this, moduleId, callbackHandler);
        }

        public LaunchInfo GetLaunchInfo()
        {
            return NoahHost.LaunchInfo ?? new LaunchInfo();
        }

        public SwitchPatientRes SetPatientByInfo(int[] patientInfo, out int disease, out int patientId)
        {
            disease = 0;
            patientId = 0;

            if (NoahHost.SelectedPatient == null)
            {
                return SwitchPatientRes.ECancelled;
            }

            NoahHost.CurrentPatient = NoahHost.SelectedPatient;
            return SwitchPatientRes.EOK;
        }

        public void Disconnect()
        {
            NoahHost.Disconnect(this);
        }

        public void Dispose()
        {
            this.Disconnect();
        }
    }

    public class EventPublisher
    {
        public event EventHandler Notify;

        internal void Raise(NotifyEventArgs e)
        {
            this.Notify?.Invoke(this, e);
        }
    }

    public class NotifyEventArgs : EventArgs
    {
        public NotificationType Notification { get; }

        public NotifyEventArgs(NotificationType notification)
        {
            this.Notification = notification;
        }
    }

    public class User
    {
        public byte[] GetSetupData()
        {
            return NoahHost.UserSetupData;
        }

        public void SetSetupData(byte[] data)
        {
            NoahHost.UserSetupData = data;
        }
    }

    public class Session
    {
        public ActionCollection Actions { get; } = new ActionCollection();
    }

    /// <summary>The session's actions; Noah stamps each action with its creation date as it is saved.</summary>
    public class ActionCollection : System.Collections.ObjectModel.Collection<Action>
    {
        protected override void InsertItem(int index, Action item)
        {
            item.CreateDate = DateTime.Now;
            base.InsertItem(index, item);
        }
    }

    public class LaunchInfo
    {
        public int ModuleId { get; set; }

        public Action Action { get; set; }
    }
}
