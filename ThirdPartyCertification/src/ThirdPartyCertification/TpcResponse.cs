/*
 * Shared shape of every tpc reply: the status attribute decides success, and on error PostAsync
 * throws using the error and actualerror elements.
 */
using System.Xml.Serialization;

namespace PelsaVan.ThirdPartyCertification
{
    public abstract class TpcResponse
    {
        [XmlAttribute("action")]
        public string Action { get; set; }

        [XmlElement("actualerror")]
        public TpcResponseError ActualError { get; set; }

        [XmlElement("error")]
        public TpcResponseError Error { get; set; }

        [XmlAttribute("status")]
        public TpcResponseStatus Status { get; set; }
    }
}
