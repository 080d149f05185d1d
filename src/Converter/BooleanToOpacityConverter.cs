/*
 * Maps a boolean to opacity, 1.0 for true and 0.5 for false. A string parameter "true" inverts the
 * mapping, and ConvertBack reverses it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace MPAtool2.Converter
{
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

            // The parameter must be a string that bool.Parse accepts, or this throws. For example,
            // value true with parameter "True" gives false and therefore 0.5.
            if (parameter != null)
            {
                if (bool.Parse((string)parameter))
                {
                    boolValue = !boolValue;
                }
            }

            // Any value that is not a boolean counts as false, so it dims to 0.5 unless inverted.
            if (boolValue)
            {
                return 1.0;
            }
            return 0.5;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Full opacity gives true, anything else false, before the parameter is applied.
            bool result = (value is double) && ((double)value >= 1);
            if (parameter != null)
            {
                // As in Convert, the parameter must be a string that bool.Parse accepts.
                if (bool.Parse((string)parameter))
                {
                    result = !result;
                }
            }
            return result;
        }
    }
}
