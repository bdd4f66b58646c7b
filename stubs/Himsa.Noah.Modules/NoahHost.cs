// Stand-in for HIMSA's Noah module API: Noah's own side, set and read by whoever plays Noah's part
// (the example and the tests), since Noah, the host program, can't run here.
namespace Himsa.Noah.Modules
{
    using System;

    public static class NoahHost
    {
        /// <summary>Whether Noah takes a module's connection.</summary>
        public static bool AcceptsConnection { get; set; } = true;

        public static Patient CurrentPatient { get; set; }

        /// <summary>The patient that the user picks when a module asks Noah to switch patients; null cancels the switch.</summary>
        public static Patient SelectedPatient { get; set; }

        /// <summary>The current user's setup data, as the module last stored it.</summary>
        public static byte[] UserSetupData { get; set; }

        /// <summary>The open session; null when none is open.</summary>
        public static Session CurrentSession { get; set; }

        /// <summary>What Noah launched the module for; a ModuleId of 0 when it was not launched on an action.</summary>
        public static LaunchInfo LaunchInfo { get; set; }

        /// <summary>The id that the module connected with last.</summary>
        public static int ConnectedModuleId { get; private set; }

        private static ModuleAPI connectedModule;
        private static ICallbackHandler callbackHandler;

        public static void Reset()
        {
            AcceptsConnection = true;
            CurrentPatient = SelectedPatient = null;
            UserSetupData = null;
            CurrentSession = null;
            LaunchInfo = null;
            Disconnect(connectedModule);
        }

        /// <summary>Asks the connected module whether Noah may disconnect it.</summary>
        public static bool AskAcceptToDisconnect()
        {
            return callbackHandler?.AcceptToDisconnect() ?? true;
        }

        /// <summary>Asks the connected module whether Noah may switch the current patient.</summary>
        public static bool AskCanSwitchPatient()
        {
            return callbackHandler?.CanSwitchPatient() ?? true;
        }

        /// <summary>Tells the connected module that Noah is closing and disconnects it.</summary>
        public static void SendForceDisconnect()
        {
            connectedModule?.EventPublisher.Raise(new NotifyEventArgs(NotificationType.ForceDisconnect));
        }

        internal static ConnectRes Connect(ModuleAPI module, int moduleId, ICallbackHandler handler)
        {
            if (!AcceptsConnection)
            {
                return ConnectRes.ERefused;
            }

            connectedModule = module;
            callbackHandler = handler ?? throw new ArgumentNullException(nameof(handler));
            ConnectedModuleId = moduleId;
            return ConnectRes.EOK;
        }

        internal static void Disconnect(ModuleAPI module)
        {
            if (module != null && module == connectedModule)
            {
                connectedModule = null;
                callbackHandler = null;
            }
        }
    }
}
