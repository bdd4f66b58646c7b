/*
 * Closes the generic boolean value converter base over string results.
 */
namespace RalreNo.NoahCertificationModule.Converters
{
    public class BooleanStringConverter : BooleanValueConverter<string>
    {
    }
}
