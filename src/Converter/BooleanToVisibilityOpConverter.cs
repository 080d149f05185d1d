/*
 * Inverse of the plain visibility mapping: true gives Collapsed and false gives Visible. A string
 * parameter of true flips it again. Non-boolean values and a null bool? count as false, so they
 * show as Visible.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace MPAtool2.Converter
{
    public sealed class BooleanToVisibilityOpConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool flag = false;
            if (value is bool)
            {
                flag = (bool)value;
            }
            else if (value is bool?)
            {
                bool? nullable = (bool?)value;
                flag = nullable.GetValueOrDefault();
            }

            if (parameter != null)
            {
                // Same parsing rule as the other converters: a string parameter that is not true
                // or false, ignoring case, throws.
                if (bool.Parse((string)parameter))
                {
                    flag = !flag;
                }
            }

            if (flag)
            {
                return Visibility.Collapsed;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Collapsed maps back to true, and any other value maps to false before the optional
            // inversion.
            bool result = (value is Visibility) && (((Visibility)value) == Visibility.Collapsed);

            if (parameter != null)
            {
                if (bool.Parse(parameter.ToString()))
                {
                    result = !result;
                }
            }

            return result;
        }
    }
}
