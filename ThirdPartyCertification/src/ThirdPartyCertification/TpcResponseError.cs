/*
 * One error entry: the numeric ID comes from the id attribute and the text from the element's
 * content.
 */
using System.Xml.Serialization;

namespace PelsaVan.ThirdPartyCertification
{
    public class TpcResponseError
    {
        [XmlAttribute("id")]
        public int ErrorCode { get; set; }

        [XmlText]
        public string Message { get; set; }
    }
}
