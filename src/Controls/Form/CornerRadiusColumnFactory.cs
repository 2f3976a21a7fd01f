/*
 * Builds a text box that edits a corner radius for an ItemForm column. Its defaults come from the
 * Form.Column.CornerRadius keys, and the text box and binding come from
 * TextBoxColumnFactory.CreateTextBox.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Melriria.WPF.Controls.Form;

public class CornerRadiusColumnFactory : BaseColumnFactory
{
    public CornerRadiusColumnFactory()
    {
        StyleName = Convert.ToString(mGlobal.Defaults["Form.Column.CornerRadius.StyleName"]);
        Height = Convert.ToDouble(mGlobal.Defaults["Form.Column.CornerRadius.Height"]);
        Width = Convert.ToDouble(mGlobal.Defaults["Form.Column.CornerRadius.Width"]);
        SuppressHeading = Convert.ToBoolean(mGlobal.Defaults["Form.Column.CornerRadius.SuppressHeading"]);
        Stretch = Convert.ToBoolean(mGlobal.Defaults["Form.Column.CornerRadius.Stretch"]);
        IsRequired = Convert.ToBoolean(mGlobal.Defaults["Form.Column.CornerRadius.IsRequired"]);
        IsReadonly = Convert.ToBoolean(mGlobal.Defaults["Form.Column.CornerRadius.IsReadonly"]);
    }

    public override FrameworkElement CreateControl(ItemForm form)
    {
        TextBox box = null;
        Binding binding = null;
        TextBoxColumnFactory.CreateTextBox(ref box, ref binding, this, form);
        // The converter is set before the binding is attached, and it translates between the text
        // in the box and the bound corner-radius value.
        binding.Converter = new MyCornerRadiusConverter();
        if (binding.ValidationRules.Count > 0)
        {
            binding.ValidatesOnDataErrors = true;
            binding.NotifyOnValidationError = true;
        }
        // The binding is attached only after all its settings are final, because a Binding that is
        // already in use can no longer be modified.
        box.SetBinding(TextBox.TextProperty, binding);
        return box;
    }
}
