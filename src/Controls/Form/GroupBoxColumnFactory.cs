/*
 * Produces a titled WPF GroupBox that frames a set of fields in an ItemForm. The constructor reads
 * title, border and spacing settings from mGlobal.Defaults under "Form.Column.GroupBox." keys.
 * CreateControl builds the box from those settings, resolving the border brush and style as
 * resource keys against the form. Explicit sizes and spacing are applied after the style, as local
 * values.
 */
using Microsoft.VisualBasic.CompilerServices;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Melriria.WPF.Controls.Form
{
    public class GroupBoxColumnFactory : BaseColumnFactory
    {
        private Thickness _Thickness;
        /// <summary>
        /// Resource key looked up on the form at build time, not a brush object.
        /// </summary>
        private string _BorderBrush;
        private string _Title;
        private Thickness _Padding;
        private Thickness _Margin;
        public Thickness Thickness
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

        public string BorderBrush
        {
            get
            {
                return _BorderBrush;
            }

            set
            {
                _BorderBrush = value;
            }
        }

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

        public Thickness Padding
        {
            get
            {
                return _Padding;
            }

            set
            {
                _Padding = value;
            }
        }

        public Thickness Margin
        {
            get
            {
                return _Margin;
            }

            set
            {
                _Margin = value;
            }
        }

        public GroupBoxColumnFactory()
        {
            // Placeholders only: the Thickness, Margin and Padding defaults below replace all
            // three, each becoming a zero Thickness when its entry is missing or null.
            Thickness = new Thickness(1d);
            Padding = new Thickness(1d);
            Margin = new Thickness(1d);
            StyleName = Conversions.ToString(mGlobal.Defaults["Form.Column.GroupBox.StyleName"]);
            Height = Conversions.ToDouble(mGlobal.Defaults["Form.Column.GroupBox.Height"]);
            Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.GroupBox.Width"]);
            SuppressHeading = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.GroupBox.SuppressHeading"]);
            Stretch = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.GroupBox.Stretch"]);
            IsRequired = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.GroupBox.IsRequired"]);
            IsReadonly = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.GroupBox.IsReadonly"]);
            Title = Conversions.ToString(mGlobal.Defaults["Form.Column.GroupBox.Title"]);
            // The unboxing cast needs the stored default to be a Thickness; any other type throws
            // InvalidCastException.
            Thickness = (Thickness)(mGlobal.Defaults["Form.Column.GroupBox.Thickness"] ?? new Thickness());
            BorderBrush = Conversions.ToString(mGlobal.Defaults["Form.Column.GroupBox.BorderBrush"]);
            Margin = (Thickness)(mGlobal.Defaults["Form.Column.GroupBox.Margin"] ?? new Thickness());
            Padding = (Thickness)(mGlobal.Defaults["Form.Column.GroupBox.Padding"] ?? new Thickness());
        }

        public override FrameworkElement CreateControl(ItemForm form)
        {
            var expander = new global::System.Windows.Controls.GroupBox()
            {
                Name = Name,
                Header = Title,
                HorizontalAlignment = HorizontalAlignment.Left,
                BorderBrush = (Brush)form.TryFindResource(BorderBrush),
            };
            // Stretch replaces the Left alignment so the box spans its container.
            if (Stretch)
            {
                expander.HorizontalAlignment = HorizontalAlignment.Stretch;
            }

            // An empty or null StyleName skips the lookup and keeps the GroupBox's default look.
            if (Operators.CompareString(StyleName, string.Empty, TextCompare: false) != 0)
            {
                object styleObject = RuntimeHelpers.GetObjectValue(form.TryFindResource(StyleName));
                expander.Style = (Style)styleObject;
            }

            // As a local value, this thickness overrides any BorderThickness setter in the style
            // above.
            expander.BorderThickness = Thickness;

            expander.Margin = Margin;
            expander.Padding = Padding;
            // Width and Height are copied as is, so a NaN default leaves the box sized to its
            // content.
            expander.Width = Width;
            expander.Height = Height;
            return expander;
        }
    }
}
