/*
 * Validation rule that passes an entry converting to an int at or above Value, and otherwise
 * reports Title with Value in its error text.
 */
using System.Diagnostics;
using System.Globalization;
using System.Windows.Controls;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form;

public class IntegerGreaterThan : ValidationRule
{
    private string _Title;

    private int _Value;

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

    public int Value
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

    public IntegerGreaterThan()
    {
    }

    /// <summary>
    /// Only this constructor sets ValidatesOnTargetUpdated; the parameterless one leaves it at its
    /// default.
    /// </summary>
    public IntegerGreaterThan(string title, int value)
    {
        Title = title;
        Value = value;
        ValidatesOnTargetUpdated = true;
    }

    /// <summary>
    /// With Value 10, an entry of 10 passes, while 9.4 rounds to 9 and fails with Title followed by
    /// "is less than 10".
    /// </summary>
    [DebuggerStepThrough]
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // Fractions are rounded before the comparison, so 9.6 becomes 10. An empty or non-numeric
        // entry, or one outside the int range, fails validation.
        return new ValidationResult(mSupport.Passes(() => Conversions.ToInteger(value) >= Value), $"{Title} is less than {Value}");
    }
}
