/*
 * Feeds the wizard's first page with the running assembly's version and a command, created on
 * first use and then reused, that starts the privacy policy address stored in the resources
 * through the system's default handler.
 */
using RalreNo.NoahCertificationModule.Commands;
using RalreNo.NoahCertificationModule.Properties;
using System;
using System.Diagnostics;
using System.Reflection;

namespace RalreNo.NoahCertificationModule.ViewModels {
    public class GettingStartedViewModel : ViewModel {
        private ActionCommand _viewPrivacyPolicyCommand;
        /// <summary>
        /// Read again on each access, from the version in the executing assembly's metadata.
        /// </summary>
        public string VersionNumber => Assembly.GetExecutingAssembly().GetName().Version.ToString();
        public ActionCommand ViewPrivacyPolicyCommand {
            get {
                return _viewPrivacyPolicyCommand ?? (_viewPrivacyPolicyCommand = new ActionCommand(ViewPrivacyPolicy));
            }
        }
        private void ViewPrivacyPolicy() {
            Process.Start(new ProcessStartInfo(Resources.Url_SprintPrivacyPolicy));
        }
    }
}
