using System;

namespace RalreNo.NoahCertificationModule.ViewModels
{
    /// <summary>
    /// Provides a phone number view model.
    /// </summary>
    public class PhoneNumberViewModel : ViewModel
    {
        /// <summary>
        /// Stores a reference to the phone number's description.
        /// </summary>
        private readonly string _description;

        /// <summary>
        /// Stores a reference to the phone number.
        /// </summary>
        private readonly string _phoneNumber;

        /// <summary>
        /// Gets the phone number's description.
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
        }

        /// <summary>
        /// Gets the phone number.
        /// </summary>
        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }
        }

        /// <summary>
        /// Initializes a new instance of the PhoneNumberViewModel class.
        /// </summary>
        /// <param name="phoneNumber">The phone number.</param>
        /// <param name="description">The phone number's description.</param>
        public PhoneNumberViewModel(string phoneNumber, string description)
        {
            // Both arguments reject null, so the properties and ToString never return null, though
            // empty strings are still accepted. The fields are readonly, so both values are fixed
            // after construction.
            _phoneNumber = phoneNumber ?? throw new ArgumentNullException(nameof(phoneNumber));
            _description = description ?? throw new ArgumentNullException(nameof(description));
        }

        /// <summary>
        /// Returns the phone number as the view model's string representation.
        /// </summary>
        /// <returns>The phone number as the view model's string representation.</returns>
        public override string ToString()
        {
            // Only the number, without its description, so any display that falls back on ToString
            // shows the bare number. It is never null because the constructor rejects null.
            return _phoneNumber;
        }
    }
}
