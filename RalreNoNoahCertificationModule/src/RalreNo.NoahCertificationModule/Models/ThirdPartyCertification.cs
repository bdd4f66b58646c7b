/*
 * Holds one third-party certification submission: customer and professional records from the
 * aliased Certification namespace, a confirmation number, submission date and agreement flag. The
 * statement text is set once in the constructor and has no setter, while the reference code and
 * provider name are read from the module's resources on each access.
 */
using System;

using Certification = PelsaVan.ThirdPartyCertification;
using Properties = RalreNo.NoahCertificationModule.Properties;

namespace RalreNo.NoahCertificationModule.Models
{
    public class ThirdPartyCertification
    {
        //Reference properties
        public Certification.Customer Customer { get; set; }
        public int ConfirmationNumber { get; set; }
        public DateTime DateSubmitted { get; set; }
        public bool HearingLossCertificationAgreement { get; set; }
        public string HearingLossCertificationStatement { get; }
        public string InternalReferenceCode { get { return Properties.Resources.Label_InternalReferenceCodeValue; } }
        public Certification.Professional Professional { get; set; }
        public string ServiceProvider { get { return Properties.Resources.Label_ModuleCompanyName; } }

        public ThirdPartyCertification(string hearingLossCertificationStatement)
        {
            // Whitespace-only text is rejected as well as null or empty, so an instance always
            // carries a non-blank statement.
            if (string.IsNullOrWhiteSpace(hearingLossCertificationStatement) == false)
            {
                this.HearingLossCertificationStatement = hearingLossCertificationStatement;
            }
            else
            {
                throw new ArgumentException("Value cannot be null or empty.", nameof(hearingLossCertificationStatement));
            }
        }
    }
}
