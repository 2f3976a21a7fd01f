/*
 * Builds a WPF TabControl for a form, configured from mGlobal.Defaults under "Form.Column.Tab."
 * keys. Unlike the text factories it creates no binding. CreateControl only sets layout and look:
 * a border brush and a style are looked up by resource key from the form, and padding, margin,
 * width and height are copied across.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    public class TabColumnFactory : BaseColumnFactory
    {
        private string _Title;
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }
        private Thickness _Thickness;
        public Thickness Thickness
        {
            get { return _Thickness; }
            set { _Thickness = value; }
        }
        private string _BorderBrush;
        public string BorderBrush
        {
            get { return _BorderBrush; }
            set { _BorderBrush = value; }
        }
        private Thickness _Padding;
        public Thickness Padding
        {
            get { return _Padding; }
            set { _Padding = value; }
        }
        private Thickness _Margin;
        public Thickness Margin
        {
            get { return _Margin; }
            set { _Margin = value; }
        }
        private Brush _Background;
        public Brush Background
        {
            get { return _Background; }
            set { _Background = value; }
        }

        public TabColumnFactory() : base()
        {
            this.Thickness = new Thickness(1.0);
            this.StyleName = Conversions.ToString(mGlobal.Defaults["Form.Column.Tab.StyleName"]);
            this.Height = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Tab.Height"]);
            this.Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Tab.Width"]);
            this.SuppressHeading = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Tab.SuppressHeading"]);
            this.Stretch = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Tab.Stretch"]);
            this.IsRequired = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Tab.IsRequired"]);
            this.IsReadonly = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Tab.IsReadonly"]);
            // A null entry gives a default Thickness of all zeros. A non-null entry must be a
            // boxed Thickness, because the cast is an unboxing.
            this.Thickness = mGlobal.Defaults["Form.Column.Tab.Thickness"] is object thickness ? (Thickness)thickness : default;
            this.BorderBrush = Conversions.ToString(mGlobal.Defaults["Form.Column.Tab.BorderBrush"]);
            // The background is stored as an actual Brush object, while BorderBrush is only a
            // resource key that is resolved later in CreateControl.
            this.Background = (Brush)mGlobal.Defaults["Form.Column.Tab.Background"];
            this.Padding = mGlobal.Defaults["Form.Column.Tab.Padding"] is object padding ? (Thickness)padding : default;
            this.Margin = mGlobal.Defaults["Form.Column.Tab.Margin"] is object margin ? (Thickness)margin : default;
        }

        public override FrameworkElement CreateControl(ItemForm form)
        {
            // TryFindResource searches the form's resource scope and returns null when the key is
            // missing. A missing border brush therefore leaves BorderBrush null and no exception
            // is thrown.
            TabControl ctl = new()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                BorderBrush = (Brush)form.TryFindResource(this.BorderBrush),
                BorderThickness = this.Thickness,
                Background = this.Background,
                Name = this.Name
            };
            // Stretch takes effect only when no explicit width is given. For example, Width = NaN
            // with Stretch = true fills the space across, but Width = 300 keeps the control
            // left-aligned at 300.
            if (double.IsNaN(this.Width) && this.Stretch)
            {
                ctl.HorizontalAlignment = HorizontalAlignment.Stretch;
            }

            // A null or empty StyleName, which CompareString treats as equal, keeps the default
            // style. This lookup uses the form's resources, whereas CreateTextBox searches
            // Application.Current.
            if (Operators.CompareString(this.StyleName, string.Empty, false) != 0)
            {
                object objectValue = RuntimeHelpers.GetObjectValue(form.TryFindResource(this.StyleName));
                ctl.Style = (Style)objectValue;
            }

            ctl.Padding = this.Padding;
            ctl.Margin = this.Margin;
            // NaN is WPF's automatic size, so a NaN Width or Height from the defaults lets the
            // TabControl size to its content or container.
            ctl.Width = this.Width;
            ctl.Height = this.Height;
            return ctl;
        }
    }
}
