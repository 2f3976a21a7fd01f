/*
 * Builds a text box that edits a colour value for an ItemForm column. It takes the text box and
 * its binding from TextBoxColumnFactory.CreateTextBox, adjusts the binding, and attaches it only
 * afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Melriria.WPF.Controls.Form;

public class ColorColumnFactory : BaseColumnFactory
{
   public ColorColumnFactory()
    {
        StyleName = Convert.ToString(mGlobal.Defaults["Form.Column.Color.StyleName"]);
        Height = Convert.ToDouble(mGlobal.Defaults["Form.Column.Color.Height"]);
        Width = Convert.ToDouble(mGlobal.Defaults["Form.Column.Color.Width"]);
        SuppressHeading = Convert.ToBoolean(mGlobal.Defaults["Form.Column.Color.SuppressHeading"]);
        Stretch = Convert.ToBoolean(mGlobal.Defaults["Form.Column.Color.Stretch"]);
        IsRequired = Convert.ToBoolean(mGlobal.Defaults["Form.Column.Color.IsRequired"]);
        IsReadonly = Convert.ToBoolean(mGlobal.Defaults["Form.Column.Color.IsReadonly"]);
    }

    public override FrameworkElement CreateControl(ItemForm form)
    {
        TextBox box = null;
        Binding binding = null;
        TextBoxColumnFactory.CreateTextBox(ref box, ref binding, this, form);
        // Data-error validation and error notification are switched on only when CreateTextBox has
        // already added validation rules.
        if(binding.ValidationRules.Count > 0)
        {
            binding.ValidatesOnDataErrors = true;
            binding.NotifyOnValidationError = true;
        }
        binding.Converter = new NamedColorConverter();
        // The converter and validation settings must be set before this call, because WPF does not
        // allow a Binding to be changed once it is in use.
        box.SetBinding(TextBox.TextProperty, binding);
        return box;
    }
}
