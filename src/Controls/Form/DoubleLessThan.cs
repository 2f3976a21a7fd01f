/*
 * Validation rule that passes an entry converting to a double at or below Value, and otherwise
 * reports Title with Value in its error text.
 */
using System.Diagnostics;
using System.Globalization;
using System.Windows.Controls;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form;

public class DoubleLessThan : ValidationRule
{
    private string _Title;

    private double _Value;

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

    public double Value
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

    public DoubleLessThan()
    {
    }

    /// <summary>
    /// Only this constructor sets ValidatesOnTargetUpdated; the parameterless one leaves it at its
    /// default.
    /// </summary>
    public DoubleLessThan(string title, double value)
    {
        Title = title;
        Value = value;
        ValidatesOnTargetUpdated = true;
    }

    /// <summary>
    /// The bound is inclusive, and if Value is NaN every comparison is false, so every entry fails.
    /// </summary>
    [DebuggerStepThrough]
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // An empty or non-numeric entry fails validation instead of throwing.
        return new ValidationResult(mSupport.Passes(() => Conversions.ToDouble(value) <= Value), $"{Title} is greater than {Value}");
    }
}
