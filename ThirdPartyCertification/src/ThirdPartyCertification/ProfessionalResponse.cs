/*
 * Maps the tpc reply for a saved professional and takes the new account ID from the profacctid
 * attribute.
 */
using System.Xml.Serialization;

namespace PelsaVan.ThirdPartyCertification
{
    [XmlRoot("tpc")]
    public class ProfessionalResponse : TpcResponse
    {
        [XmlAttribute("profacctid")]
        public int ProfAcctId { get; set; }
    }
}
