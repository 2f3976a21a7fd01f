/*
 * Creates a DatePicker bound two-way on SelectedDate to the column's Path, with style, size,
 * format and a date range taken from the "Form.Column.Date.*" defaults. A required column gets a
 * DateRequired rule, and its errors are raised on the binding. The binding ends up in Tag.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Melriria.WPF.Controls.Form;

public class DateColumnFactory : BaseColumnFactory
{
    private string _Format;
    private DateTime _MinValue;
    private DateTime _MaxValue;

    public string Format { get => _Format; set => _Format = value; }
    public DateTime MinValue { get => _MinValue; set => _MinValue = value; }
    public DateTime MaxValue { get => _MaxValue; set => _MaxValue = value; }

    public DateColumnFactory()
    {
        StyleName = mGlobal.Defaults["Form.Column.Date.StyleName"].ToString();
        Height = (double)mGlobal.Defaults["Form.Column.Date.Height"];
        Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Date.Width"]);
        SuppressHeading = (bool)mGlobal.Defaults["Form.Column.Date.SuppressHeading"];
        Stretch = (bool)mGlobal.Defaults["Form.Column.Date.Stretch"];
        IsRequired = (bool)mGlobal.Defaults["Form.Column.Date.IsRequired"];
        IsReadonly = (bool)mGlobal.Defaults["Form.Column.Date.IsReadonly"];
        Format = mGlobal.Defaults["Form.Column.Date.Format"].ToString();
        // The stored min and max must be boxed DateTime values or these casts throw.
        MinValue = (DateTime)mGlobal.Defaults["Form.Column.Date.MinValue"];
        MaxValue = (DateTime)mGlobal.Defaults["Form.Column.Date.MaxValue"];
    }

    public override FrameworkElement CreateControl(ItemForm form)
    {
        var control = new global::System.Windows.Controls.DatePicker();
        if (form.ShowTooltips)
            control.ToolTip = Header;
        // If either the column or the form is read-only, the picker is locked against the mouse,
        // keyboard focus and editing.
        if (IsReadonly || form.IsReadOnly)
        {
            control.IsHitTestVisible = false;
            control.IsTabStop = false;
            control.IsEnabled = false;
        }

        var binding = new Binding();

        if ((StyleName ?? "") != string.Empty)
            control.Style = (global::System.Windows.Style)form.TryFindResource(StyleName);

        if ((Path ?? "") != string.Empty)
            binding.Path = new global::System.Windows.PropertyPath(Path);

        binding.Mode = BindingMode.TwoWay;
        binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
        control.HorizontalAlignment = global::System.Windows.HorizontalAlignment.Left;
        //Date constraints
        if (!IsReadonly)
        {
            // The range is set only when the column itself is not read-only. A form-level
            // read-only state does not skip it. It limits the dates the calendar displays.
            control.DisplayDateEnd = MaxValue;
            control.DisplayDateStart = MinValue;
        }

        // Format
        if ((Format ?? "") != string.Empty)
            binding.StringFormat = Format;

        // Specific validations
        if (IsRequired)
            binding.ValidationRules.Add(new DateRequired(Path));
        // The flags are set only when a rule exists, which in this method means only when
        // IsRequired is true.
        if (binding.ValidationRules.Count > 0)
        {
            binding.ValidatesOnDataErrors = true;
            binding.NotifyOnValidationError = true;
        }

        // SetBinding comes after every change to the binding, because WPF rejects changes to a
        // Binding once it is in use.
        control.SetBinding(global::System.Windows.Controls.DatePicker.SelectedDateProperty, binding);
        control.Width = Width;
        control.MaxWidth = MaxWidth;
        control.Height = Height;
        control.Tag = binding;

        return control;
    }

}
