/*
 * A one-way WPF value converter that multiplies a double bound value by a factor given as the
 * converter parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace OFD_Prisabex
{
    public class WidthPercentageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter is a fraction, so 0.7 turns 400 into 280. A non-double value or an
            // unparsable parameter returns DoNothing, which leaves the target value unchanged.
            if (value is double width && double.TryParse(parameter?.ToString(), out double percent))
            {
                return width * percent;
            }
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
