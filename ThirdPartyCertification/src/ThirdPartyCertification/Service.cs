/*
 * Customer service options; Customer posts the number as chs and omits Undefined.
 */
namespace PelsaVan.ThirdPartyCertification
{
    public enum Service
    {
        Undefined = 0,
        TelephoneService = 1,
        HighSpeedInternet = 2,
        ElectricalOutlet = 3
    }
}
