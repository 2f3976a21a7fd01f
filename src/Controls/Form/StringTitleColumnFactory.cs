/*
 * Builds a TextBox whose bound value passes through a StringTitleConverter, with its settings read
 * from mGlobal.Defaults under "Form.Column.StringTitle." keys. TextBoxColumnFactory.CreateTextBox
 * supplies the box and an unattached Binding. This factory adds the converter and then attaches
 * the binding two-way, updating on each keystroke.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    public class StringTitleColumnFactory : BaseColumnFactory
    {

        public StringTitleColumnFactory() : base()
        {
            this.StyleName = Conversions.ToString(mGlobal.Defaults["Form.Column.StringTitle.StyleName"]);
            this.Height = Conversions.ToDouble(mGlobal.Defaults["Form.Column.StringTitle.Height"]);
            this.Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.StringTitle.Width"]);
            this.SuppressHeading = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.StringTitle.SuppressHeading"]);
            this.Stretch = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.StringTitle.Stretch"]);
            this.IsRequired = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.StringTitle.IsRequired"]);
            this.IsReadonly = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.StringTitle.IsReadonly"]);
        }

        public override FrameworkElement CreateControl(ItemForm form)
        {
            TextBox ctl = default;
            Binding bind = default;
            TextBoxColumnFactory.CreateTextBox(ref ctl, ref bind, this, form);
            // The converter is placed on the binding before SetBinding, since WPF does not allow
            // changes to a Binding once it is attached.
            bind.Converter = new StringTitleConverter();
            if (bind.ValidationRules.Count > 0)
            {
                bind.ValidatesOnDataErrors = true;
                bind.NotifyOnValidationError = true;
            }

            bind.Mode = BindingMode.TwoWay;
            bind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            // PropertyChanged pushes every edit through the converter straight away, not only when
            // focus leaves the box.
            ctl.SetBinding(TextBox.TextProperty, bind);
            return ctl;
        }
    }
}
