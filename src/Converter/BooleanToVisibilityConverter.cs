/*
 * Maps a boolean binding value to Visible for true and Collapsed for false, and maps back the
 * other way. A string parameter of true inverts the mapping both ways. Anything that is not a
 * bool, and a null bool?, counts as false, so it collapses.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace MPAtool2.Converter
{
    public class BooleanToVisibilityConverter : IValueConverter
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

            if (parameter!=null)
            {
                // The parameter is cast to string and parsed; text other than true or false
                // throws, ignoring case.
                if (bool.Parse((string)parameter))
                {
                    flag = !flag;
                }
            }

            if (flag)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible maps to true; Collapsed, Hidden or a non-Visibility value gives false.
            bool result = (value is Visibility) && (((Visibility)value) == Visibility.Visible);
            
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
