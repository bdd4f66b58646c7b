/*
 * Maps the tpc XML reply that carries the verbiage text in its fccverbiage element.
 */
using System.Xml.Serialization;

namespace PelsaVan.ThirdPartyCertification
{
    [XmlRoot("tpc")]
    public class FccVerbiageResponse : TpcResponse
    {
        [XmlElement("fccverbiage")]
        public string FccVerbiage { get; set; }
    }
}
