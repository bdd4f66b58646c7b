/*
 * Adds typed Int64 and string conversions alongside WPF's object-based IValueConverter contract.
 */
using System;
using System.Windows.Data;

namespace RalreNo.NoahCertificationModule.Converters
{
    public interface IPhoneNumberConverter : IValueConverter
    {
        String Convert(Int64 value);

        Int64 ConvertBack(String value);
    }
}
