/*
 * Produces a WPF Expander that acts as a collapsible section in an ItemForm. The constructor loads
 * title, border, spacing and expansion state from mGlobal.Defaults under "Form.Column.Expander."
 * keys. CreateControl turns those settings into the control and resolves the border brush and
 * style by resource key against the form, so lookups follow the form's resource scope. The factory
 * only reads its own fields when building, so one instance can produce several expanders.
 */
using Microsoft.VisualBasic.CompilerServices;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Melriria.WPF.Controls.Form
{
    public class ExpanderColumnFactory : BaseColumnFactory
    {
        private string _Title;
        private Thickness _Thickness;
        /// <summary>
        /// Resource key, not a brush; it is resolved through form.TryFindResource when the control
        /// is built.
        /// </summary>
        private string _BorderBrush;
        private Thickness _Padding;
        private Thickness _Margin;
        private bool _IsExpanded;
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

        public bool IsExpanded
        {
            get
            {
                return _IsExpanded;
            }

            set
            {
                _IsExpanded = value;
            }
        }

        public ExpanderColumnFactory()
        {
            // This one-unit border is replaced by the Thickness default read a few lines below.
            Thickness = new Thickness(1d);
            StyleName = Conversions.ToString(mGlobal.Defaults["Form.Column.Expander.StyleName"]);
            Height = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Expander.Height"]);
            Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Expander.Width"]);
            SuppressHeading = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Expander.SuppressHeading"]);
            Stretch = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Expander.Stretch"]);
            IsRequired = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Expander.IsRequired"]);
            IsReadonly = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Expander.IsReadonly"]);
            Title = Conversions.ToString(mGlobal.Defaults["Form.Column.Expander.Title"]);
            // Defaults values are objects: a missing or null entry falls back to a zero Thickness,
            // and an entry of any type other than Thickness makes the unboxing cast throw
            // InvalidCastException.
            Thickness = (Thickness)(mGlobal.Defaults["Form.Column.Expander.Thickness"] ?? new Thickness());
            BorderBrush = Conversions.ToString(mGlobal.Defaults["Form.Column.Expander.BorderBrush"]);
            Padding = (Thickness)(mGlobal.Defaults["Form.Column.Expander.Padding"] ?? new Thickness());
            Margin = (Thickness)(mGlobal.Defaults["Form.Column.Expander.Margin"] ?? new Thickness());
            IsExpanded = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Expander.IsExpanded"]);
        }

        public override FrameworkElement CreateControl(ItemForm form)
        {
            var expander = new global::System.Windows.Controls.Expander()
            {
                Name = Name,
                Header = Title,
                IsExpanded = IsExpanded,
                HorizontalAlignment = HorizontalAlignment.Left,
                BorderBrush = (Brush)form.TryFindResource(BorderBrush),
                BorderThickness = Thickness,
            };
            // Stretch overrides the Left alignment set above, letting the section fill the
            // available width.
            if (Stretch)
            {
                expander.HorizontalAlignment = HorizontalAlignment.Stretch;
            }

            if (Operators.CompareString(StyleName, string.Empty, TextCompare: false) != 0)
            {
                // The style is looked up from the form outward through its resource scope, so a
                // key defined on the form or in application resources both resolve here.
                object styleObject = RuntimeHelpers.GetObjectValue(form.TryFindResource(StyleName));
                expander.Style = (Style)styleObject;
            }

            // Padding, Margin, Width and Height are local values, so they take precedence over any
            // setter for the same property in the style applied above.
            expander.Padding = Padding;
            expander.Margin = Margin;

            expander.Width = Width;
            expander.Height = Height;
            return expander;
        }
    }
}
