/*
 * Maps a bound bool to one of two configured values of type T; anything other than a bool true,
 * including null, gives FalseValue.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace RalreNo.NoahCertificationModule.Converters
{
    public class BooleanValueConverter<T> : IValueConverter
    {
        public T TrueValue { get; set; }

        public T FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value is bool && (bool)value) ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back gives true only for a value equal to TrueValue, so any other value
            // gives false, even one that does not equal FalseValue.
            return Equals(value, TrueValue);
        }
    }
}
