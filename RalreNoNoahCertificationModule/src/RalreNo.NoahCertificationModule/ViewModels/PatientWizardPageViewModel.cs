/*
 * Exposes the customer details of a third-party certification to a form page, with most properties
 * reading and writing straight through to the certification's Customer object instead of keeping
 * their own copy. Data annotations on the properties declare which fields are required and which
 * formats are accepted. The constructor puts a fresh Customer on the certification and selects a
 * "no preference" phone model. It then copies a Noah patient's details in through the same
 * setters, so each value passes through SetProperty. Only the high-speed-internet flag and the
 * phone number text are kept locally, so the page can show an unanswered flag and the phone text
 * exactly as typed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using PelsaVan.ThirdPartyCertification;
using Noah.Integration;
using RalreNo.NoahCertificationModule.Commands;
using RalreNo.NoahCertificationModule.Converters;
using RalreNo.NoahCertificationModule.Models;
using RalreNo.NoahCertificationModule.Properties;

namespace RalreNo.NoahCertificationModule.ViewModels
{
    /// <summary>
    /// Provides a view model for the patient wizard page.
    /// </summary>
    public class PatientWizardPageViewModel : ViewModel
    {
        /// <summary>
        /// Stores a reference to the third party certification.
        /// </summary>
        private readonly ThirdPartyCertification _certification;

        /// <summary>
        /// Stores a reference to a converter between a PelsaVan 800 certification phone number and the UI.
        /// </summary>
        private readonly IPhoneNumberConverter _phoneNumberConverter;

        /// <summary>
        /// Stores a reference to an indication of whether the patient has a PelsaVan 800 High Speed Internet connection.
        /// </summary>
        private bool? _hasHighSpeedInternet;

        /// <summary>
        /// Stores a reference to the phone number.
        /// </summary>
        private string _phoneNumber;

        /// <summary>
        /// Gets or sets the address line 1.
        /// </summary>
        [Required(
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.Error_FieldRequired))]
        [Display(
            ResourceType = typeof(Resources),
            Name = nameof(Resources.Label_AddressLine1))]
        public string AddressLine1
        {
            get
            {
                return _certification.Customer.Address;
            }
            set
            {
                // The first lambda tests whether the value is unchanged and the second writes it
                // into the customer, so this view model holds no copy of the address; the other
                // plain text properties follow the same pattern.
                SetProperty(
                    () => Equals(_certification.Customer.Address, value),
                    () => { _certification.Customer.Address = value; },
                    nameof(AddressLine1));
            }
        }

        /// <summary>
        /// Gets or sets the address line 2.
        /// </summary>
        public string AddressLine2
        {
            get
            {
                return _certification.Customer.Address2;
            }
            set
            {
                SetProperty(
                    () => Equals(_certification.Customer.Address2, value),
                    () => { _certification.Customer.Address2 = value; },
                    nameof(AddressLine2));
            }
        }

        /// <summary>
        /// Gets or sets the patient's phone preference.
        /// </summary>
        [Required(
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.Error_FieldRequired))]
        [Display(
            ResourceType = typeof(Resources),
            Name = nameof(Resources.Label_PhonePreference))]
        public PelsaVanModel PelsaVanModelItem
        {
            get
            {
                return _certification.Customer.PelsaVanModel;
            }
            set
            {
                // The selected model is stored on the customer itself, so the no-preference entry
                // chosen in the constructor is what the customer carries until the user picks
                // another.
                SetProperty(
                    () => Equals(_certification.Customer.PelsaVanModel, value),
                    () => { _certification.Customer.PelsaVanModel = value; },
                    nameof(PelsaVanModelItem));
            }
        }

        /// <summary>
        /// Gets the collection of PelsaVan 800 models.
        /// </summary>
        public IEnumerable<PelsaVanModel> PelsaVanModels { get; }

        /// <summary>
        /// Gets or sets the city.
        /// </summary>
        [Required(
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.Error_FieldRequired))]
        [Display(
            ResourceType = typeof(Resources),
            Name = nameof(Resources.Label_City))]
        public string City
        {
            get
            {
                return _certification.Customer.City;
            }
            set
            {
                SetProperty(
                    () => Equals(_certification.Customer.City, value),
                    () => { _certification.Customer.City = value; },
                    nameof(City));
            }
        }

        /// <summary>
        /// Gets or sets the patient's e-mail address.
        /// </summary>
        [EmailAddress(
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.Error_InvalidFormat))]
        [Display(
            ResourceType = typeof(Resources),
            Name = nameof(Resources.Label_Email))]
        public string EmailAddress
        {
            get
            {
                // Empty or whitespace-only e-mail is reported as null, so a blank optional field
                // reads as absent rather than as a malformed address.
                if (!string.IsNullOrWhiteSpace(_certification.Customer.Email))
                {
                    return _certification.Customer.Email;
                }

                return null;
            }
            set
            {
                SetProperty(
                    () => Equals(_certification.Customer.Email, value),
                    () => { _certification.Customer.Email = value; },
                    nameof(EmailAddress));
            }
        }

        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        [Required(
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.Error_FieldRequired))]
        [Display(
            ResourceType = typeof(Resources),
            Name = nameof(Resources.Label_FirstName))]
        public string FirstName
        {
            get
            {
                return _certification.Customer.FirstName;
            }
            set
            {
                SetProperty(
                    () => Equals(_certification.Customer.FirstName, value),
                    () => { _certification.Customer.FirstName = value; },
                    nameof(FirstName));
            }
        }

        /// <summary>
        /// Gets or sets an indication of whether the patient has a PelsaVan 800 High Speed Internet connection.
        /// </summary>
        [Required(
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.Error_FieldRequired))]
        [Display(
            ResourceType = typeof(Resources),
            Name = nameof(Resources.Label_HighSpeedInternet))]
        public bool? HasHighSpeedInternet
        {
            get
            {
                // Until a value has been set through this property, the getter returns null even
                // though Customer.Chs holds some service value, so the Required check still flags
                // the question as unanswered.
                if (!_hasHighSpeedInternet.HasValue)
                {
                    return null;
                }

                // Once a choice exists, the answer comes from Chs rather than from the local flag.
                return _certification.Customer.Chs == Service.HighSpeedInternet;
            }
            set
            {
                // The assignment inside the lambda stores the local flag and maps it onto Chs:
                // true gives HighSpeedInternet, while false and null both give TelephoneService.
                // For example, setting null after true leaves Chs at TelephoneService while the
                // getter returns null.
                SetProperty(
                    () => Equals(_hasHighSpeedInternet, value),
                    () => { _certification.Customer.Chs = (_hasHighSpeedInternet = value) == true ? Service.HighSpeedInternet : Service.TelephoneService; },
                    nameof(HasHighSpeedInternet));
            }
        }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        [Required(
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.Error_FieldRequired))]
        [Display(
            ResourceType = typeof(Resources),
            Name = nameof(Resources.Label_LastName))]
        public string LastName
        {
            get
            {
                return _certification.Customer.LastName;
            }
            set
            {
                SetProperty(
                    () => Equals(_certification.Customer.LastName, value),
                    () => { _certification.Customer.LastName = value; },
                    nameof(LastName));
            }
        }

        /// <summary>
        /// Gets or sets the notes.
        /// </summary>
        public string Notes
        {
            get
            {
                return _certification.Customer.Notes;
            }
            set
            {
                SetProperty(
                    () => Equals(_certification.Customer.Notes, value),
                    () => { _certification.Customer.Notes = value; },
                    nameof(Notes));
            }
        }

        /// <summary>
        /// Gets or sets the phone number.
        /// </summary>
        [RegularExpression(
            @"^\(?([0-9]{3})\)?[-. ]?([0-9]{3})[-. ]?([0-9]{4})$",
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.Error_InvalidFormat))]
        [Required(
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.Error_FieldRequired))]
        [Display(
            ResourceType = typeof(Resources),
            Name = nameof(Resources.Label_PhoneNumber))]
        public string PhoneNumber
        {
            get
            {
                // When nothing has been typed but the customer already has a positive telephone
                // number, that number is formatted through the converter for display; a zero or
                // negative number falls through and returns the empty local text.
                if (string.IsNullOrEmpty(_phoneNumber) && _certification.Customer.Telephone > 0)
                {
                    return _phoneNumberConverter.Convert(_certification.Customer.Telephone);
                }

                return _phoneNumber;
            }
            set
            {
                SetProperty(
                    () => Equals(_phoneNumber, value),
                    () => { _certification.Customer.Telephone = _phoneNumberConverter.ConvertBack(_phoneNumber = value); },
                    nameof(PhoneNumber));
            }
        }

        /// <summary>
        /// Gets the collection of phone number suggestions.
        /// </summary>
        public IEnumerable<PhoneNumberViewModel> PhoneNumbers { get; private set; }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        [Required(
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.Error_FieldRequired))]
        [Display(
            ResourceType = typeof(Resources),
            Name = nameof(Resources.Label_State))]
        public string State
        {
            get
            {
                return _certification.Customer.State;
            }
            set
            {
                SetProperty(
                    () => Equals(_certification.Customer.State, value),
                    () => { _certification.Customer.State = value; },
                    nameof(State));
            }
        }

        /// <summary>
        /// Gets or sets the zip code.
        /// </summary>
        [RegularExpression(
            @"^\d{5}(-\d{4})?$",
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.Error_InvalidFormat))]
        [Required(
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.Error_FieldRequired))]
        [Display(
            ResourceType = typeof(Resources),
            Name = nameof(Resources.Label_ZipCode))]
        public string ZipCode
        {
            get
            {
                return _certification.Customer.Zip;
            }
            set
            {
                SetProperty(
                    () => Equals(_certification.Customer.Zip, value),
                    () => { _certification.Customer.Zip = value; },
                    nameof(ZipCode));
            }
        }

        /// <summary>
        /// Initializes a new instance of the PatientWizardPageViewModel class.
        /// </summary>
        public PatientWizardPageViewModel(ThirdPartyCertification certification, IEnumerable<PelsaVanModel> pelsaVanModels, IPhoneNumberConverter phoneNumberConverter, Patient patient = null)
        {
            // This check comes first because the next line writes into the certification.
            _certification = certification ?? throw new ArgumentNullException(nameof(certification));

            // Any Customer already on the certification is replaced. This must happen before any
            // property setter runs, since every setter dereferences Customer.
            _certification.Customer = new Customer();
            // A new no-preference entry is created and selected as the customer's initial phone
            // model.
            PelsaVanModelItem = CreateNoPreferencePelsaVanModel();

            // The same instance is placed at the head of the list, ahead of the supplied models.
            // Concat is deferred, so the supplied sequence is enumerated again each time
            // PelsaVanModels is enumerated.
            PelsaVanModels = new[] { PelsaVanModelItem }.Concat(pelsaVanModels ?? throw new ArgumentNullException(nameof(pelsaVanModels)));
            // The converter must be assigned before SetPatientInformation, which calls it for
            // every phone number it finds.
            _phoneNumberConverter = phoneNumberConverter ?? throw new ArgumentNullException(nameof(phoneNumberConverter));

            // Patient is optional; when it is null, every field is set to null and no phone
            // suggestions are built.
            SetPatientInformation(patient);
        }

        /// <summary>
        /// Creates a PelsaVan 800 model to express "no phone preference."
        /// </summary>
        /// <returns>A PelsaVan 800 model to express "no phone preference".</returns>
        private PelsaVanModel CreateNoPreferencePelsaVanModel()
        {
            // A new instance is returned on each call, with its name and description taken from
            // the localized resources.
            return new PelsaVanModel
            {
                ModelName = Resources.Label_PhonePreferenceNone,
                Description = Resources.Label_PhonePreferenceNoneDescription
            };
        }

        /// <summary>
        /// Sets the Noah account information.
        /// </summary>
        /// <param name="patient">The information about the current Noah Patient.</param>
        private void SetPatientInformation(Patient patient)
        {
            // Each value goes through its property setter and so into the new Customer; a null
            // patient makes every ?. yield null.
            AddressLine1 = patient?.Address1;
            AddressLine2 = patient?.Address2;
            City = patient?.City;
            FirstName = patient?.FirstName;
            LastName = patient?.LastName;
            State = patient?.Province;
            ZipCode = patient?.PostalCode;
            EmailAddress = patient?.Email;

            // Suggestions are built in a fixed order of home, mobile, then work, and any number
            // that is null or whitespace is skipped.
            var phoneNumbers = new List<PhoneNumberViewModel>();

            if (!string.IsNullOrWhiteSpace(patient?.HomeTelephone))
            {
                // Converting to the numeric form and back normalizes the patient's text into the
                // converter's display format, so each suggestion looks like what the PhoneNumber
                // getter would produce.
                phoneNumbers.Add(new PhoneNumberViewModel(_phoneNumberConverter.Convert(_phoneNumberConverter.ConvertBack(patient.HomeTelephone)), Resources.Label_PhoneNumberHome));
            }

            if (!string.IsNullOrWhiteSpace(patient?.MobileTelephone))
            {
                phoneNumbers.Add(new PhoneNumberViewModel(_phoneNumberConverter.Convert(_phoneNumberConverter.ConvertBack(patient.MobileTelephone)), Resources.Label_PhoneNumberMobile));
            }

            if (!string.IsNullOrWhiteSpace(patient?.WorkTelephone))
            {
                phoneNumbers.Add(new PhoneNumberViewModel(_phoneNumberConverter.Convert(_phoneNumberConverter.ConvertBack(patient.WorkTelephone)), Resources.Label_PhoneNumberWork));
            }

            // The suggestions are published before the selection is made, so the initial phone
            // number is always one of them.
            PhoneNumbers = phoneNumbers;
            // The first suggestion becomes the phone number, or null when there are none; going
            // through the setter also stores the numeric telephone. For example, with a blank home
            // number and a mobile number present, the mobile number is preselected.
            PhoneNumber = phoneNumbers.FirstOrDefault()?.PhoneNumber;
        }
    }
}
