/*
 * Closes the generic boolean value converter base over WPF Visibility results.
 */
using System.Windows;

namespace RalreNo.NoahCertificationModule.Converters
{
    public class BooleanVisibilityConverter : BooleanValueConverter<Visibility>
    {
    }
}
