/*
 * success and error map from the status attribute; when it is absent, Undefined stays and
 * PostAsync does not throw.
 */
using System.Xml.Serialization;

namespace PelsaVan.ThirdPartyCertification
{
    public enum TpcResponseStatus
    {
        Undefined = 0,

        [XmlEnum(Name = "success")]
        Success,

        [XmlEnum(Name = "error")]
        Error
    }
}
