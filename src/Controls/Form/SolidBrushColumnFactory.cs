/*
 * Builds a TextBox that edits a brush as text, with its settings read from mGlobal.Defaults under
 * "Form.Column.SolidBrush." keys. CreateControl takes the box and an unattached Binding from
 * TextBoxColumnFactory.CreateTextBox and puts a NamedBrushConverter between the text and the bound
 * value. It then binds two-way, updating on each keystroke.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    public class SolidBrushColumnFactory : BaseColumnFactory
    {
        public SolidBrushColumnFactory() : base()
        {
            this.StyleName = Conversions.ToString(mGlobal.Defaults["Form.Column.SolidBrush.StyleName"]);
            this.Height = Conversions.ToDouble(mGlobal.Defaults["Form.Column.SolidBrush.Height"]);
            this.Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.SolidBrush.Width"]);
            this.SuppressHeading = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.SolidBrush.SuppressHeading"]);
            this.Stretch = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.SolidBrush.Stretch"]);
            this.IsRequired = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.SolidBrush.IsRequired"]);
            this.IsReadonly = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.SolidBrush.IsReadonly"]);
        }

        public override FrameworkElement CreateControl(ItemForm form)
        {
            TextBox ctl = default;
            Binding bind = default;
            TextBoxColumnFactory.CreateTextBox(ref ctl, ref bind, this, form);
            // The converter must be set before SetBinding below, because a Binding cannot be
            // changed after it is attached.
            bind.Converter = new NamedBrushConverter();
            if (bind.ValidationRules.Count > 0)
            {
                bind.ValidatesOnDataErrors = true;
                bind.NotifyOnValidationError = true;
            }

            bind.Mode = BindingMode.TwoWay;
            bind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            // Until this call the binding held in ctl.Tag by CreateTextBox is not connected to the
            // Text property.
            ctl.SetBinding(TextBox.TextProperty, bind);
            return ctl;
        }
    }
}
