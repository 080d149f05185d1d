/*
 * Rounds a slider's double value to a whole number for display; converting back yields null.
 */
using System;
using System.Windows.Data;

namespace MPAtool2.Converter
{
    public class SliderValueConvertor : IValueConverter
    {
        
        
            public object Convert(object value, Type targetType, object parameter,
                System.Globalization.CultureInfo culture)
            {
                // The value must be a boxed double or the cast throws; midpoints round to even, so
                // 2.5 gives 2 and 3.5 gives 4.
                return Math.Round((double)value);
            }

            public object ConvertBack(object value, Type targetType, object parameter,
                System.Globalization.CultureInfo culture)
            {
                return null;
            }
        
    }
}
