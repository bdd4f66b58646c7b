/*
 * Configuration section that supplies the API base address and license to TpcService; both
 * attributes are marked required, and each getter returns the stored value as a string.
 */
using System.Configuration;

namespace PelsaVan.ThirdPartyCertification
{
    public class TpcConfiguration : ConfigurationSection
    {
        [ConfigurationProperty("apiBaseAddress", IsRequired = true)]
        public string ApiBaseAddress
        {
            get { return this["apiBaseAddress"] as string; }
        }

        [ConfigurationProperty("apiLicense", IsRequired = true)]
        public string ApiLicense
        {
            get { return this["apiLicense"] as string; }
        }
    }
}
