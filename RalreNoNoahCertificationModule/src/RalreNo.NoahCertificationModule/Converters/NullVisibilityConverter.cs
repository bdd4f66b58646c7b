/*
 * Closes the generic null value converter base over WPF Visibility results.
 */
using System.Windows;

namespace RalreNo.NoahCertificationModule.Converters
{
    public class NullVisibilityConverter : NullValueConverter<Visibility>
    {
    }
}
