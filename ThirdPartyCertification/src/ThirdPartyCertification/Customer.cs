/*
 * Holds a customer's details for certification and exposes them through ICustomerParameters, whose
 * explicit members turn the Service enum and the chosen model into nullable values. TpcService
 * posts each non-null value as a form field, so a null result leaves that field out.
 */
using System.Diagnostics.CodeAnalysis;

namespace PelsaVan.ThirdPartyCertification
{
    public class Customer : ICustomerParameters
    {
        public string Address { get; set; }

        public string Address2 { get; set; }

        public PelsaVanModel PelsaVanModel { get; set; }

        public Service Chs { get; set; }

        /// <summary>
        /// Undefined becomes null so no chs field is posted; otherwise the enum's number is sent,
        /// e.g. HighSpeedInternet posts "2".
        /// </summary>
        int? ICustomerParameters.Chs
        {
            get
            {
                if (Chs == Service.Undefined)
                    return null;
                return (int)Chs;
            }
        }

        public string City { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        string ICustomerParameters.ModelTypes
        {
            get
            {
                // A missing model or a ModelId of 0 both give null, so modeltypes is omitted
                // rather than sent as "0".
                if (PelsaVanModel == null || PelsaVanModel.ModelId == 0)
                    return null;
                return PelsaVanModel.ModelId.ToString();
            }
        }

        public string Notes { get; set; }

        public int ProfAcctId { get; set; }

        public string State { get; set; }

        public long Telephone { get; set; }

        public string Zip { get; set; }
    }
}
