/*
 * Immutable address for binding, compared by value. Two instances are equal when all six strings
 * match, so separately built copies of the same address count as one in comparisons, hash sets and
 * selection.
 */
using System;

namespace RalreNo.NoahCertificationModule.ViewModels
{
    public class BusinessAddressViewModel : ViewModel
    {
        public string BusinessName { get; }

        public string AddressLine1 { get; }

        public string AddressLine2 { get; }

        public string City { get; }

        public string State { get; }

        public string ZipCode { get; }

        public BusinessAddressViewModel(string businessName, string addressLine1, string addressLine2, string city, string state, string zipCode)
        {
            BusinessName = businessName;
            AddressLine1 = addressLine1;
            AddressLine2 = addressLine2;
            City = city;
            State = state;
            ZipCode = zipCode;
        }

        /// <summary>
        /// Tuple equality compares each string ordinally and case-sensitively and treats two nulls
        /// as equal, so a city of "A" differs from one of "a".
        /// </summary>
        private Tuple<string, string, string, string, string, string> Key
        {
            get { return Tuple.Create(BusinessName, AddressLine1, AddressLine2, City, State, ZipCode); }
        }

        public override bool Equals(object obj)
        {
            // Any other object, or null, gives a null key, which never equals a real tuple, so
            // Equals returns false.
            return Equals(Key, (obj as BusinessAddressViewModel)?.Key);
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }
    }
}
