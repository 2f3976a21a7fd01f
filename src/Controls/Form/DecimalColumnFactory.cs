/*
 * Creates a numeric text box for a decimal column. TextBoxColumnFactory.CreateTextBox builds the
 * TextBox and its Binding. This class then adds alignment, range and required rules, a string
 * format and a max length before binding Text two-way. Defaults come from the
 * "Form.Column.Decimal.*" entries.
 */
using Microsoft.VisualBasic.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Melriria.WPF.Controls.Form;

public class DecimalColumnFactory : BaseColumnFactory
{
    private int _MaxLength;
    private TextAlignment _TextAlignment;
    private string _Format;
    private decimal _MinValue;
    private decimal _MaxValue;

    public int MaxLength { get => _MaxLength; set => _MaxLength = value; }
    public TextAlignment TextAlignment { get => _TextAlignment; set => _TextAlignment = value; }
    public string Format { get => _Format; set => _Format = value; }
    public decimal MinValue { get => _MinValue; set => _MinValue = value; }
    public decimal MaxValue { get => _MaxValue; set => _MaxValue = value; }

    public DecimalColumnFactory()
    {
        StyleName = mGlobal.Defaults["Form.Column.Decimal.StyleName"].ToString();
        Height = (double)mGlobal.Defaults["Form.Column.Decimal.Height"];
        Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Decimal.Width"]);
        SuppressHeading = (bool)mGlobal.Defaults["Form.Column.Decimal.SuppressHeading"];
        Stretch = (bool)mGlobal.Defaults["Form.Column.Decimal.Stretch"];
        IsRequired = (bool)mGlobal.Defaults["Form.Column.Decimal.IsRequired"];
        IsReadonly = (bool)mGlobal.Defaults["Form.Column.Decimal.IsReadonly"];
        MaxLength = (int)mGlobal.Defaults["Form.Column.Decimal.MaxLength"];
        // The stored value must be a boxed int; it is unboxed first and then converted to the
        // enum.
        TextAlignment = (TextAlignment)(int)mGlobal.Defaults["Form.Column.Decimal.TextAlignment"];
        Format = mGlobal.Defaults["Form.Column.Decimal.Format"].ToString();
        MinValue = (decimal)mGlobal.Defaults["Form.Column.Decimal.MinValue"];
        MaxValue = (decimal)mGlobal.Defaults["Form.Column.Decimal.MaxValue"];
    }

    public override FrameworkElement CreateControl(ItemForm form)
    {
        TextBox control = null;
        global::System.Windows.Data.Binding binding = null;
        // Both refs start null and are filled by CreateTextBox; everything after this relies on
        // them being set.
        TextBoxColumnFactory.CreateTextBox(ref control, ref binding, this, form);
        control.TextAlignment = TextAlignment;

        // decimal.MinValue and decimal.MaxValue mean "no bound". For example, MinValue 0 adds
        // DecimalGreaterThan(Path, 0), while leaving it at decimal.MinValue adds no rule.
        if (MinValue > decimal.MinValue)
            binding.ValidationRules.Add(new DecimalGreaterThan(Path, MinValue));
        if (MaxValue < decimal.MaxValue)
            binding.ValidationRules.Add(new DecimalLessThan(Path, MaxValue));
        if (IsRequired)
            binding.ValidationRules.Add(new DecimalRequired(Path));
        if (binding.ValidationRules.Count > 0)
        {
            binding.ValidatesOnDataErrors = true;
            binding.NotifyOnValidationError = true;
        }

        if ((Format ?? "") != string.Empty)
            binding.StringFormat = Format;
        // Default Binding 
        binding.Mode = global::System.Windows.Data.BindingMode.TwoWay;
        binding.UpdateSourceTrigger = global::System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
        // All binding settings are made before SetBinding, because WPF does not allow a Binding to
        // change after it is used.
        control.SetBinding(TextBox.TextProperty, binding);
        // Zero or a negative value leaves MaxLength as CreateTextBox set it.
        if (MaxLength > 0)
            control.MaxLength = MaxLength;
        return control;
    }

}
