/*
 * Starts the module by connecting to the host through NoahModuleService, and quits after an error
 * box if the connection is refused. It then picks a window: a launch on a journal entry shows that
 * entry with the current patient's name, the /professionals argument opens professional
 * management, and anything else opens the certification wizard. Both services live for the whole
 * run and are disposed on exit. A forced disconnect from the host shuts the application down.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Windows;
using Noah.Integration;
using PelsaVan.ThirdPartyCertification;
using RalreNo.NoahCertificationModule.Converters;
using RalreNo.NoahCertificationModule.Services;
using RalreNo.NoahCertificationModule.ViewModels;
using RalreNo.NoahCertificationModule.Views;

namespace RalreNo.NoahCertificationModule
{
    public partial class App : Application
    {
        private NoahModuleService _noahModuleService;
        private TpcService _tpcService;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var messageService = new MessageBoxService();
            _noahModuleService = new NoahModuleService();

            JournalEntry journalEntry;
            try
            {
                // Connect gives the journal entry the module was launched on, or null for an
                // ordinary start.
                journalEntry = _noahModuleService.Connect();
            }
            catch (NoahConnectionException exception)
            {
                messageService.ShowError(exception.Message);
                // Shutdown does not stop this method, so the return is needed to keep any window
                // or service from being created afterwards.
                Shutdown();
                return;
            }

            // Shutdown is queued on the Dispatcher rather than called in the handler, so it runs
            // on the UI thread whichever thread raises the event.
            _noahModuleService.NoahDisconnected += (sender, args) => Dispatcher.BeginInvoke(new Action(Shutdown));
            _tpcService = new TpcService((TpcConfiguration)ConfigurationManager.GetSection("tpc"));
            var phoneNumberConverter = new PhoneNumberConverter();

            Window window;
            if (journalEntry != null)
            {
                var patient = _noahModuleService.GetCurrentPatient();
                // With no current patient, the null-conditional accesses give a name that is a
                // single space.
                window = new JournalEntryWindow { DataContext = new JournalEntryViewModel(journalEntry, $"{patient?.FirstName} {patient?.LastName}") };
            }
            else if (e.Args.Contains("/professionals", StringComparer.OrdinalIgnoreCase))
            {
                window = new ProfessionalManagementWindow { DataContext = new ProfessionalManagementWindowModel(_noahModuleService, _tpcService, messageService, phoneNumberConverter) };
            }
            else
            {
                window = new CertificationWizardWindow { DataContext = new CertificationWizardWindowModel(_noahModuleService, _tpcService, messageService, new PrintService(), phoneNumberConverter) };
            }

            // Only view models that implement IRequestClose can close their own window or veto a
            // close; Closing is cancelled whenever AllowClose returns false, including for closes
            // the model itself requested.
            var requestClose = window.DataContext as IRequestClose;
            if (requestClose != null)
            {
                requestClose.RequestClose += (sender, args) => window.Close();
                window.Closing += (sender, args) => args.Cancel = !requestClose.AllowClose();
            }

            window.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The null checks cover the early return after a refused connection, when _tpcService
            // was never created.
            _tpcService?.Dispose();
            _noahModuleService?.Dispose();
            base.OnExit(e);
        }
    }
}
