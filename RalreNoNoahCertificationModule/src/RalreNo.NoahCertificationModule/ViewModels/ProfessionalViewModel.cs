/*
 * Holds an editable working copy of a Professional for the certification UI, so that edits can be
 * reverted. The constructor keeps the original record and edits a Clone of it. Almost every
 * property reads from or writes to that clone through SetProperty, which raises a change notice
 * and then validates that one property. The overridden NotifyPropertyChanged sets HasChanges on
 * any other property's notice. UndoChanges rebuilds the clone from the original and clears the
 * flag last. The phone number is the one field with its own state: the typed text is kept apart
 * from the numeric value stored on the record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using PelsaVan.ThirdPartyCertification;
using RalreNo.NoahCertificationModule.Converters;
using RalreNo.NoahCertificationModule.Models;
using RalreNo.NoahCertificationModule.Properties;
using RalreNo.NoahCertificationModule.Services;

namespace RalreNo.NoahCertificationModule.ViewModels
{
    public class ProfessionalViewModel : ViewModel
    {
        /// <summary>
        /// Converts between the phone text shown for editing and the numeric Telephone kept on the
        /// Professional.
        /// </summary>
        private readonly IPhoneNumberConverter _phoneNumberConverter;

        private bool _hasChanges;

        /// <summary>
        /// Holds the phone text exactly as typed. It stays null until PhoneNumber is set, and
        /// UndoChanges clears it, so the getter then falls back to the stored number.
        /// </summary>
        private string _phoneNumber;

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "Error_FieldRequired")]
        [Display(ResourceType = typeof(Resources), Name = "Label_AddressLine1")]
        public string AddressLine1
        {
            get { return Professional.Address; }
            // Like the other wrappers, this writes straight to the clone. SetProperty skips equal
            // values, so a no-op assignment raises no change notice, runs no validation and does
            // not set HasChanges.
            set { SetProperty(() => Equals(Professional.Address, value), () => Professional.Address = value); }
        }

        public string AddressLine2
        {
            get { return Professional.Address2; }
            set { SetProperty(() => Equals(Professional.Address2, value), () => Professional.Address2 = value); }
        }

        public BusinessAddressViewModel BusinessAddress
        {
            // The property is write-only. Picking a suggestion copies all six fields through the
            // public setters, so each field raises its own notice and is revalidated. A null pick
            // leaves the current fields untouched.
            set
            {
                if (value == null)
                    return;

                BusinessName = value.BusinessName;
                AddressLine1 = value.AddressLine1;
                AddressLine2 = value.AddressLine2;
                City = value.City;
                State = value.State;
                ZipCode = value.ZipCode;
            }
        }

        /// <summary>
        /// Suggestions shared by the owning page; a null constructor argument becomes an empty
        /// sequence.
        /// </summary>
        public IEnumerable<BusinessAddressViewModel> BusinessAddresses { get; }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "Error_FieldRequired")]
        [Display(ResourceType = typeof(Resources), Name = "Label_BusinessName")]
        public string BusinessName
        {
            get { return Professional.BusinessName; }
            set { SetProperty(() => Equals(Professional.BusinessName, value), () => Professional.BusinessName = value); }
        }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "Error_FieldRequired")]
        [Display(ResourceType = typeof(Resources), Name = "Label_City")]
        public string City
        {
            get { return Professional.City; }
            set { SetProperty(() => Equals(Professional.City, value), () => Professional.City = value); }
        }

        public string DisplayName
        {
            // Falls back to a fixed label while IsNew holds, because a blank record has no name to
            // show.
            get { return (IsNew) ? Resources.Label_NewProfessional : FullNameWithTitle; }
        }

        [EmailAddress(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "Error_InvalidFormat")]
        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "Error_FieldRequired")]
        [Display(ResourceType = typeof(Resources), Name = "Label_Email")]
        public string EmailAddress
        {
            get { return Professional.Email; }
            set { SetProperty(() => Equals(Professional.Email, value), () => Professional.Email = value); }
        }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "Error_FieldRequired")]
        [Display(ResourceType = typeof(Resources), Name = "Label_FirstName")]
        public string FirstName
        {
            get { return Professional.FirstName; }
            set { SetProperty(() => Equals(Professional.FirstName, value), () => Professional.FirstName = value); }
        }

        public string FullAddress
        {
            // Blank or null parts are dropped before joining. For example, BusinessName "A",
            // AddressLine1 "1 B St", AddressLine2 null, City "C", State "D" and ZipCode "12345"
            // give "A, 1 B St, C, D 12345".
            get { return string.Join(", ", new[] {BusinessName, AddressLine1, AddressLine2, $"{City}, {State} {ZipCode}"}.Where(s => !string.IsNullOrWhiteSpace(s))); }
        }

        public string FullContactInfo
        {
            // Null parts become empty text, so a record with no phone and no email yields " | ".
            get { return PhoneNumber + " | " + EmailAddress; }
        }

        public string FullNameWithTitle
        {
            // The title is appended only when it is not blank: FirstName "A", LastName "B" and
            // Title "C" give "A B, C", while an empty title gives "A B".
            get { return $"{FirstName} {LastName}" + ((!string.IsNullOrWhiteSpace(Title)) ? $", {Title}" : string.Empty); }
        }

        public bool HasChanges
        {
            get { return _hasChanges; }
            // Uses the field overload of SetProperty; its notice for HasChanges is the one name
            // the override below ignores.
            set { SetProperty(ref _hasChanges, value); }
        }

        public bool IsNew
        {
            // Any ProfAcctId of zero or below counts as new; the wizard page uses this to open the
            // editor at once.
            get { return Professional.ProfAcctId <= 0; }
        }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "Error_FieldRequired")]
        [Display(ResourceType = typeof(Resources), Name = "Label_LastName")]
        public string LastName
        {
            get { return Professional.LastName; }
            set { SetProperty(() => Equals(Professional.LastName, value), () => Professional.LastName = value); }
        }

        /// <summary>
        /// The enum's underlying value must lie between 1 and short.MaxValue; anything else reports
        /// the required-field message.
        /// </summary>
        [Range(1, short.MaxValue, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "Error_FieldRequired")]
        [Display(ResourceType = typeof(Resources), Name = "Label_Occupation")]
        public Profession Occupation
        {
            get { return Professional.Profession; }
            set { SetProperty(() => Equals(Professional.Profession, value), () => Professional.Profession = value); }
        }

        /// <summary>
        /// Built as a deferred LINQ query, so each enumeration creates fresh ProfessionViewModel
        /// instances.
        /// </summary>
        public IEnumerable<ProfessionViewModel> Occupations { get; }

        public string OutreachEducator
        {
            get { return Professional.OeiRepCode; }
            set { SetProperty(() => Equals(Professional.OeiRepCode, value), () => Professional.OeiRepCode = value); }
        }

        [RegularExpression(@"^\(?([0-9]{3})\)?[-. ]?([0-9]{3})[-. ]?([0-9]{4})$", ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "Error_InvalidFormat")]
        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "Error_FieldRequired")]
        [Display(ResourceType = typeof(Resources), Name = "Label_PhoneNumber")]
        public string PhoneNumber
        {
            // Typed text wins when present. Otherwise a Telephone of zero or below returns the
            // empty or null text, and a positive Telephone is formatted by the converter.
            get { return (!String.IsNullOrEmpty(_phoneNumber) || Professional.Telephone <= 0) ? _phoneNumber : _phoneNumberConverter.Convert(Professional.Telephone); }
            // Equality is checked against the typed text, not the stored number. The new text is
            // saved first and then converted into Telephone in one step.
            set { SetProperty(() => Equals(_phoneNumber, value), () => Professional.Telephone = _phoneNumberConverter.ConvertBack(_phoneNumber = value)); }
        }

        /// <summary>
        /// The clone being edited, which the wizard page hands to the certification; UndoChanges
        /// replaces it.
        /// </summary>
        internal Professional Professional { get; private set; }

        /// <summary>
        /// The record passed in, which is never edited here and is the source for every reset.
        /// </summary>
        private Professional ProfessionalOriginal { get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "Error_FieldRequired")]
        [Display(ResourceType = typeof(Resources), Name = "Label_State")]
        public string State
        {
            get { return Professional.State; }
            set { SetProperty(() => Equals(Professional.State, value), () => Professional.State = value); }
        }

        public string Title
        {
            get { return Professional.Title; }
            set { SetProperty(() => Equals(Professional.Title, value), () => Professional.Title = value); }
        }

        [RegularExpression(@"^\d{5}(-\d{4})?$", ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "Error_InvalidFormat")]
        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "Error_FieldRequired")]
        [Display(ResourceType = typeof(Resources), Name = "Label_ZipCode")]
        public string ZipCode
        {
            get { return Professional.Zip; }
            set { SetProperty(() => Equals(Professional.Zip, value), () => Professional.Zip = value); }
        }

        public ProfessionalViewModel(Professional professional, IPhoneNumberConverter phoneNumberConverter, IEnumerable<BusinessAddressViewModel> businessAddresses = null)
        {
            if (professional == null)
                throw new ArgumentNullException(nameof(professional));

            ProfessionalOriginal = professional;
            // Edits go only to the cloned object, which leaves the original available for
            // UndoChanges.
            Professional = ProfessionalOriginal.Clone();

            _phoneNumberConverter = phoneNumberConverter ?? throw new ArgumentNullException(nameof(phoneNumberConverter));
            BusinessAddresses = businessAddresses ?? Enumerable.Empty<BusinessAddressViewModel>();

            // Every Profession value except Undefined is offered, ordered by its display name.
            Occupations = Enum.GetValues(typeof(Profession))
                .OfType<Profession>()
                .Where(p => !Equals(p, Profession.Undefined))
                .Select(p => new ProfessionViewModel(p))
                .OrderBy(p => p.DisplayName);
        }

        protected override void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.NotifyPropertyChanged(propertyName);

            // Skipping HasChanges itself keeps setting the flag from re-entering this method and
            // recursing.
            if (!propertyName.Equals(nameof(HasChanges), StringComparison.OrdinalIgnoreCase))
            {
                HasChanges = true;
            }
        }

        public void UndoChanges()
        {
            // The typed phone text must be cleared first, or the getter would keep showing it
            // instead of the original Telephone.
            _phoneNumber = null;
            Professional = ProfessionalOriginal.Clone();
            // An empty property name tells bindings that every property changed. The override also
            // sets HasChanges to true here, which is why it is reset at the end.
            NotifyPropertyChanged(string.Empty);
            // Full validation removes errors left over from the discarded edits.
            Validate();
            HasChanges = false;
        }
    }
}
