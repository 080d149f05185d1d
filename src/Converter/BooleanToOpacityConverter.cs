using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace MPAtool2.Converter
{
    /// <summary>
    /// Maps true to full opacity and false to half opacity; a string parameter "True" inverts the
    /// mapping.
    /// </summary>
    public class BooleanToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool boolValue = false;
            if (value is bool)
            {
                boolValue = (bool)value;
            }
            else if (value is bool?)
            {
                boolValue = ((bool?)value).GetValueOrDefault();
            }

            if (parameter != null)
            {
                // The parameter must be a string that bool.Parse accepts, otherwise this throws.
                if (bool.Parse((string)parameter))
                {
                    boolValue = !boolValue;
                }
            }

            if (boolValue)
            {
                // Returns an int for true and a double for false, so the target must accept both.
                return 1;
            }
            return 0.5;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only int input below 1 gives true; a double opacity always yields false before the
            // parameter is applied.
            bool result = (value is int) && ((int)value < 1);
            if (parameter != null)
            {
                // Unlike Convert, the parameter here is cast directly to bool, so a string
                // parameter throws.
                if ((bool)parameter)
                {
                    result = !result;
                }
            }
            return result;
        }
    }
}
