/*
 * Offers a ComboBox for choosing a HorizontalAlignment by delegating to a wrapped
 * ComboBoxColumnFactory. This factory's own settings come from mGlobal.Defaults under
 * "Form.Column.HorizontalAlignment." keys.
 */
using Microsoft.VisualBasic.CompilerServices;
using System.Windows;

namespace Melriria.WPF.Controls.Form
{
    public class HorizontalAlignmentColumnFactory : BaseColumnFactory
    {
        /// <summary>
        /// One combo factory is kept for the life of this object and reconfigured on every
        /// CreateControl call.
        /// </summary>
        private ComboBoxColumnFactory _comboFactory;
        public HorizontalAlignmentColumnFactory()
        {
            _comboFactory = new ComboBoxColumnFactory();
            StyleName = Conversions.ToString(mGlobal.Defaults["Form.Column.HorizontalAlignment.StyleName"]);
            Height = Conversions.ToDouble(mGlobal.Defaults["Form.Column.HorizontalAlignment.Height"]);
            Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.HorizontalAlignment.Width"]);
            SuppressHeading = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.HorizontalAlignment.SuppressHeading"]);
            Stretch = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.HorizontalAlignment.Stretch"]);
            IsRequired = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.HorizontalAlignment.IsRequired"]);
            IsReadonly = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.HorizontalAlignment.IsReadonly"]);
        }

        public override FrameworkElement CreateControl(ItemForm form)
        {
            // Copying the settings here, not in the constructor, picks up Path, Header and any
            // change made after construction; all of it has to be done before the delegated
            // CreateControl reads them.
            _comboFactory.StyleName = StyleName;
            _comboFactory.Height = Height;
            _comboFactory.Width = Width;
            _comboFactory.SuppressHeading = SuppressHeading;
            _comboFactory.Stretch = Stretch;
            _comboFactory.IsRequired = IsRequired;
            _comboFactory.IsReadonly = IsReadonly;
            // The enum's default value, HorizontalAlignment.Left, is what the combo factory
            // receives as ItemsSource.
            _comboFactory.ItemsSource = default(HorizontalAlignment);
            _comboFactory.Path = Path;
            _comboFactory.Header = Header;

            return _comboFactory.CreateControl(form);
        }
    }
}
