/*
 * Converts between a TextBlock and a string such as "L,text", "R,text" or "C,text", where the
 * leading letter records the block's TextAlignment. Convert writes the prefix followed by the
 * text. ConvertBack reads the letter back and builds the element through mSupport.StringTitle.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Melriria.WPF;
using Microsoft.VisualBasic.CompilerServices;
using Strings = Microsoft.VisualBasic.Strings;

namespace Melriria.WPF.Controls
{
    public class StringTitleConverter : IValueConverter
    {
        public StringTitleConverter()
        {
        }

        // Object To String
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object outp;
            // set default value
            outp = string.Empty;
            // Any other target type or value gives an empty string rather than null.
            if (targetType == typeof(string) && value is TextBlock)
            {
                {
                    var withBlock = (TextBlock)value;
                    string s = string.Empty;
                    TextAlignment raA = withBlock.TextAlignment;
                    // Justify and any other alignment get no prefix, so ConvertBack reads such
                    // output as Left with the whole string as text.
                    if (raA == TextAlignment.Left)
                    {
                        s = "L,";
                    }
                    else if (raA == TextAlignment.Right)
                    {
                        s = "R,";
                    }
                    else if (raA == TextAlignment.Center)
                    {
                        s = "C,";
                    }
                    s = s + withBlock.Text;
                    outp = s;
                }
            }
            return outp;
        }

        // String to TextAlignment, string
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object outp;
            if (targetType == typeof(FrameworkElement) && value is string)
            {
                object t;
                TextAlignment mt = TextAlignment.Left;
                // InStr is 1-based, so 0 means there is no comma and the whole string is kept as
                // text with Left alignment.
                int f = Strings.InStr(Conversions.ToString(value), ",", Microsoft.VisualBasic.CompareMethod.Binary);
                if (f > 0)
                {
                    string lt;
                    // Only the first character is checked, ignoring case. An unknown letter keeps
                    // Left, but the text before the comma is still dropped.
                    lt = Strings.LCase(Conversions.ToString(Conversions.ToString(value)[0]));
                    if (lt.Equals("l"))
                    {
                        mt = TextAlignment.Left;
                    }
                    else if (lt.Equals("r"))
                    {
                        mt = TextAlignment.Right;
                    }
                    else if (lt.Equals("c"))
                    {
                        mt = TextAlignment.Center;
                    }
                    // Mid is 1-based, so f + 1 starts just past the comma. For "R, Total", f is 2,
                    // Mid gives " Total", and trimming leaves "Total".
                    value = Strings.Trim(Strings.Mid(Conversions.ToString(value), checked(f + 1)));
                }
                t = mSupport.StringTitle(Conversions.ToString(value), mt);
                outp = t;
            }
            else
            {
                // Other target types or non-string values give null.
                outp = null;
            }
            return outp;
        }
    }

    //----------------------------------------------------------------------------------------------------
    // Title from <Left/Right/Center>, <content text>
    // Usage: <TextBlock Text="L, Content" />
    //----------------------------------------------------------------------------------------------------
}
