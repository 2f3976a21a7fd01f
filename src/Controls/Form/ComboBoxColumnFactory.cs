/*
 * Creates a ComboBox whose SelectedValue is bound two-way to the column's Path, with defaults read
 * from the "Form.Column.ComboBox.*" entries. An enum value in ItemsSource is expanded into
 * Key/Value items for every member of its type. Any other value is used as the collection itself,
 * with DisplayPath and ValuePath. The binding is kept in Tag so it can be reached from the
 * control.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Melriria.WPF.Controls.Form;

public class ComboBoxColumnFactory : BaseColumnFactory
{
    private string _DisplayPath;
    private string _ValuePath;
    private object? _ItemsSource;

    public string DisplayPath { get => _DisplayPath; set => _DisplayPath = value; }
    public string ValuePath { get => _ValuePath; set => _ValuePath = value; }
    public object? ItemsSource { get => _ItemsSource; set => _ItemsSource = value; }

    public ComboBoxColumnFactory()
    {
        StyleName = mGlobal.Defaults["Form.Column.ComboBox.StyleName"].ToString();
        Height = (double)mGlobal.Defaults["Form.Column.ComboBox.Height"];
        Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.ComboBox.Width"]);
        SuppressHeading = (bool)mGlobal.Defaults["Form.Column.ComboBox.SuppressHeading"];
        Stretch = (bool)mGlobal.Defaults["Form.Column.ComboBox.Stretch"];
        IsRequired = (bool)mGlobal.Defaults["Form.Column.ComboBox.IsRequired"];
        IsReadonly = (bool)mGlobal.Defaults["Form.Column.ComboBox.IsReadonly"];
        DisplayPath = mGlobal.Defaults["Form.Column.ComboBox.DisplayPath"].ToString();
        ValuePath = mGlobal.Defaults["Form.Column.ComboBox.ValuePath"].ToString();
    }

    public override FrameworkElement CreateControl(ItemForm form)
    {
        var control = new ComboBox();
        if (form.ShowTooltips)
            control.ToolTip = Header;
        // The box is read-only when either the column or the whole form is.
        control.IsReadOnly = IsReadonly || form.IsReadOnly;
        // IsReadOnly does not stop a drop-down that is not editable, so it is disabled as well.
        control.IsEnabled = !control.IsReadOnly;
        var binding = new Binding();

        if ((StyleName ?? "") != string.Empty)
            control.Style = (global::System.Windows.Style)form.TryFindResource(StyleName);

        if ((Path ?? "") != string.Empty)
            binding.Path = new global::System.Windows.PropertyPath(Path);

        control.HorizontalAlignment = HorizontalAlignment.Left;
        if (binding.ValidationRules.Count > 0)
        {
            binding.ValidatesOnDataErrors = true;
            binding.NotifyOnValidationError = true;
        }
        binding.Mode = BindingMode.TwoWay;
        binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
        // PropertyChanged pushes each new selection to the source at once instead of waiting for
        // focus loss.
        control.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedValueProperty, binding);
        // Only the enum's type is used here; the value just picks which enum to list.
        if (ItemsSource is Enum)
        {
            var data = new List<dynamic>();
            var values = Enum.GetValues(ItemsSource.GetType());
            var names = Enum.GetNames(ItemsSource.GetType());
            // GetValues and GetNames return members in the same order, so index i pairs a value
            // with its name; an enum of three members yields three items.
            for (int index = 0, loopTo = values.Length - 1; index <= loopTo; index++)
            {
                dynamic exp = new ExpandoObject();
                exp.Value = mSupport.CamelToName(names[index]);
                // Because SelectedValuePath is "Key", the bound property receives the enum member
                // itself, not its display text.
                exp.Key = values.GetValue(index);
                data.Add(exp);
            }
            control.ItemsSource = data;
            control.DisplayMemberPath = "Value";
            control.SelectedValuePath = "Key";
        }
        else
        {
            // A value that is neither null nor enumerable makes this cast throw.
            control.ItemsSource = (System.Collections.IEnumerable)ItemsSource;
            control.DisplayMemberPath = DisplayPath;
            control.SelectedValuePath = ValuePath;
        }
        control.Width = Width;
        control.MaxWidth = MaxWidth;
        control.Height = Height;
        control.Tag = binding;
        return control;
    }

}
