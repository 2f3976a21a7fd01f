/*
 * Validation rule that passes an entry converting to a long at or above Value, and otherwise
 * reports Title with Value in its error text.
 */
using System.Diagnostics;
using System.Globalization;
using System.Windows.Controls;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form;

public class Int64GreaterThan : ValidationRule
{
    private string _Title;

    private long _Value;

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

    public long Value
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

    public Int64GreaterThan()
    {
    }

    /// <summary>
    /// Only this constructor sets ValidatesOnTargetUpdated; the parameterless one leaves it at its
    /// default.
    /// </summary>
    public Int64GreaterThan(string title, long value)
    {
        Title = title;
        Value = value;
        ValidatesOnTargetUpdated = true;
    }

    /// <summary>
    /// Fractions are rounded by the conversion before comparing, so with Value 10 an entry of 9.6
    /// becomes 10 and passes.
    /// </summary>
    [DebuggerStepThrough]
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // An empty or non-numeric entry, or one out of range, fails validation instead of throwing.
        return new ValidationResult(mSupport.Passes(() => Conversions.ToLong(value) >= Value),
            $"{Title} is less than {Value}");
    }
}
