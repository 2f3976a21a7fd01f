using System.Diagnostics;
using System.Globalization;
using System.Windows.Controls;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form;

/// <summary>
/// Passes whole numbers at or below Value. Equal values pass.
/// </summary>
public class IntegerLessThan : ValidationRule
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

    public IntegerLessThan()
    {
    }

    public IntegerLessThan(string title, int value)
    {
        Title = title;
        Value = value;
        // Only this constructor sets ValidatesOnTargetUpdated. The parameterless constructor keeps
        // the base default.
        ValidatesOnTargetUpdated = true;
    }

    [DebuggerStepThrough]
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // Fractions are rounded before the comparison, so 10.4 becomes 10 and passes a limit of 10.
        // An empty or non-numeric entry, or one outside the int range, fails validation.
        return new ValidationResult(mSupport.Passes(() => Conversions.ToInteger(value) <= Value), $"{Title} is greater than {Value}");
    }
}
