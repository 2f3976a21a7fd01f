/*
 * Validation rule that passes an entry the Visual Basic runtime both recognises and converts as a
 * date, so empty, null or unparsable entries fail. Its message comes from the shared
 * "Form.Validator.Required" default formatted with Title. After the call, both values are written
 * back from the call's argument array.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form;

public class DateRequired : ValidationRule
{
    private string _Title;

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

    public DateRequired()
    {
    }

    public DateRequired(string title)
    {
        Title = title;
        ValidatesOnTargetUpdated = true;
    }

    [DebuggerStepThrough]
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // Slot 0 is the format and slot 1 its {0} argument, so "{0} is required" with Title
        // "Start" gives "Start is required".
        object[] array = new object[2]
        {
            mGlobal.Defaults["Form.Validator.Required"], Title
        };
        // Copy-back flags for the late-bound call, one per argument slot, both starting as true.
        bool[] array2 = new bool[2] { true, true };
        bool flag = false;
        if (Information.IsDate(RuntimeHelpers.GetObjectValue(value)))
        {
            try
            {
                Conversions.ToDate(value);
                flag = true;
            }
            catch (Exception ex)
            {
                // A conversion that throws even though IsDate accepted the entry is swallowed
                // here, leaving flag false and the entry invalid.
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        bool isValid = flag;
        object obj = NewLateBinding.LateGet(null,
            typeof(string), "Format",
            array, null, null, array2);
        // Each write-back runs only where the late binder left its copy-back flag set.
        if (array2[0])
        {
            mGlobal.Defaults["Form.Validator.Required"] = RuntimeHelpers.GetObjectValue(RuntimeHelpers.GetObjectValue(array[0]));
        }

        if (array2[1])
        {
            Title = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(array[1]), typeof(string));
        }

        return new ValidationResult(isValid, RuntimeHelpers.GetObjectValue(obj));
    }
}
