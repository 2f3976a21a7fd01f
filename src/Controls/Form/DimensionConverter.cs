/*
 * Adds the converter parameter to a numeric value, except that a negative parameter is applied
 * only when the value lies above it. The value is returned as a double, and converting back always
 * yields null.
 */
using System;

using System.Windows.Data;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    public class DimensionConverter : System.Windows.Data.IValueConverter
    {
        public DimensionConverter()
        {
        }

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double v = Conversions.ToDouble(value);
            double p = Conversions.ToDouble(parameter);

            // Example: value 100 with parameter -20 gives 80; value -30 with parameter -20 is not
            // above it, so -30 comes back unchanged; value 50 with parameter 10 gives 60.
            if (p < 0d)
            {
                if (v > p)
                    return v + p;
                else
                    return v;
            }
            else
                return v + p;

        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
