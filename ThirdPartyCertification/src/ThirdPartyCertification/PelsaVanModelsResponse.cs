/*
 * Maps the tpc reply whose models element wraps one model element per entry into an array.
 */
using System.Xml.Serialization;

namespace PelsaVan.ThirdPartyCertification
{
    [XmlRoot("tpc")]
    public class PelsaVanModelsResponse : TpcResponse
    {
        [XmlArray("models")]
        [XmlArrayItem("model")]
        public PelsaVanModel[] PelsaVanModels { get; set; }
    }
}
