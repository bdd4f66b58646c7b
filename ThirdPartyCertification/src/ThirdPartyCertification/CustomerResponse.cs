/*
 * Maps the tpc XML reply to a customer submission, carrying its confirmation number.
 */
using System.Xml.Serialization;

namespace PelsaVan.ThirdPartyCertification
{
    [XmlRoot("tpc")]
    public class CustomerResponse : TpcResponse
    {
        public int Confirmation { get; set; }
    }
}
