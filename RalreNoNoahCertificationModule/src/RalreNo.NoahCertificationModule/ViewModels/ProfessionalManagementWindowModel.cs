using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using PelsaVan.ThirdPartyCertification;
using Noah.Integration;
using RalreNo.NoahCertificationModule.Commands;
using RalreNo.NoahCertificationModule.Converters;
using RalreNo.NoahCertificationModule.Properties;
using RalreNo.NoahCertificationModule.Services;

namespace RalreNo.NoahCertificationModule.ViewModels
{
    /// <summary>
    /// Provides a view model for the professional management window.
    /// </summary>
    public class ProfessionalManagementWindowModel : ViewModel, IRequestClose
    {
        /// <summary>
        /// Stores a reference to the message service.
        /// </summary>
        private readonly IMessageService _messageService;

        /// <summary>
        /// Stores a reference to the Noah module service.
        /// </summary>
        private readonly INoahModuleService _noahModuleService;

        /// <summary>
        /// Stores a reference to the third party certification service.
        /// </summary>
        private readonly ITpcService _tpcService;

        /// <summary>
        /// Stores a reference to a converter between a PelsaVan 800 certification phone number and the UI.
        /// </summary>
        private IPhoneNumberConverter _phoneNumberConverter;

        /// <summary>
        /// Stores a reference to the current task.
        /// </summary>
        private TaskViewModel _currentTask;

        /// <summary>
        /// Stores a reference to the selected professional.
        /// </summary>
        private ProfessionalViewModel _selectedProfessional;

        /// <summary>
        /// Stores a reference to the professionals.
        /// </summary>
        private IEnumerable<ProfessionalViewModel> _professionals;

        /// <summary>
        /// Stores a reference to the cancel professional command.
        /// </summary>
        private ActionCommandViewModel _cancelProfessionalCommand;

        /// <summary>
        /// Stores a reference to the close command.
        /// </summary>
        private ActionCommandViewModel _closeCommand;

        /// <summary>
        /// Stores a reference to the remove professional command.
        /// </summary>
        private ActionCommandViewModel _removeProfessionalCommand;

        /// <summary>
        /// Stores a reference to the save professional command.
        /// </summary>
        private ActionCommandViewModel _saveProfessionalCommand;

        /// <summary>
        /// Gets the current task.
        /// </summary>
        public TaskViewModel CurrentTask
        {
            get
            {
                return _currentTask;
            }
            private set
            {
                SetProperty(ref _currentTask, value);
            }
        }

        /// <summary>
        /// Gets or sets the selected professional.
        /// </summary>
        public ProfessionalViewModel SelectedProfessional
        {
            get
            {
                return _selectedProfessional;
            }
            set
            {
                // Commands decide CanExecute from the selection, so WPF is told to query them
                // again only when it actually changed.
                if (SetProperty(ref _selectedProfessional, value))
                {
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>
        /// Gets the professionals.
        /// </summary>
        public IEnumerable<ProfessionalViewModel> Professionals
        {
            get
            {
                return _professionals;
            }
            private set
            {
                SetProperty(ref _professionals, value);
            }
        }

        /// <summary>
        /// Gets the cancel professional command.
        /// </summary>
        public ActionCommandViewModel CancelProfessionalCommand
        {
            get
            {
                // Enabled only when no task is running and something is selected.
                return _cancelProfessionalCommand ??
                    (_cancelProfessionalCommand = new ActionCommandViewModel(new ActionCommand(() => RunTask(CancelProfessionalAsync, string.Empty), () => IsCurrentTaskCompleted() && SelectedProfessional != null), Resources.Button_Cancel));
            }
        }

        /// <summary>
        /// Gets the close command.
        /// </summary>
        public ActionCommandViewModel CloseCommand
        {
            get
            {
                return _closeCommand ??
                    (_closeCommand = new ActionCommandViewModel(new ActionCommand(NotifyRequestClose), Resources.Button_Close));
            }
        }

        /// <summary>
        /// Gets the remove professional command.
        /// </summary>
        public ActionCommandViewModel RemoveProfessionalCommand
        {
            get
            {
                // A null selection counts as new, so Remove is disabled both with nothing selected
                // and for the blank entry.
                return _removeProfessionalCommand ??
                    (_removeProfessionalCommand = new ActionCommandViewModel(new ActionCommand(() => RunTask(RemoveProfessionalAsync, string.Empty), () => IsCurrentTaskCompleted() && !(SelectedProfessional?.IsNew ?? true)), Resources.Button_RemoveProfessional));
            }
        }

        /// <summary>
        /// Gets the save professional command.
        /// </summary>
        public ActionCommandViewModel SaveProfessionalCommand
        {
            get
            {
                // A null selection counts as having errors, so Save needs a selected professional
                // without validation errors.
                return _saveProfessionalCommand ??
                    (_saveProfessionalCommand = new ActionCommandViewModel(new ActionCommand(() => RunTask(SaveProfessionalAsync, string.Empty), () => IsCurrentTaskCompleted() && !(SelectedProfessional?.HasErrors ?? true)), Resources.Button_SaveProfessional));
            }
        }

        /// <summary>
        /// Initializes a new instance of the ProfessionalManagementWindowModel class.
        /// </summary>
        public ProfessionalManagementWindowModel(
            INoahModuleService noahModuleService,
            ITpcService tpcService,
            IMessageService messageService,
            IPhoneNumberConverter phoneNumberConverter)
        {
            // Both services are checked here, before the Noah events are wired up.
            _messageService = messageService ?? throw new ArgumentNullException(nameof(messageService));
            _tpcService = tpcService ?? throw new ArgumentNullException(nameof(tpcService));

            _noahModuleService = noahModuleService;
            // These handlers stay attached until AllowClose agrees to close, so a declined close
            // keeps them active.
            _noahModuleService.CurrentPatientChanging += NoahModuleService_CurrentPatientChanging;
            _noahModuleService.NoahDisconnecting += NoahModuleService_NoahDisconnecting;

            _phoneNumberConverter = phoneNumberConverter;

            // Starts loading at once; while it runs, every command that goes through RunTask is
            // disabled.
            RunTask(InitializeAsync, Resources.Label_Loading);
        }

        /// <summary>
        /// Returns an indication of whether the current task is completed.
        /// </summary>
        /// <returns>An indication of whether the current task is completed.</returns>
        private bool IsCurrentTaskCompleted()
        {
            // No task yet counts as completed, so commands are usable before the first task.
            return CurrentTask?.IsCompleted ?? true;
        }

        /// <summary>
        /// Runs a given task if no other task is currently running.
        /// </summary>
        /// <param name="task">The task to run.</param>
        /// <param name="description">A description of the task.</param>
        private void RunTask(Func<Task> task, string description)
        {
            // A request made while another task is running is dropped silently, not queued.
            if (IsCurrentTaskCompleted())
            {
                // Invoking the delegate starts the work at once; TaskViewModel only wraps the
                // running task.
                CurrentTask = new TaskViewModel(task.Invoke(), description);
            }
        }

        /// <summary>
        /// Asynchronously initializes this instance.
        /// </summary>
        private async Task InitializeAsync()
        {
            await Task.Run(() => LoadProfessionals());
            // The list always begins with a blank entry. With no saved professionals (count 1) the
            // blank entry is selected for entry; with exactly one (count 2) that one is selected;
            // with more, nothing is selected.
            SelectedProfessional = Professionals?.Count() > 2 ? null : Professionals?.Last();
        }

        /// <summary>
        /// Cancels any changes to this selected professional.
        /// </summary>
        private void CancelProfessional()
        {
            Trace.WriteLine("Cancel Professional Changes...");

            try
            {
                // Reloading from the stored user data is what throws the edits away; without
                // changes no confirmation is asked.
                if (!SelectedProfessional.HasChanges || _messageService.Confirm(Resources.Label_CancelProfessionalChangesConfirmation, Resources.Label_CancelProfessionalChanges))
                {
                    // Also clears the selection.
                    LoadProfessionals();
                }
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.Message);
                _messageService.ShowError(Resources.Error_CancelProfessionalChangesFailed);
            }

            Trace.WriteLine("Cancel Professional Changes... Complete.");
        }

        /// <summary>
        /// Asynchronously cancels changes to this selected professional.
        /// </summary>
        private async Task CancelProfessionalAsync()
        {
            await Task.Run(() => CancelProfessional());
        }

        /// <summary>
        /// Removes the selected professional.
        /// </summary>
        private void RemoveProfessional()
        {
            Trace.WriteLine("Remove Professional...");

            try
            {
                if (_messageService.Confirm(Resources.Label_RemoveProfessionalConfirmation, Resources.Label_RemoveProfessional))
                {
                    var profAcctId = SelectedProfessional.Professional.ProfAcctId;
                    // Missing user data is treated as an empty list.
                    var professionals = _noahModuleService.GetUserData<Professional[]>() ?? new Professional[0];
                    // Removes every stored entry with the selected id, not just the first.
                    professionals = professionals.Where(p => !p.ProfAcctId.Equals(profAcctId)).ToArray();

                    // Persist before reloading so the view shows what was actually stored.
                    _noahModuleService.SetUserData(professionals);
                    LoadProfessionals(professionals);
                }
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.Message);
                _messageService.ShowError(Resources.Error_RemoveProfessionalFailed);
            }

            Trace.WriteLine("Remove Professional... Complete.");
        }

        /// <summary>
        /// Asynchronously removes the selected professional.
        /// </summary>
        private async Task RemoveProfessionalAsync()
        {
            await Task.Run(() => RemoveProfessional());
        }

        /// <summary>
        /// Asynchronously saves any changes to the selected professional.
        /// </summary>
        private async Task SaveProfessionalAsync()
        {
            Trace.WriteLine("Save Professional...");

            try
            {
                // Validation runs before any network call, so invalid input never reaches the
                // service.
                SelectedProfessional.Validate();

                if (SelectedProfessional.HasErrors)
                {
                    _messageService.ShowError(Resources.Error_HasValidationErrors);
                    return;
                }

                // Read before the save: TpcService writes the issued id into this same object, and
                // the stored copy must be found by the id it had before.
                var profAcctId = SelectedProfessional.Professional.ProfAcctId;
                var professional = await _tpcService.SaveProfessionalAsync(SelectedProfessional.Professional);

                var professionals = _noahModuleService.GetUserData<Professional[]>() ?? new Professional[0];
                // The old entry is replaced and the saved one goes to the end; a new professional
                // is simply added. The display order comes from LoadProfessionals sorting by name.
                professionals = professionals.Where(p => !p.ProfAcctId.Equals(profAcctId)).Concat(Enumerable.Repeat(professional, 1)).ToArray();

                _noahModuleService.SetUserData(professionals);
                LoadProfessionals(professionals);
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.Message);
                _messageService.ShowError(Resources.Error_SaveProfessionalFailed);
            }

            Trace.WriteLine("Save Professional... Complete.");
        }

        /// <summary>
        /// Loads any professionals previously persisted to the Noah user data.
        /// </summary>
        private void LoadProfessionals()
        {
            Trace.WriteLine("Load Professionals...");

            try
            {
                var professionals = _noahModuleService.GetUserData<Professional[]>() ?? new Professional[0];
                LoadProfessionals(professionals);
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.Message);
                _messageService.ShowError(Resources.Error_LoadProfessionalsFailed);
            }

            Trace.WriteLine("Load Professionals... Complete.");
        }

        /// <summary>
        /// Loads a given collection of professionals into the view for viewing and editing.
        /// </summary>
        /// <param name="professionals">The collection of professionals to load.</param>
        private void LoadProfessionals(IEnumerable<Professional> professionals)
        {
            // A deferred query over the same professionals: each view model that enumerates it
            // gets the distinct addresses again, sorted by business name.
            var businessAddressSuggestions = (professionals ?? Enumerable.Empty<Professional>())
                .Select(p => new BusinessAddressViewModel(p.BusinessName, p.Address, p.Address2, p.City, p.State, p.Zip))
                .Distinct().OrderBy(a => a.BusinessName);
            var loadedProfessionals = (professionals ?? Enumerable.Empty<Professional>())
                .Select(p => new ProfessionalViewModel(p, _phoneNumberConverter, businessAddressSuggestions)).OrderBy(p => p.DisplayName).ToList();

            // The blank entry goes in after sorting, so it stays first and serves for adding a new
            // professional.
            loadedProfessionals.Insert(0, new ProfessionalViewModel(new Professional(), _phoneNumberConverter, businessAddressSuggestions));

            Professionals = loadedProfessionals;
            // Every reload clears the selection, so the commands that need one become disabled.
            SelectedProfessional = null;
        }

        /// <summary>
        /// Returns an indication of whether the view can be closed.
        /// </summary>
        /// <returns>An indication of whether the view can be closed.</returns>
        public bool AllowClose()
        {
            // Closing with no selection or no changes needs no confirmation.
            if (!(SelectedProfessional?.HasChanges ?? false) || _messageService.Confirm(Resources.Label_CancelProfessionalChangesConfirmation, Resources.Label_CancelProfessionalChanges))
            {
                // Unsubscribing here lets the Noah service release this view model once the window
                // is gone.
                _noahModuleService.CurrentPatientChanging -= NoahModuleService_CurrentPatientChanging;
                _noahModuleService.NoahDisconnecting -= NoahModuleService_NoahDisconnecting;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Represents the event raised when the view should be closed.
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// Notifies any subscribers that the view should be closed.
        /// </summary>
        private void NotifyRequestClose()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the Noah Module Service's CurrentPatientChanging event.
        /// </summary>
        private void NoahModuleService_CurrentPatientChanging(object sender, CancelEventArgs e)
        {
            // A patient change is never blocked by this window.
            e.Cancel = false;
        }

        /// <summary>
        /// Handles the Noah Module Service's NoahDisconnecting event.
        /// </summary>
        private void NoahModuleService_NoahDisconnecting(object sender, CancelEventArgs e)
        {
            // Noah is not allowed to disconnect while this window is open.
            e.Cancel = true;
        }
    }
}
