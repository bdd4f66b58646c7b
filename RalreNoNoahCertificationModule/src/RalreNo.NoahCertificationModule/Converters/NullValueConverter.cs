/*
 * Maps a bound value to NullValue when it is null and to NotNullValue otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace RalreNo.NoahCertificationModule.Converters
{
    public class NullValueConverter<T> : IValueConverter
    {
        public T NullValue { get; set; }

        public T NotNullValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value == null) ? NullValue : NotNullValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-null choice cannot be turned back into the original value, so two-way
            // bindings through this converter throw.
            throw new NotSupportedException();
        }
    }
}
