/*
 * Describes one selectable model read from a model element of the XML reply; a Customer posts its
 * ModelId as the modeltypes field.
 */
using System.Xml.Serialization;

namespace PelsaVan.ThirdPartyCertification
{
    public class PelsaVanModel
    {
        [XmlElement("capteldesc")]
        public string Description { get; set; }

        [XmlElement("captelimage")]
        public string ImageUrl { get; set; }

        [XmlElement("captelmodel")]
        public string ModelName { get; set; }

        [XmlElement("captelmodelid")]
        public int ModelId { get; set; }
    }
}
