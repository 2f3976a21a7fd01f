/*
 * Validation rule that passes an entry converting to a decimal at or below Value, and otherwise
 * reports Title with Value in its error text.
 */
using System.Diagnostics;
using System.Globalization;
using System.Windows.Controls;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form;

public class DecimalLessThan : ValidationRule
{
    private string _Title;

    private decimal _Value;

    public string Title
    {
        get
        {
            return _Title;
        }
        set
        {
            _Title = value;
        }
    }

    public decimal Value
    {
        get
        {
            return _Value;
        }
        set
        {
            _Value = value;
        }
    }

    public DecimalLessThan()
    {
    }

    /// <summary>
    /// Only this constructor sets ValidatesOnTargetUpdated; the parameterless one leaves it at its
    /// default.
    /// </summary>
    public DecimalLessThan(string title, decimal value)
    {
        Title = title;
        Value = value;
        ValidatesOnTargetUpdated = true;
    }

    /// <summary>
    /// With Value 5, an entry of 5 passes and 5.01 fails with Title followed by "is greater than
    /// 5".
    /// </summary>
    [DebuggerStepThrough]
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // An empty or non-numeric entry, or one out of range, fails validation instead of throwing.
        return new ValidationResult(mSupport.Passes(() => decimal.Compare(Conversions.ToDecimal(value), Value) <= 0), $"{Title} is greater than {Value}");
    }
}
