/*
 * WPF value converters turn layout values and colors into short editable strings and parse those
 * strings back. Numbers are written with the invariant culture and read with Conversion.Val, which
 * also expects a dot as decimal separator, so the text round-trips across cultures. On input they
 * cannot handle, the corner radius and grid length converters return null, the thickness converter
 * throws InvalidCastException, and the brush and color converters fall back to Transparent.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls
{
    /// <summary>
    /// Writes one number when all four corners match. Otherwise it writes four numbers in TopLeft,
    /// TopRight, BottomRight, BottomLeft order, the order the four-argument CornerRadius
    /// constructor in ConvertBack takes.
    /// </summary>
    public class MyCornerRadiusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CornerRadius v && targetType == typeof(string))
            {
                if (v.BottomLeft == v.BottomRight && v.BottomLeft == v.TopLeft && v.BottomLeft == v.TopRight)
                    return FormattableString.Invariant($"{v.TopLeft}");
                else
                    return FormattableString.Invariant($"{v.TopLeft},{v.TopRight},{v.BottomRight},{v.BottomLeft}");
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string str && targetType == typeof(CornerRadius))
            {
                // Only one or four parts are accepted, so "4,0" returns null. Val reads the
                // leading number of each part and gives 0 for text that has none.
                string[] parts = Strings.Split(str, ",");
                if (parts.Length == 1)
                    return new CornerRadius(Conversion.Val(parts[0]));
                else if (parts.Length == 4)
                    return new CornerRadius(Conversion.Val(parts[0]), Conversion.Val(parts[1]), Conversion.Val(parts[2]), Conversion.Val(parts[3]));
            }
            return null;
        }
    }

    /// <summary>
    /// Writes Auto as "A", a star length as its factor followed by "*", and a pixel length as a
    /// plain number. A 2* length gives "2*", and 100 pixels gives "100".
    /// </summary>
    public class MyGridLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is GridLength v && targetType == typeof(string))
            {
                string s;
                if (v.IsAuto)
                    s = "A";
                else
                {
                    s = v.Value.ToString(CultureInfo.InvariantCulture);
                    if (v.IsStar)
                        s += "*";
                }
                return s;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string str && targetType == typeof(GridLength))
            {
                var text = Strings.Trim(str);
                // Any text starting with "a" or "A" means Auto. Empty or blank text gives a pixel
                // length of 0.
                if (Operators.CompareString(Strings.Left(text, 1).ToLower(), "a", false) == 0)
                    return new GridLength(1.0, GridUnitType.Auto);
                else if (Operators.CompareString(Strings.Right(text, 1), "*", false) == 0)
                {
                    // The trailing "*" is removed before parsing, and "*" alone becomes a star of
                    // 1.
                    text = Strings.Mid(text, 1, text.Length - 1);
                    // With "2.5*" the text becomes "2.5", and the result is a star of 2.5.
                    return new GridLength(text.Length == 0 ? 1.0 : Conversion.Val(text), GridUnitType.Star);
                }
                else
                    return new GridLength(Conversion.Val(text), GridUnitType.Pixel);
            }
            return null;
        }
    }

    /// <summary>
    /// Writes the shortest form. All sides equal give one number; left equal to right and top equal
    /// to bottom give "horizontal,vertical"; anything else gives four numbers in Left, Top, Right,
    /// Bottom order. A margin of 4,8,4,8 becomes "4,8".
    /// </summary>
    public class MyThicknessConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Thickness v && targetType == typeof(string))
            {
                if (v.Left == v.Top && v.Left == v.Right && v.Left == v.Bottom)
                    return FormattableString.Invariant($"{v.Left}");
                else if (v.Left == v.Right && v.Top == v.Bottom)
                    return FormattableString.Invariant($"{v.Left},{v.Top}");
                else
                    return FormattableString.Invariant($"{v.Left},{v.Top},{v.Right},{v.Bottom}");
            }
            else
                throw new InvalidCastException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string str && targetType == typeof(Thickness))
            {
                // The two-part form is read back as left/right then top/bottom, so "4,8" gives
                // 4,8,4,8. Three parts, or more than four, throw.
                string[] parts = Strings.Split(str, ",");
                if (parts.Length == 1)
                    return new Thickness(Conversion.Val(parts[0]));
                else if (parts.Length == 2)
                    return new Thickness(Conversion.Val(parts[0]), Conversion.Val(parts[1]), Conversion.Val(parts[0]), Conversion.Val(parts[1]));
                else if (parts.Length == 4)
                    return new Thickness(Conversion.Val(parts[0]), Conversion.Val(parts[1]), Conversion.Val(parts[2]), Conversion.Val(parts[3]));
                else
                    throw new InvalidCastException();
            }
            else
                throw new InvalidCastException();
        }
    }

    /// <summary>
    /// Only a SolidColorBrush is named, by passing its Color to NamedColors.ToName. Any other
    /// brush, or a target type other than string, yields the Transparent brush.
    /// </summary>
    public class NamedBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(string) && value is SolidColorBrush brush)
                return NamedColors.ToName(brush.Color);
            else
                return Brushes.Transparent!;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(Brush) && value is string str)
            {
                // FromName returns null for text it cannot map, and that case falls through to the
                // Transparent brush.
                Color? color = NamedColors.FromName(str);
                if (color != null)
                    return new SolidColorBrush(color.Value);
            }
            return Brushes.Transparent!;
        }
    }

    /// <summary>
    /// Same as NamedBrushConverter but on Color values. Unmatched input in either direction
    /// converts to Colors.Transparent.
    /// </summary>
    public class NamedColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(string) && value is Color color)
                return NamedColors.ToName(color);

            return Colors.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(Color) && value is string str)
            {
                Color? color = NamedColors.FromName(str);
                if (color != null)
                    return color.Value;
            }
            return Colors.Transparent;
        }
    }
}
