/*
 * Builds a section heading for an ItemForm: a TextBlock holding the title, wrapped in a Border
 * that draws only a bottom rule. Settings come from mGlobal.Defaults under "Form.Column.Heading."
 * keys. CreateControl styles the text, sizes the text and the border together, picks the rule's
 * brush and returns the Border as the column's element.
 */
using Microsoft.VisualBasic.CompilerServices;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Melriria.WPF.Controls.Form
{
    public class HeadingColumnFactory : BaseColumnFactory
    {
        private string _Title;
        private string _BorderBrushStyleName;
        /// <summary>
        /// Width of the underline only; it becomes the bottom edge of the Border's thickness.
        /// </summary>
        private double _Thickness;
        
        public string Title
        {
            get
            {
                return _Title;
            }

            set
            {
                _Title = value;
            }
        }

      
        public string BorderBrushStyleName
        {
            get
            {
                return _BorderBrushStyleName;
            }

            set
            {
                _BorderBrushStyleName = value;
            }
        }

        public double Thickness
        {
            get
            {
                return _Thickness;
            }

            set
            {
                _Thickness = value;
            }
        }

        public HeadingColumnFactory()
        {
            StyleName = Conversions.ToString(mGlobal.Defaults["Form.Column.Heading.StyleName"]);
            Height = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Heading.Height"]);
            Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Heading.Width"]);
            Thickness = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Heading.Thickness"]);
            SuppressHeading = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Heading.SuppressHeading"]);
            Stretch = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Heading.Stretch"]);
            IsRequired = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Heading.IsRequired"]);
            IsReadonly = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Heading.IsReadonly"]);
            Title = Conversions.ToString(mGlobal.Defaults["Form.Column.Heading.Title"]);
            BorderBrushStyleName = Conversions.ToString(mGlobal.Defaults["Form.Column.Heading.BorderBrushStyleName"]);
        }

        public override FrameworkElement CreateControl(ItemForm form)
        {
            Border border = new Border();
            TextBlock content = new TextBlock();
            border.Child = content;
            content.Text = Title;
            // Bottom alignment keeps the text resting on the rule when the heading is taller than
            // its text.
            content.VerticalAlignment = VerticalAlignment.Bottom;
            // The style goes on the TextBlock, not the Border, so it can shape the title text but
            // not the rule.
            if (Operators.CompareString(StyleName, string.Empty, TextCompare: false) != 0)
            {
                object styleObject = RuntimeHelpers.GetObjectValue(form.TryFindResource(StyleName));
                content.Style = (Style)styleObject;
            }

            // Stretch takes priority over Width, and a NaN Width leaves both elements sizing to
            // the text. Text and border receive the same width so the rule spans the text area.
            if (Stretch)
            {
                content.HorizontalAlignment = HorizontalAlignment.Stretch;
                border.HorizontalAlignment = HorizontalAlignment.Stretch;
            }
            else if (!double.IsNaN(Width))
            {
                content.Width = Width;
                border.Width = Width;
            }

            // Black is the fallback when no brush key is set; otherwise the key is looked up in
            // the form's resources.
            Brush borderBrushStyleName = Brushes.Black;
            if (Operators.CompareString(BorderBrushStyleName, string.Empty, TextCompare: false) != 0)
            {
                borderBrushStyleName = (Brush)form.TryFindResource(BorderBrushStyleName);
            }

            border.BorderBrush = borderBrushStyleName;
            // E.g. Thickness 2 gives Thickness(0, 0, 0, 2): no left, top or right edge, only a
            // two-unit line under the title.
            border.BorderThickness = new Thickness(0.0, 0.0, 0.0, Thickness);
            return border;
        }
    }
}
