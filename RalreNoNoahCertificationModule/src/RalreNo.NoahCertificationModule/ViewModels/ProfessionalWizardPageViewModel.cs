/*
 * Drives the wizard page where the user chooses or edits the certifying professional and accepts
 * the hearing-loss certification. The constructor wraps each supplied Professional in a
 * ProfessionalViewModel and puts a blank one first for entering a new professional. It then picks
 * a default selection. Selecting a professional assigns its record to the shared
 * ThirdPartyCertification, and picking the blank entry switches straight into edit mode. Edit mode
 * is a flag toggled by the two commands; cancelling asks for confirmation when there are unsaved
 * changes, then reverts and clears the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using PelsaVan.ThirdPartyCertification;
using RalreNo.NoahCertificationModule.Commands;
using RalreNo.NoahCertificationModule.Converters;
using RalreNo.NoahCertificationModule.Models;
using RalreNo.NoahCertificationModule.Properties;
using RalreNo.NoahCertificationModule.Services;

namespace RalreNo.NoahCertificationModule.ViewModels
{
    public class ProfessionalWizardPageViewModel : ViewModel
    {
        /// <summary>
        /// Shared certification object that this page writes the chosen professional and the
        /// agreement flag into.
        /// </summary>
        private readonly ThirdPartyCertification _certification;
        private readonly IMessageService _messageService;
        private readonly IPhoneNumberConverter _phoneNumberConverter;

        private IEnumerable<ProfessionalViewModel> _professionals;
        private ProfessionalViewModel _selectedProfessional;
        private bool _selectedProfessionalAllowEdit;

        private ActionCommandViewModel _cancelEditSelectedProfessionalCommand;
        private ActionCommandViewModel _editSelectedProfessionalCommand;

        public override bool HasErrors
        {
            // The page is invalid while nothing is selected, since a null selection falls through
            // to true. Otherwise the selected professional's own errors count as well.
            get { return base.HasErrors || (SelectedProfessional?.HasErrors ?? true); }
        }

        public string HearingLossCertificationStatement
        {
            get { return _certification.HearingLossCertificationStatement; }
        }

        /// <summary>
        /// A Range from true to true means validation passes only when the box is checked.
        /// </summary>
        [Range(typeof(bool), "true", "true", ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "Error_HearingLossCertificationAgreementRequired")]
        [Display(ResourceType = typeof(Resources), Name = "Label_HearingLossCertification")]
        public bool HearingLossCertificationAgreement
        {
            get { return _certification.HearingLossCertificationAgreement; }
            set { SetProperty(() => Equals(_certification.HearingLossCertificationAgreement, value), () => _certification.HearingLossCertificationAgreement = value); }
        }

        public IEnumerable<ProfessionalViewModel> Professionals
        {
            get { return _professionals; }
            private set { SetProperty(ref _professionals, value); }
        }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "Error_FieldRequired")]
        [Display(ResourceType = typeof(Resources), Name = "Label_CertifyingProfessional")]
        public ProfessionalViewModel SelectedProfessional
        {
            get { return _selectedProfessional; }
            set
            {
                // The follow-up work runs only when the reference actually changed; reselecting
                // the same item does nothing.
                if (SetProperty(ref _selectedProfessional, value))
                {
                    // Clearing the selection also clears the certification's professional.
                    _certification.Professional = _selectedProfessional?.Professional;
                    // Validating on selection makes missing fields show their errors right away.
                    _selectedProfessional?.Validate();

                    if (_selectedProfessional?.IsNew ?? false)
                    {
                        // The blank new entry has nothing to show in read-only mode, so it opens
                        // for editing immediately.
                        EditSelectedProfessional();
                    }
                }
            }
        }

        public bool SelectedProfessionalAllowEdit
        {
            get { return _selectedProfessionalAllowEdit; }
            set { SetProperty(ref _selectedProfessionalAllowEdit, value); }
        }

        public ActionCommandViewModel CancelEditSelectedProfessionalCommand
        {
            get
            {
                // Created lazily once. Cancel is meant for when a professional is selected and
                // edit mode is on; Edit below is meant for when edit mode is off.
                return _cancelEditSelectedProfessionalCommand ??
                       (_cancelEditSelectedProfessionalCommand = new ActionCommandViewModel(new ActionCommand(CancelEditSelectedProfessional, () => SelectedProfessional != null && SelectedProfessionalAllowEdit), Resources.Button_Cancel));
            }
        }

        public ActionCommandViewModel EditSelectedProfessionalCommand
        {
            get
            {
                return _editSelectedProfessionalCommand ??
                       (_editSelectedProfessionalCommand = new ActionCommandViewModel(new ActionCommand(EditSelectedProfessional, () => SelectedProfessional != null && !SelectedProfessionalAllowEdit), Resources.Button_Edit));
            }
        }

        public ProfessionalWizardPageViewModel(ThirdPartyCertification certification, IEnumerable<Professional> professionals, IPhoneNumberConverter phoneNumberConverter, IMessageService messageService)
        {
            _certification = certification ?? throw new ArgumentNullException(nameof(certification));
            _phoneNumberConverter = phoneNumberConverter ?? throw new ArgumentNullException(nameof(phoneNumberConverter));
            _messageService = messageService ?? throw new ArgumentNullException(nameof(messageService));

            LoadProfessionals(professionals ?? throw new ArgumentNullException(nameof(professionals)), _phoneNumberConverter);
            // The list always holds the blank entry plus the supplied records. With one record the
            // count is 2, so Last picks that record; with none the count is 1, so the blank entry
            // is chosen and opens for editing. With two or more records the count is at least 3
            // and nothing is selected.
            SelectedProfessional = (Professionals.Count() > 2) ? null : Professionals.Last();
        }

        private void LoadProfessionals(IEnumerable<Professional> professionals, IPhoneNumberConverter phoneNumberConverter)
        {
            // This query is deferred, so each ProfessionalViewModel that enumerates it re-runs the
            // Select, Distinct and OrderBy.
            var businessAddressSuggestions = (professionals ?? Enumerable.Empty<Professional>())
                .Select(p => new BusinessAddressViewModel(p.BusinessName, p.Address, p.Address2, p.City, p.State, p.Zip))
                .Distinct()
                .OrderBy(a => a.BusinessName);

            // A blank Professional is then inserted at index 0, ahead of this sorted list, as the
            // entry for creating a new professional.
            var professionalsViewModels = (professionals ?? Enumerable.Empty<Professional>())
                .Select(p => new ProfessionalViewModel(p, _phoneNumberConverter, businessAddressSuggestions))
                .OrderBy(p => p.ToString())
                .ToList();

            //Enter a new Professional
            professionalsViewModels.Insert(0, new ProfessionalViewModel(new Professional(), phoneNumberConverter, businessAddressSuggestions));

            Professionals = professionalsViewModels;

            // Resets the selection; the constructor sets the real default right after this call.
            SelectedProfessional = null;
        }

        private void EditSelectedProfessional()
        {
            SelectedProfessionalAllowEdit = true;
        }

        private void CancelEditSelectedProfessional()
        {
            // The user is asked only when there are edits. Declining leaves the selection, its
            // edits and edit mode as they are.
            if (!SelectedProfessional.HasChanges || _messageService.Confirm(Resources.Label_CancelProfessionalChangesConfirmation, Resources.Label_CancelProfessionalChanges))
            {
                // Reverting happens before deselecting so the list entry shows the original values
                // again.
                SelectedProfessional.UndoChanges();
                SelectedProfessional = null;
                SelectedProfessionalAllowEdit = false;
            }
        }
    }
}
