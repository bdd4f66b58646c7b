/*
 * Holds a certifying professional's details, which are posted through IProfessionalParameters when
 * saved. SaveProfessionalAsync then writes the returned account ID into ProfAcctId on this same
 * object. It can be cloned and is marked serializable.
 */
using System;

namespace PelsaVan.ThirdPartyCertification
{
    [Serializable]
    public class Professional : IProfessionalParameters, ICloneable
    {
        public string Address { get; set; }

        public string Address2 { get; set; }

        public string BusinessName { get; set; }

        public string City { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string OeiRepCode { get; set; }

        public int ProfAcctId { get; set; }

        public Profession Profession { get; set; }

        /// <summary>
        /// Posts the enum as its integer; Undefined goes out as 0 rather than being omitted, since
        /// an int is never null.
        /// </summary>
        int IProfessionalParameters.Profession
        {
            get
            {
                return (int)Profession;
            }
        }
        
        public long Telephone { get; set; }
        
        public string State { get; set; }
        
        public string Title { get; set; }
        
        public string Zip { get; set; }

        /// <summary>
        /// Returns a shallow member-by-member copy; every field is a string, number or enum, so
        /// changing the copy leaves the original untouched.
        /// </summary>
        public Professional Clone()
        {
            return (this as ICloneable).Clone() as Professional;
        }

        object ICloneable.Clone()
        {
            return MemberwiseClone();
        }
    }
}
