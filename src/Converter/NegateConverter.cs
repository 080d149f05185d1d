using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MPAtool2.Converter
{
    /// <summary>
    /// Reverses a number or boolean. Supports TimeSpan, Double, Int32, Int64, Boolean, Thickness, and Point.
    /// </summary>
    /// <remarks>
    /// http://silverlight.codeplex.com/wikipage?title=NegateConverter
    /// </remarks>
    public sealed class NegateConverter : IValueConverter
    {
        /// <summary>
        /// Gets the default instance of the NegateConverter.
        /// </summary>
        public static readonly NegateConverter Default = new NegateConverter();

        /// <summary>
        /// Initializes a new instance of the NegateConverter class.
        /// </summary>
        public NegateConverter()
        {
        }

        /// <summary>
        /// Modifies the source data before passing it to the target for display in the UI.
        /// </summary>
        /// <param name="value">The source data being passed to the target.</param>
        /// <param name="targetType">The type of the target property, as a type reference (Type in Visual Basic).</param>
        /// <param name="parameter">An optional parameter to be used in the converter logic.</param>
        /// <param name="culture">The culture of the conversion.</param>
        /// <returns>The value to be passed to the target dependency property.</returns>
        /// <exception cref="ArgumentException">The type of value is not supported.</exception>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null input gives null, so ConvertBack also passes null through.
            if (value == null)
            {
                return null;
            }

            if (value is double)
            {
                return Negate((double)value);
            }

            if (value is int)
            {
                return Negate((int)value);
            }

            if (value is bool)
            {
                return Negate((bool)value);
            }

            if (value is long)
            {
                return Negate((long)value);
            }

            // This check comes after the specific types because int, long, double and bool are
            // IConvertible too; it catches other numeric types such as float, short or decimal.
            if (value is IConvertible)
            {
                return Negate((IConvertible)value, culture);
            }

            if (value is TimeSpan)
            {
                return Negate((TimeSpan)value);
            }

            if (value is Point)
            {
                return Negate((Point)value);
            }

            if (value is Thickness)
            {
                return Negate((Thickness)value);
            }

            // Types matching none of the checks above, for example string values that cannot
            // become decimal, end in an exception instead.
            throw new ArgumentException("Cannot negate " + value.GetType() + ".", "value");
        }

        /// <summary>
        /// Modifies the target data before passing it to the source object. This method is called only in TwoWay bindings.
        /// </summary>
        /// <param name="value">The target data being passed to the source.</param>
        /// <param name="targetType">The type of the target property, as a type reference (Type in Visual Basic).</param>
        /// <param name="parameter">An optional parameter to be used in the converter logic.</param>
        /// <param name="culture">The culture of the conversion.</param>
        /// <returns>The value to be passed to the source object.</returns>
        /// <exception cref="ArgumentException">The type of value is not supported.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Negation undoes itself, so converting back is the same operation.
            return Convert(value, targetType, parameter, culture);
        }

        private static TimeSpan Negate(TimeSpan value)
        {
            return value.Negate();
        }

        private static Point Negate(Point value)
        {
            return new Point(-value.X, -value.Y);
        }

        private static Thickness Negate(Thickness value)
        {
            return new Thickness(-value.Left, -value.Top, -value.Right, -value.Bottom);
        }

        private static bool Negate(bool value)
        {
            return !value;
        }

        private static int Negate(int value)
        {
            // int.MinValue stays int.MinValue because its negation overflows without a check.
            return -value;
        }

        private static long Negate(long value)
        {
            return -value;
        }

        private static double Negate(double value)
        {
            return -value;
        }

        /// <summary>
        /// Goes through decimal and back to the original type code, so a float of 2.5 gives -2.5 as
        /// a float; unsigned types or values outside the decimal range throw.
        /// </summary>
        private static object Negate(IConvertible value, IFormatProvider formatProvider)
        {
            TypeCode typeCode = value.GetTypeCode();
            decimal d = value.ToDecimal(formatProvider);
            decimal result = Decimal.Negate(d);
            return System.Convert.ChangeType(result, typeCode, formatProvider);
        }
    }
}
