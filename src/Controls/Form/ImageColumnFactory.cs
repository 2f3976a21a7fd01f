/*
 * Builds a form column shown as a centered Image whose Source is bound to the column's Path. The
 * constructor reads style, size and flags from shared defaults under Form.Column.Image keys.
 * CreateControl applies them to a new Image and adds a tooltip and a named style when set.
 */
using Microsoft.VisualBasic.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace Melriria.WPF.Controls.Form
{
    public class ImageColumnFactory : BaseColumnFactory
    {
        public ImageColumnFactory()
        {
            StyleName = Conversions.ToString(mGlobal.Defaults["Form.Column.Image.StyleName"]);
            Height = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Image.Height"]);
            Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Image.Width"]);
            SuppressHeading = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Image.SuppressHeading"]);
            Stretch = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Image.Stretch"]);
            IsRequired = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Image.IsRequired"]);
            IsReadonly = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Image.IsReadonly"]);
        }

        public override FrameworkElement CreateControl(ItemForm form)
        {
            var img = new Image();
            if (form.ShowTooltips)
            {
                img.ToolTip = Header;
            }

            var bnd = new Binding();
            // CompareString treats a null string as empty, so a null or empty StyleName skips the
            // style lookup.
            if (Operators.CompareString(StyleName, string.Empty, false) != 0)
            {
                object styleResource = form.TryFindResource(StyleName);
                // TryFindResource returns null when no resource has this name, which leaves the
                // default style; a resource that is not a Style makes this cast throw.
                Style style = (Style)styleResource;
                img.Style = style;
            }

            // With no Path set, the binding has no path and binds Source to the data context
            // itself.
            if (Operators.CompareString(Path, string.Empty, false) != 0)
                bnd.Path = new PropertyPath(Path);

            img.HorizontalAlignment = HorizontalAlignment.Center;

            if (bnd.ValidationRules.Count > 0)
            {
                bnd.ValidatesOnDataErrors = true;
                bnd.NotifyOnValidationError = true;
            }

            img.SetBinding(Image.SourceProperty, bnd);
            img.Width = Width;
            img.MaxWidth = MaxWidth;
            img.Height = Height;
            img.Tag = bnd;

            return img;
        }

    }

}
