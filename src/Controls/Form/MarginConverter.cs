/*
 * Turns a number into a Thickness whose left side is that number and whose other sides are zero.
 */
using System;

using System.Windows.Data;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    public class MarginConverter  : System.Windows.Data.IValueConverter
    {
        public MarginConverter()
        {
        }

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter is ignored; a value of 12 becomes Thickness(12,0,0,0), shifting
            // content right by 12.
            return new System.Windows.Thickness(Conversions.ToDouble(value),0d,0d,0d);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
