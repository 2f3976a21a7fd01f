/*
 * Builds one TabItem for a form's tab control, with its header, selection state, border, padding,
 * margin and width read from mGlobal.Defaults under "Form.Column.TabItem." keys. CreateControl
 * creates no binding. It resolves the border brush and style by resource key from the form and
 * copies the other values across. No height or stretch setting is applied, so the item's height
 * comes from its style and content.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    public class TabItemColumnFactory : BaseColumnFactory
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
            set { _Padding= value; }
        }
        private Thickness _Margin;
        public Thickness Margin
        {
            get { return _Margin; }
            set { _Margin = value; }
        }
        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { _IsSelected = value; }
        }

        public TabItemColumnFactory() : base()
        {
            this.Thickness = new Thickness(1.0);
            this.StyleName = Conversions.ToString(mGlobal.Defaults["Form.Column.TabItem.StyleName"]);
            this.Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.TabItem.Width"]);
            this.SuppressHeading = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.TabItem.SuppressHeading"]);
            this.IsRequired = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.TabItem.IsRequired"]);
            this.IsReadonly = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.TabItem.IsReadonly"]);
            this.Title = Conversions.ToString(mGlobal.Defaults["Form.Column.TabItem.Title"]);
            // A null entry falls back to a zero Thickness. Any other value must be a boxed
            // Thickness or the cast throws.
            this.Thickness = mGlobal.Defaults["Form.Column.TabItem.Thickness"] is object thickness ? (Thickness)thickness : default;
            this.BorderBrush = Conversions.ToString(mGlobal.Defaults["Form.Column.TabItem.BorderBrush"]);
            this.Padding = mGlobal.Defaults["Form.Column.TabItem.Padding"] is object padding ? (Thickness)padding : default;
            this.Margin = mGlobal.Defaults["Form.Column.TabItem.Margin"] is object margin ? (Thickness)margin : default;
            this.IsSelected = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.TabItem.IsSelected"]);
        }

        public override FrameworkElement CreateControl(ItemForm form)
        {
            // The Title string becomes the tab header. IsSelected from the defaults decides
            // whether this tab opens in front.
            TabItem ctl = new()
            {
                Header = Title,
                IsSelected = this.IsSelected,
                BorderBrush = (Brush)form.TryFindResource(BorderBrush),
                BorderThickness = this.Thickness,
                Name = Name
            };
            // Null and empty StyleName both count as "no style" under CompareString. When the key
            // is not in the form's resources, TryFindResource returns null and the default style
            // is kept.
            if (Operators.CompareString(this.StyleName, string.Empty, false) != 0)
            {
                object objectValue = RuntimeHelpers.GetObjectValue(form.TryFindResource(this.StyleName));
                ctl.Style = (Style)objectValue;
            }

            ctl.Padding = this.Padding;
            ctl.Margin = this.Margin;
            // Width comes straight from the defaults, and NaN lets the header size itself.
            ctl.Width = this.Width;
            return ctl;
        }
    }
}
