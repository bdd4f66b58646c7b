/*
 * Known top-level error IDs; TpcException maps any other ID to Undefined.
 */
namespace PelsaVan.ThirdPartyCertification
{
    public enum TpcErrorCode
    {
        Undefined = 0,
        SoftwareUpgradeRequired = 200,

        Unknown = 100,
    }
}
