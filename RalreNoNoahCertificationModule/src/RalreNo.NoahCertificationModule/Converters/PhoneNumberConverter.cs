/*
 * Formats a 64-bit phone number for WPF binding and parses edited text back into a number. The
 * explicit IValueConverter members cast the boxed value and delegate to the typed overloads.
 */
using System;
using System.Globalization;
using System.Linq;

namespace RalreNo.NoahCertificationModule.Converters
{
    [System.Windows.Data.ValueConversion(typeof(Int64), typeof(string))]
    public class PhoneNumberConverter : IPhoneNumberConverter
    {
        public string Convert(Int64 value)
        {
            // Zero maps to an empty string, so an unset number shows blank.
            String phoneNumber = (value == 0) ? String.Empty : value.ToString();

            // Only a ten-character result gets the mask, e.g. 5551234567 becomes (555) 123-4567;
            // other lengths stay plain digits.
            if (phoneNumber.Length == 10)
            {
                phoneNumber = value.ToString("(000) 000-0000");
            }

            return phoneNumber;
        }

        public Int64 ConvertBack(string value)
        {
            Int64 converted;
            // Non-digits are stripped first; if parsing fails (empty or too large), TryParse
            // leaves converted at 0.
            Int64.TryParse(new string(value.Where(c => char.IsDigit(c)).ToArray()), out converted);
            return converted;
        }

        object System.Windows.Data.IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert((Int64)value);
        }

        object System.Windows.Data.IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertBack((string)value);
        }
    }
}
