/*
 * Builds a fixed-size, left-aligned Button for a column of an ItemForm. The constructor reads this
 * column type's style, size and flag defaults from the Form.Column.Button keys of
 * mGlobal.Defaults, and CreateControl applies them to a new Button with no data binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Melriria.WPF.Controls.Form;

public class ButtonColumnFactory : BaseColumnFactory
{
    public ButtonColumnFactory()
    {
        StyleName = Convert.ToString(mGlobal.Defaults["Form.Column.Button.StyleName"]);
        Height = Convert.ToDouble(mGlobal.Defaults["Form.Column.Button.Height"]);
        Width = Convert.ToDouble(mGlobal.Defaults["Form.Column.Button.Width"]);
        SuppressHeading = Convert.ToBoolean(mGlobal.Defaults["Form.Column.Button.SuppressHeading"]);
        Stretch = Convert.ToBoolean(mGlobal.Defaults["Form.Column.Button.Stretch"]);
        IsRequired = Convert.ToBoolean(mGlobal.Defaults["Form.Column.Button.IsRequired"]);
        IsReadonly = Convert.ToBoolean(mGlobal.Defaults["Form.Column.Button.IsReadonly"]);
    }

    public override FrameworkElement CreateControl(ItemForm form)
    {
        Button button = new Button();
        if(form.ShowTooltips) 
            button.ToolTip = Header;
        // Either the form's or the column's read-only flag is enough to lock the button; it is
        // both disabled and kept from receiving clicks.
        if (form.IsReadOnly || IsReadonly)
        {
            button.IsEnabled = false;
            button.IsHitTestVisible = false;
        }
        if (!string.IsNullOrEmpty(StyleName))
        {
            // When the key is not found, TryFindResource returns null, so the cast leaves the
            // button with no explicit style.
            object res = form.TryFindResource(StyleName);
            button.Style = (Style)res;
        }
        button.HorizontalAlignment = HorizontalAlignment.Left;
        button.Width = Width;
        button.Height = Height;
        return button;
    }
}
