/*
 * Builds a form column edited in a text box that shows a grid length. The constructor loads style,
 * size and flags from shared defaults. CreateControl reuses the shared text box builder, adds a
 * grid length converter and rebinds Text.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace Melriria.WPF.Controls.Form
{
    public class GridLengthColumnFactory : BaseColumnFactory
    {
        public GridLengthColumnFactory()
        {
            StyleName = Conversions.ToString(mGlobal.Defaults["Form.Column.GridLength.StyleName"]);
            Height = Conversions.ToDouble(mGlobal.Defaults["Form.Column.GridLength.Height"]);
            Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.GridLength.Width"]);
            SuppressHeading = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.GridLength.SuppressHeading"]);
            Stretch = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.GridLength.Stretch"]);
            IsRequired = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.GridLength.IsRequired"]);
            IsReadonly = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.GridLength.IsReadonly"]);
        }

        public override FrameworkElement CreateControl(ItemForm form)
        {
            TextBox txt = default;
            Binding bnd = default;
            // CreateTextBox fills both txt and bnd through the ref arguments, so neither is usable
            // before this call.
            TextBoxColumnFactory.CreateTextBox(ref txt, ref bnd, this, form);
            bnd.Converter = new MyGridLengthConverter();

            // Error notification is switched on only when the builder already attached validation
            // rules.
            if (bnd.ValidationRules.Count > 0)
            {
                bnd.ValidatesOnDataErrors = true;
                bnd.NotifyOnValidationError = true;
            }

            bnd.Mode = BindingMode.TwoWay;
            bnd.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            // Every binding setting is made before this call because WPF refuses changes to a
            // binding once it is in use.
            txt.SetBinding(TextBox.TextProperty, bnd);

            return txt;
        }
    }

}
