/*
 * Validation rule that passes an entry converting to a date on or after Value, and otherwise
 * reports Title with Value in its error text.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form;

public class DateGreaterThan : ValidationRule
{
    private string _Title;

    private DateTime _Value;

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

    public DateTime Value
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

    public DateGreaterThan()
    {
    }

    /// <summary>
    /// Only this constructor sets ValidatesOnTargetUpdated, so a rule made with the parameterless
    /// constructor leaves it at its default.
    /// </summary>
    public DateGreaterThan(string title, DateTime value)
    {
        Title = title;
        Value = value;
        ValidatesOnTargetUpdated = true;
    }

    /// <summary>
    /// The bound is inclusive: an entry equal to Value makes Compare return 0 and passes.
    /// </summary>
    [DebuggerStepThrough]
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // An entry that cannot become a date fails validation instead of throwing.
        return new ValidationResult(mSupport.Passes(() => DateTime.Compare(Conversions.ToDate(value), Value) >= 0), $"{Title} is less than {Value}");
    }
}
