namespace RalreNo.NoahCertificationModule.ViewModels {
    using System;
    using System.Linq;
    using RalreNo.NoahCertificationModule.Converters;
    using RalreNo.NoahCertificationModule.Models;
    using RalreNo.NoahCertificationModule.Properties;

    /// <summary>Represents a view that consolidates the information provided by the user in the process of certifying.</summary>
    public class ConfirmationWizardPageViewModel : ViewModel {
        /// <summary>
        /// Every property reads through to this certification on each access, so the page shows
        /// later changes to it. Only the occupation name is cached.
        /// </summary>
        private readonly ThirdPartyCertification _certification;

        /// <summary>The service used to convert phone numbers between formats.</summary>
        private readonly IPhoneNumberConverter _phoneNumberConverter;
        
        /// <summary>Represents the display name of the assigned professional's profession.</summary>
        private string _professionalOccupation;

        /// <summary>Gets the confirmation number that was provided by the Third-Party Certification service.</summary>
        public int ConfirmationNumber { get { return _certification.ConfirmationNumber; } }
        
        /// <summary>Gets the date that the user was submitted to the Third-Party Certification service.</summary>
        public DateTime DateSubmitted { get { return _certification.DateSubmitted; } }
        
        /// <summary>Gets a flag that indicates if the hearing loss certification was agreed to.</summary>
        public bool HearingLossCertificationAgreement { get { return _certification.HearingLossCertificationAgreement; } }

        /// <summary>Gets an internal code that is tracked by NOAH.</summary>
        public string InternalReferenceCode { get { return _certification.InternalReferenceCode; } }
        
        /// <summary>Gets the full name and title of the patient.</summary>
        public string PatientFullName {
            get {
                return BuildFullNameWithTitle(_certification.Customer.FirstName, _certification.Customer.LastName);
            }
        }

        /// <summary>
        /// No business name is passed, so the patient block starts with the first address line.
        /// </summary>
        public string PatientFullAddressAndContactInfo {
            get {
                return BuildFullAddressWithContactInfo(_certification.Customer.Address, _certification.Customer.Address2, _certification.Customer.City, _certification.Customer.State, _certification.Customer.Zip, _certification.Customer.Telephone, _certification.Customer.Email);
            }
        }
        
        /// <summary>Gets a flag that indicates if the patient can subscribe to high speed internet.</summary>
        public bool PatientHasHighSpeedInternet { get { return _certification.Customer.Chs == PelsaVan.ThirdPartyCertification.Service.HighSpeedInternet; } }

        /// <summary>Gets the patient's notes about the certification and caption[s].</summary>
        public string PatientNotes { get { return _certification.Customer.Notes; } }
        
        /// <summary>
        /// Null when the customer has no phone model set.
        /// </summary>
        public string PatientPhonePreference {
            get {
                return _certification.Customer.PelsaVanModel?.ModelName;
            }
        }
        
        public string ProfessionalFullNameAndTitle {
            get {
                return BuildFullNameWithTitle(_certification.Professional.FirstName, _certification.Professional.LastName, _certification.Professional.Title);
            }
        }
        
        public string ProfessionalFullAddressAndContactInfo {
            get {
                return BuildFullAddressWithContactInfo(_certification.Professional.Address, _certification.Professional.Address2, _certification.Professional.City, _certification.Professional.State, _certification.Professional.Zip, _certification.Professional.Telephone, _certification.Professional.Email, _certification.Professional.BusinessName);
            }
        }
        
        /// <summary>Gets the display name of the assigned professional's profession.</summary>
        public string ProfessionalOccupation {
            get {
                // Computed once and kept, so a later change to the professional's profession is
                // not shown. A null display name is recomputed on each read.
                return _professionalOccupation ?? (_professionalOccupation = new ProfessionViewModel(_certification.Professional.Profession).DisplayName);
            }
        }

        public string OutreachEducator {
            get {
                return _certification.Professional.OeiRepCode;
            }
        }

        public string ServiceProvider {
            get {
                return _certification.ServiceProvider;
            }
        }

        /// <summary>Instantiates a new instance of the <see cref="ConfirmationWizardPageViewModel"/> class.</summary>
        public ConfirmationWizardPageViewModel(ThirdPartyCertification certification, IPhoneNumberConverter phoneNumberConverter) {
            // Both dependencies are required because the getters and builders use them without
            // null checks.
            _certification = certification ?? throw new ArgumentNullException(nameof(certification));
            _phoneNumberConverter = phoneNumberConverter ?? throw new ArgumentNullException(nameof(phoneNumberConverter));
        }
        
        /// <summary>
        /// Creates a string that includes the specified title after the combination of the specified first and last names.
        /// </summary>
        /// <param name="firstName">The first name of the person for which the string is created.</param>
        /// <param name="lastName">The last name of the person for which the string is created.</param>
        /// <param name="title">The optional title of the person.</param>
        /// <returns>A string that represents the first name, the last name and the title.</returns>
        private string BuildFullNameWithTitle(string firstName, string lastName, string title = null) {
            // The title follows a comma only when it has visible text, giving "First Last, Title"
            // or "First Last". A null name part becomes a blank, so a missing first name leaves a
            // leading space.
            return $"{firstName} {lastName}" + (!string.IsNullOrWhiteSpace(title) ? $", {title}" : string.Empty);
        }

        private string BuildFullAddressWithContactInfo(string addressLine1, string addressLine2, string city, string state, string zipCode, long phoneNumber, string emailAddress, string businessName = null) {
            // Lines run business name, address lines, city line, phone, e-mail, and null or blank
            // entries are dropped. The city line always holds at least ", ", so it is never
            // dropped, even when city, state and zip are all empty.
            return string.Join(Environment.NewLine, new[] {
                businessName,
                addressLine1,
                addressLine2,
                $"{city}, {state} {zipCode}",
                _phoneNumberConverter.Convert(phoneNumber),
                emailAddress,
            }.Where(s => !string.IsNullOrWhiteSpace(s)));
        }
    }
}
