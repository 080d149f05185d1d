/*
 * Turns a boolean binding value into the localized On or Off text, and turns that text back into a
 * boolean. A string parameter that parses as true inverts the result in both directions. A value
 * that is neither bool nor bool? counts as false, and so does a null bool?.
 */
using System;
using System.Windows.Data;
using MPAtool2.Localization;

namespace MPAtool2.Converter
{
    public class BooleanToOnOffConverter : IValueConverter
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
                // The parameter is cast to string, so it must be a string, and bool.Parse throws
                // on any text other than true or false, ignoring case.
                if (bool.Parse((string)parameter))
                {
                    flag = !flag;
                }
            }

            if (flag)
            {
                return AppResources.On;
                
            }
            else
            {
                return AppResources.Off;
               
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only an exact match with AppResources.On gives true; any other text, null or
            // non-string gives false.
            bool result = ((value is string) && ((string)value == AppResources.On))  ;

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
