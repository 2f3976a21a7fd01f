using System.Diagnostics;
using System.Globalization;
using System.Windows.Controls;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form;

/// <summary>
/// Passes numbers at or below Value. A NaN entry fails, because every comparison with NaN is false.
/// </summary>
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

    public DoubleLessThan(string title, double value)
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
        // A non-numeric entry throws here rather than failing validation.
        double num = Conversions.ToDouble(value);
        return new ValidationResult(num <= Value, $"{Title} is greater than {Value}");
    }
}
