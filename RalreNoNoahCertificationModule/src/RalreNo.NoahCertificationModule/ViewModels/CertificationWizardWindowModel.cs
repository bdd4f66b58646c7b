namespace RalreNo.NoahCertificationModule.ViewModels {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Noah.Integration;
    using RalreNo.NoahCertificationModule.Commands;
    using RalreNo.NoahCertificationModule.Converters;
    using RalreNo.NoahCertificationModule.Properties;
    using RalreNo.NoahCertificationModule.Services;
    using PelsaVan.ThirdPartyCertification;
    using CertificationModel = Models.ThirdPartyCertification;

    /// <summary>Represents a view model for a wizard that manages the process of certifying a user.</summary>
    public class CertificationWizardWindowModel : ViewModel,IRequestClose {
        /// <summary>The service that will manage messages for the wizard.</summary>
        private readonly IMessageService _messageService;

        /// <summary>The service used to communicated with NOAH.</summary>
        private readonly INoahModuleService _noahModuleService;

        /// <summary>The service used to convert between phone number formats.</summary>
        private readonly IPhoneNumberConverter _phoneNumberConverter;

        /// <summary>The service used to produce prints from the wizard.</summary>
        private readonly IPrintService _printService;
        private readonly PelsaVan.ThirdPartyCertification.ITpcService _tpcService;

        private CertificationModel _certification;

        /// <summary>Contains a collection of view models that represent all of the pages of the wizard.</summary>
        private readonly IList<ViewModel> _pages;

        /// <summary>Represents the index of the currently focused page.</summary>
        private int _currentPageIndex = -1;

        /// <summary>
        /// The task that is currently being executed.
        /// </summary>
        private TaskViewModel _currentTask;
        
        /// <summary>
        /// The command to run when <see cref="CurrentTask"/> fails and the user wishes to retry the task.
        /// </summary>
        private ActionCommand _currentTaskRetryCommand;
        private bool _isSoftwareUpgradeRequired ;

        /// <summary>The command to invoke when the user wishes to close the application.</summary>
        private ActionCommandViewModel _closeApplicationCommand;

        /// <summary>The command to invoke when the user wishes to move to the next page.</summary>
        private ActionCommandViewModel _goToNextPageCommand;

        /// <summary>The command to invoke when the user wishes to move to the previous page.</summary>
        private ActionCommandViewModel _goToPreviousPageCommand;

        /// <summary>The command to invoke when the user wishes to submit the certification for processing.</summary>
        private ActionCommandViewModel _submitForCertificationCommand;

        /// <summary>The command that instructs the application to print the current page.</summary>
        private ActionCommandViewModel _printCurrentPageCommand;

        /// <summary>Gets a flag that indicates if the CurrentPage can be printed.</summary>
        public bool CanPrintCurrentPage { get { return CurrentPage is ConfirmationWizardPageViewModel; } }

        /// <summary>Gets the currently focused page.</summary>
        public ViewModel CurrentPage {
            get {
                // ElementAtOrDefault returns null for the initial index -1 and for any index past
                // the loaded pages.
                return _pages?.ElementAtOrDefault(CurrentPageIndex);
            }
        }

        /// <summary>Gets the index of the currently focused page.</summary>
        public int CurrentPageIndex {
            get {
                return _currentPageIndex;
            }
            private set {
                if(SetProperty(ref _currentPageIndex, value, nameof(CurrentPageIndex))) {
                    NotifyPropertyChanged(nameof(CurrentPage));
                    NotifyPropertyChanged(nameof(HasNextPage));
                    // Re-raised because its getter returns a different command when the next page
                    // is the confirmation page.
                    NotifyPropertyChanged(nameof(GoToNextPageCommand));
                    NotifyPropertyChanged(nameof(HasPreviousPage));
                    NotifyPropertyChanged(nameof(GoToPreviousPageCommand));
                    NotifyPropertyChanged(nameof(CanPrintCurrentPage));
                    CommandManager.InvalidateRequerySuggested();
                }
                // Runs even when the index is unchanged, so setting 0 again after a reload still
                // validates the first page.
                this.CurrentPage?.Validate();
            }
        }
        
        /// <summary>
        /// Gets the task that is currently being executed.
        /// </summary>
        public TaskViewModel CurrentTask {
            get {
                return _currentTask;
            }
            private set {
                if (SetProperty(ref _currentTask, value, nameof(CurrentTask))) {
                    NotifyPropertyChanged(nameof(HasNextPage));
                    NotifyPropertyChanged(nameof(HasPreviousPage));
                }
            }
        }

        /// <summary>
        /// Gets the command to  run when <see cref="CurrentTask"/> fails and the user wishes to retry the task.
        /// </summary>
        public ActionCommand CurrentTaskRetryCommand {
            get {
                return _currentTaskRetryCommand;
            }

            private set {
                SetProperty(ref _currentTaskRetryCommand, value, nameof(CurrentTaskRetryCommand));
            }
        }


        /// <summary>Gets a flag that indicates if there are pages after the currently focused page.</summary>
        public bool HasNextPage { get { return CurrentPageIndex < _pages.Count - 1; } }

        /// <summary>Gets a flag that indicates if there are pages before the currently focused page.</summary>
        public bool HasPreviousPage { get { return CurrentPageIndex > 0 && HasNextPage; } }
        
        public bool IsSoftwareUpgradeRequired{
            get {
                return _isSoftwareUpgradeRequired;
            }
            set {
                SetProperty(ref _isSoftwareUpgradeRequired, value, nameof(IsSoftwareUpgradeRequired));
            }
        }

        /// <summary>Gets the command that instructs the application to close.</summary>
        public ActionCommandViewModel CloseApplicationCommand {
            get {
                return _closeApplicationCommand ?? (_closeApplicationCommand = new ActionCommandViewModel(new ActionCommand(NotifyRequestClose), Resources.Button_Exit));
            }
        }

        /// <summary>Gets the command that instructs the application to move to the next page of the wizard.</summary>
        public ActionCommandViewModel GoToNextPageCommand {
            get {
                // The confirmation page is entered only by submitting, so Next becomes the submit
                // command just before it.
                if (_pages?.ElementAtOrDefault(CurrentPageIndex + 1) is ConfirmationWizardPageViewModel) {
                    return SubmitForCertificationCommand;
                }
                // A missing current page counts as having errors, which keeps Next disabled until
                // pages are loaded.
                return _goToNextPageCommand ?? (_goToNextPageCommand = new ActionCommandViewModel(new ActionCommand(GoToNextPage, () => HasNextPage && !(CurrentPage?.HasErrors ?? true)), Resources.Button_Next));
            }
        }

        /// <summary>Gets the command that instructs the application to move to the previous page of the wizard.</summary>
        public ActionCommandViewModel GoToPreviousPageCommand {
            get {
                return _goToPreviousPageCommand ?? (_goToPreviousPageCommand = new ActionCommandViewModel(new ActionCommand(GoToPreviousPage, () => HasPreviousPage), Resources.Button_Previous));
            }
        }

        /// <summary>Gets the command that instructs the application to submit the user's certification.</summary>
        private ActionCommandViewModel SubmitForCertificationCommand {
            get {
                // Submit stays disabled while any task is unfinished, including a submission
                // already running.
                return _submitForCertificationCommand ?? (_submitForCertificationCommand = new ActionCommandViewModel(new ActionCommand(() => RunTask(SubmitForCertificationAsync, Resources.Label_SubmittingCertification),() => IsCurrentTaskCompleted() && !(CurrentPage?.HasErrors ?? true)), Resources.Button_CertifyAndSubmit));
            }
        }

        /// <summary>Gets the command that instructs the application to print the current page.</summary>
        public ActionCommandViewModel PrintCurrentPageCommand {
            get {
                return _printCurrentPageCommand ?? (_printCurrentPageCommand = new ActionCommandViewModel(new ActionCommand(PrintCurrentPage, () => CanPrintCurrentPage), Resources.Button_Print));
            }
        }

        /// <summary>Instantiates a new instance of the <see cref="CertificationWizardWindowModel"/> class.</summary>
        /// <param name="noahModuleService">The service used to communicate with NOAH.</param>
        /// <param name="tpcService">The service used to communicate with the third-party certification service.</param>
        /// <param name="messageService">The service that will manage messages for the wizard.</param>
        /// <param name="printService">The service that will manage print jobs for the wizard.</param>
        /// <param name="phoneNumberConverter">The service used to converter phone number formats.</param>
        public CertificationWizardWindowModel(INoahModuleService noahModuleService,PelsaVan.ThirdPartyCertification.ITpcService tpcService, IMessageService messageService, IPrintService printService, IPhoneNumberConverter phoneNumberConverter) {
            _noahModuleService = noahModuleService ?? throw new ArgumentNullException(nameof(noahModuleService));
            _noahModuleService.CurrentPatientChanging += NoahModuleService_CurrentPatientChanging;
            _noahModuleService.NoahDisconnecting += NoahModuleService_NoahDisconnecting;
            _tpcService = tpcService ?? throw new ArgumentNullException(nameof(tpcService));
            _messageService = messageService ?? throw new ArgumentNullException(nameof(messageService));
            _printService = printService ?? throw new ArgumentNullException(nameof(printService));
            _phoneNumberConverter = phoneNumberConverter ?? throw new ArgumentNullException(nameof(phoneNumberConverter));
            _pages = new List<ViewModel>();
            
            // The first page appears only when loading completes; until then CurrentPageIndex
            // stays -1.
            RunTask(InitializeWizardPagesAsync, Resources.Label_Loading);
        }

        /// <summary>
        /// <para>
        /// Checks if that is a <see cref="CurrentPage"/> that follows the currently focused page and, if so, shifts focus to that page.
        /// </para>
        /// <para>
        /// If there is another page in the wizard but the current page has <see cref="ViewModel.HasErrors"/> set to True, this method does nothing.
        /// </para>
        /// </summary>
        private void GoToNextPage() {
            if(HasNextPage) {
                // Re-checked here because SubmitForCertificationAsync calls this directly,
                // bypassing the command's CanExecute.
                if(!(CurrentPage?.HasErrors ?? true)) {
                    CurrentPageIndex++;
                }
            }
        }

        /// <summary>
        /// <para>Checks if that is a <see cref="CurrentPage"/> that came before the currently focused page and, if so, shifts focus to that page.</para>
        /// </summary>
        private void GoToPreviousPage() {
            if(HasPreviousPage) {
                CurrentPageIndex--;
            }
        }

        /// <summary>
        /// Checks if  <see cref="CurrentTask"/> has completed or if, simply, there is no task.
        /// </summary>
        /// <returns>True if CurrentTask is completed or if there is no CurrentTask; otherwise, false.</returns>
        private bool IsCurrentTaskCompleted() {
            // A missing task counts as completed, so commands are enabled before any task has run.
            return CurrentTask?.IsCompleted ?? true;
        }

        /// <summary>
        /// Invokes the specified function, when no other task is running, and tracks it as the <see cref="CurrentTask"/>.
        /// </summary>
        /// <param name="task">The function that starts the task.</param>
        /// <param name="description">The description shown while the task runs.</param>
        private void RunTask(Func<Task> task, string description) {
            // Ignored while another task is running, so a second click cannot start a parallel
            // run.
            if (IsCurrentTaskCompleted()) {
                // The retry command repeats the same delegate and description, and is replaced on
                // every run.
                CurrentTaskRetryCommand = new ActionCommand(() => RunTask(task, description));
                // Invoke starts the method at once. Both methods passed here are async, so their
                // failures land in the returned task rather than being thrown here.
                CurrentTask = new TaskViewModel(task.Invoke(), description);
            }
        }

        /// <summary>
        /// Initializes the wizard by creating the collection of views the user can navigate through.
        /// </summary>
        /// <returns>A <see cref="Task"/> object that represents the operation.</returns>
        private async Task InitializeWizardPagesAsync() {
            
            Trace.WriteLine("Initialize Wizard Pages...");

            try {
                var notes = new[] { Resources.Note_ConfirmPatientInfo1, Resources.Note_ConfirmPatientInfo2, Resources.Note_ConfirmPatientInfo3 };

                // Both fetches finish before the pages are cleared, so a failed load leaves any
                // earlier pages untouched.
                var pelsaVanModels = await _tpcService.GetPelsaVanModelsAsync();
                _certification = new CertificationModel(await _tpcService.GetFccVerbiageAsync()) {
                    HearingLossCertificationAgreement = true,
                };
                // Cleared so a retry rebuilds the list instead of appending a second set.
                _pages.Clear();
                _pages.Add(new GettingStartedViewModel());
                _pages.Add(new PatientWizardPageViewModel(_certification, pelsaVanModels, _phoneNumberConverter, _noahModuleService.GetCurrentPatient()));
                // Appends each fixed note not already contained in the existing notes, one per
                // line after them, so a retry adds no duplicates.
                _certification.Customer.Notes = string.Join(Environment.NewLine, notes.Where(n => !(_certification.Customer.Notes ?? string.Empty).Contains(n)).Prepend(_certification.Customer.Notes));
                // When no professionals are saved, an empty array is passed rather than null.
                _pages.Add(new ProfessionalWizardPageViewModel(_certification, _noahModuleService.GetUserData<Professional[]>() ?? new Professional[0], _phoneNumberConverter, _messageService));
                _pages.Add(new ConfirmationWizardPageViewModel(_certification, _phoneNumberConverter));
            }
            catch (Exception exception) {
                Trace.TraceError(exception.Message);
                // Set on every failed load: true only for a TpcException with
                // SoftwareUpgradeRequired, and false for any other failure.
                IsSoftwareUpgradeRequired = (exception as TpcException)?.ErrorCode == TpcErrorCode.SoftwareUpgradeRequired;

                // The original exception is kept as the inner exception behind the user-facing
                // message.
                throw new Exception(Resources.Error_LoadingWizardFailed, exception);
            }

            Trace.WriteLine("Initialize Wizard Pages... Complete.");

            // Reached only on success, since the failure path rethrows above.
            CurrentPageIndex = 0;
        }

        /// <summary>
        /// Checks the validity of the objects created by this wizard and submits them to the third-party.
        /// </summary>
        private async Task SubmitForCertificationAsync() {

            Trace.WriteLine("Submit Certificaiton...");

            int selectedProfAcctId;
            try {
                // Validation errors show a message and end the task normally, without submitting.
                if(_pages.Any(p => p.HasErrors)) {
                    Trace.TraceError("Certification Has Errors.");

                    _messageService.ShowError(Resources.Error_HasValidationErrors);

                    return;
                }
                // Read before submitting; it is used below to replace the saved entry for this
                // professional.
                selectedProfAcctId = _certification.Professional.ProfAcctId;
                _certification.ConfirmationNumber = await _tpcService.SubmitForCertification(_certification.Customer, _certification.Professional);
                // Date only; the time part is dropped.
                _certification.DateSubmitted = DateTime.Now.Date;
                // Moves to the confirmation page now that a confirmation number exists.
                GoToNextPage();

                
            } catch (Exception exception) {
                Trace.TraceError(exception.Message);

                throw new Exception(Resources.Error_SubmittingCertificationFailed, exception);

            }
            // Runs only after a successful submission. Failures here just warn, because the
            // certification has already been submitted.
            try {
                var professionals = _noahModuleService.GetUserData<Professional[]>() ?? new Professional[0];
                // Keeps one saved entry per ProfAcctId, with the submitted professional last.
                // Saved ids [3, 7] plus a submitted 7 give [3, new 7].
                professionals = professionals.Where(p => !p.ProfAcctId.Equals(selectedProfAcctId)).Concat(new[] { _certification.Professional }).ToArray();
                _noahModuleService.SetUserData(professionals);
                _noahModuleService.CreateJournalEntryForCurrentPatient(Resources.Label_JournalEntrySubject, Resources.Label_JournalEntryText);
            } catch (Exception exception) {
                Trace.TraceError(exception.Message);

                _messageService.ShowWarning(Resources.Warning_JournalEntryFailed);
            }

            Trace.WriteLine("Submit Certificaiton... Complete.");
        }

        /// <summary>Prints the <see cref="CurrentPage"/>.</summary>
        private void PrintCurrentPage() {
            _printService.PrintWizardPage(CurrentPage);
        }


        #region IRequestClose

        /// <summary>
        /// Checks if the wizard may close, asking the user to confirm when a certification has not been submitted.
        /// </summary>
        public bool AllowClose() {
            // Closes without asking when nothing was loaded or a confirmation number above 0
            // exists. Only otherwise is the user asked, thanks to short-circuiting.
            if(_certification == null || _certification.ConfirmationNumber > 0 || _messageService.Confirm(Resources.Label_CancelCertificationConfirmation,Resources.Label_CancelCertification)) {
                // Unsubscribing lets Noah switch patients and disconnect again once the wizard has
                // closed.
                _noahModuleService.CurrentPatientChanging -= NoahModuleService_CurrentPatientChanging;
                _noahModuleService.NoahDisconnecting -= NoahModuleService_NoahDisconnecting;
                return true;
            }
            return false;
        }

        /// <see cref="IRequestClose.RequestClose" />
        public event EventHandler RequestClose;

        /// <summary>
        /// Raises the <see cref="RequestClose"/> event.
        /// </summary>
        private void NotifyRequestClose() {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        #endregion
        /// <summary>Prevents the current patient from changing while the wizard is open.</summary>
        private void NoahModuleService_CurrentPatientChanging(object sender, CancelEventArgs e) {
            // Every patient switch is refused while the wizard is subscribed.
            e.Cancel = true;
        }

        /// <summary>Preventing the NOAH user from closing NOAH, while this wizard is open.</summary>
        private void NoahModuleService_NoahDisconnecting(object sender, CancelEventArgs e) {
            // Every Noah disconnect request is refused while the wizard is subscribed.
            e.Cancel = true;
        }
    }
}
