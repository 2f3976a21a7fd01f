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
    /// Four equal corners display as one number; otherwise the order is
    /// TopLeft,TopRight,BottomRight,BottomLeft, the same order ConvertBack reads.
    /// </summary>
    public class MyCornerRadiusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CornerRadius v0 && targetType == typeof(string))
            {
                CornerRadius v = v0;
                if (v.BottomLeft == v.BottomRight && v.BottomLeft == v.TopLeft && v.BottomLeft == v.TopRight)
                    return FormattableString.Invariant($"{v.TopLeft}");
                else
                    return FormattableString.Invariant($"{v.TopLeft},{v.TopRight},{v.BottomRight},{v.BottomLeft}");
            }
            // Returning null for any other source or target type leaves the text empty rather than
            // throwing.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string str && targetType == typeof(CornerRadius))
            {
                // Val reads the leading number and gives 0 for text it cannot read, so a malformed
                // part becomes 0 instead of failing. Counts other than 1 or 4 return null.
                string[] params1 = Strings.Split(Conversions.ToString(value), ",");
                if (params1.Length == 1)
                    return new CornerRadius(Conversion.Val(params1[0]));
                else if (params1.Length == 4)
                    return new CornerRadius(Conversion.Val(params1[0]), Conversion.Val(params1[1]), Conversion.Val(params1[2]), Conversion.Val(params1[3]));
            }
            return null;
        }
    }

    public class MyGridLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Auto is shown as "A", star sizes end in "*" (for example 2* as "2*"), and pixel
            // sizes are the bare number.
            if (value is GridLength v0 && targetType == typeof(string))
            {
                GridLength v = v0;
                string s = string.Empty;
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
                var param1 = Strings.Trim(Conversions.ToString(value));
                // Any text starting with "a" or "A" means Auto. Empty or blank text gives a pixel
                // length of 0.
                if (Operators.CompareString(Strings.Left(param1, 1).ToLower(), "a", false) == 0)
                    return new GridLength(1.0, GridUnitType.Auto);
                else if (Operators.CompareString(Strings.Right(param1, 1), "*", false) == 0)
                {
                    // The trailing "*" is removed before parsing, and "*" alone becomes a star of
                    // 1.
                    param1 = Strings.Mid(param1, 1, param1.Length - 1);
                    return new GridLength(param1.Length == 0 ? 1.0 : Conversion.Val(param1), GridUnitType.Star);
                }
                else
                    return new GridLength(Conversion.Val(param1), GridUnitType.Pixel);
            }
            return null;
        }
    }

    public class MyThicknessConverter : IValueConverter
    {
        /// <summary>
        /// Unlike the corner converter, an unsupported value or target throws instead of returning
        /// null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Thickness v0 && targetType == typeof(string))
            {
                Thickness v = v0;
                // One number means all sides are equal and two numbers mean left/right and
                // top/bottom, which matches the two-part form read back by ConvertBack.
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
                string[] params1 = Strings.Split(Conversions.ToString(value), ",");
                if (params1.Length == 1)
                    return new Thickness(Conversion.Val(params1[0]));
                else if (params1.Length == 2)
                    return new Thickness(Conversion.Val(params1[0]), Conversion.Val(params1[1]), Conversion.Val(params1[0]), Conversion.Val(params1[1]));
                else if (params1.Length == 4)
                    return new Thickness(Conversion.Val(params1[0]), Conversion.Val(params1[1]), Conversion.Val(params1[2]), Conversion.Val(params1[3]));
                else
                    throw new InvalidCastException();
            }
            else
                throw new InvalidCastException();
        }
    }

    public class NamedBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than a solid brush shown as text gives a transparent brush, not a
            // string.
            if (targetType == typeof(string) && value is SolidColorBrush colorBrush1)
                return NamedColors.ToName(colorBrush1.Color);
            else
                return Brushes.Transparent!;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(Brush) && value is string str)
            {
                // A name NamedColors does not know gives a transparent brush, so unknown text is
                // not reported as an error.
                Color? color = NamedColors.FromName(Conversions.ToString(value));
                if (color != null)
                    return new SolidColorBrush(color.Value);
            }
            return Brushes.Transparent!;
        }
    }

    public class NamedColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other value or target type gives Colors.Transparent, which is also the fallback
            // for unknown names in ConvertBack.
            if (targetType == typeof(string) && value is Color color1)
                return NamedColors.ToName((Color)value);

            return Colors.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(Color) && value is string str)
            {
                Color? color = NamedColors.FromName(Conversions.ToString(value));
                if (color != null)
                    return color.Value;
            }
            return Colors.Transparent;
        }
    }
}
