/*
 * Builds a TextBox for editing a Thickness value as text, with its settings read from
 * mGlobal.Defaults under "Form.Column.Thickness." keys. CreateControl lets
 * TextBoxColumnFactory.CreateTextBox prepare the box and binding, places a MyThicknessConverter
 * between the text and the value, and attaches the binding two-way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    public class ThicknessColumnFactory : BaseColumnFactory
    {
        public ThicknessColumnFactory() : base()
        {
            this.StyleName = Conversions.ToString(mGlobal.Defaults["Form.Column.Thickness.StyleName"]);
            this.Height = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Thickness.Height"]);
            this.Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Thickness.Width"]);
            this.SuppressHeading = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Thickness.SuppressHeading"]);
            this.Stretch = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Thickness.Stretch"]);
            this.IsRequired = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Thickness.IsRequired"]);
            this.IsReadonly = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Thickness.IsReadonly"]);
        }

        public override FrameworkElement CreateControl(ItemForm form)
        {
            // CreateTextBox keeps this TextBox because it is not null, but it always replaces bind
            // with its own new Binding.
            TextBox ctl = new();
            Binding bind = new();
            TextBoxColumnFactory.CreateTextBox(ref ctl, ref bind, this, form);
            if (bind.ValidationRules.Count > 0)
            {
                bind.ValidatesOnDataErrors = true;
                bind.NotifyOnValidationError = true;
            }

            // The converter is set on the binding returned by CreateTextBox and before SetBinding,
            // while the Binding can still be changed.
            bind.Converter = new MyThicknessConverter();
            bind.Mode = BindingMode.TwoWay;
            bind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            ctl.SetBinding(TextBox.TextProperty, bind);
            return ctl;
        }
    }
}
