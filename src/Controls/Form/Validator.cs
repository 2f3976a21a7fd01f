/*
 * WPF ValidationRule classes check a bound entry against a fixed bound, a prefix, a required value
 * or an allowed list. Each rule takes a Title for its error message and, where it compares, a
 * Value to compare against. The numeric bound rules hand conversion and comparison to
 * mSupport.Passes. The required rules try the conversion themselves, and the text rules compare
 * strings with Visual Basic runtime helpers. Messages for the required rules are built by
 * formatting the "Form.Validator.Required" entry of mGlobal.Defaults with the Title.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    /// <summary>
    /// Passes when the entry, read as a long, is at least Value, so the bound itself passes. With
    /// Value 10 and Title "Qty", an entry of 10 passes and 9 fails with "Qty is less than 10".
    /// </summary>
    public class LongGreaterThan : ValidationRule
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

        /// <summary>
        /// Parameterless constructor for XAML use. It leaves Title null and Value 0 and does not
        /// set ValidatesOnTargetUpdated, so that property must be set separately if the rule should
        /// also run when the source pushes a value into the control.
        /// </summary>
        public LongGreaterThan()
        {
        }

        public LongGreaterThan(string title, long value)
        {
            Title = title;
            Value = value;
            // Makes the rule also run when the binding writes a source value into the control. An
            // initial value that breaks the rule is then flagged at once, not only after the user
            // edits it.
            ValidatesOnTargetUpdated = true;
        }

        public override ValidationResult Validate(object? value, CultureInfo? cultureInfo)
        {
            // An empty or non-numeric entry, or one out of range, fails validation instead of
            // throwing.
            return new ValidationResult(mSupport.Passes(() => Conversions.ToLong(value) >= Value), $"{Title} is less than {Value}");
        }
    }

    /// <summary>
    /// Mirror of LongGreaterThan: passes when the entry, read as a long, is at most Value, with the
    /// bound itself allowed.
    /// </summary>
    public class LongLessThan : ValidationRule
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

        public LongLessThan()
        {
        }

        public LongLessThan(string title, long value)
        {
            Title = title;
            Value = value;
            ValidatesOnTargetUpdated = true;
        }

        public override ValidationResult Validate(object? value, CultureInfo? cultureInfo)
        {
            // An empty or non-numeric entry, or one out of range, fails validation instead of
            // throwing.
            return new ValidationResult(mSupport.Passes(() => Conversions.ToLong(value) <= Value), $"{Title} is greater than {Value}");
        }
    }

    /// <summary>
    /// Passes only when the entry is numeric and converts to a long. The same message is returned
    /// whatever the reason for failure.
    /// </summary>
    public class LongRequired : ValidationRule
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

        public LongRequired()
        {
        }

        public LongRequired(string title)
        {
            Title = title;
            ValidatesOnTargetUpdated = true;
        }

        public override ValidationResult Validate(object? value, CultureInfo? cultureInfo)
        {
            bool result = false;

            // IsNumeric screens out empty and non-numeric text before any conversion is tried, so
            // most failures never reach the catch.
            if (Information.IsNumeric(RuntimeHelpers.GetObjectValue(value)))
            {
                // A numeric entry that still cannot become a long, such as one beyond the long
                // range, throws here and leaves result false.
                try
                {
                    Conversions.ToLong(value);
                    result = true;
                }
                catch (Exception ex)
                {
                    // The exception is recorded in the Visual Basic error state and cleared
                    // straight away. It is swallowed and validation simply fails.
                    ProjectData.SetProjectError(ex);
                    ProjectData.ClearProjectError();
                }
            }

            bool v = result;

            var obj = mGlobal.Defaults;
            // Calls string.Format through late binding, with the "Form.Validator.Required" entry
            // of mGlobal.Defaults as the format and Title as its argument, so a {0} in that entry
            // is replaced by Title.
            object @this = NewLateBinding.LateGet(null, typeof(string), "Format", new object[] { obj["Form.Validator.Required"], Title }, null, null, null);

            return new ValidationResult(v, @this);
        }
    }

    /// <summary>
    /// Float counterpart of LongGreaterThan: the entry is read as a float and must be at least
    /// Value. The message shows Value formatted by the current culture, since the interpolation
    /// does not name one.
    /// </summary>
    public class SingleGreaterThan : ValidationRule
    {
        private string _Title;
        private float _Value;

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

        public float Value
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

        public SingleGreaterThan()
        {
        }

        public SingleGreaterThan(string title, float value)
        {
            Title = title;
            Value = value;
            ValidatesOnTargetUpdated = true;
        }

        public override ValidationResult Validate(object? value, CultureInfo? cultureInfo)
        {
            // An empty or non-numeric entry fails validation instead of throwing.
            return new ValidationResult(mSupport.Passes(() => Conversions.ToSingle(value) >= Value), $"{Title} is less than {Value}");
        }
    }

    /// <summary>
    /// Passes when the entry, read as a float, is at most Value; the bound itself passes.
    /// </summary>
    public class SingleLessThan : ValidationRule
    {
        private string _Title;
        private float _Value;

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

        public float Value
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

        public SingleLessThan()
        {
        }

        public SingleLessThan(string title, float value)
        {
            Title = title;
            Value = value;
            ValidatesOnTargetUpdated = true;
        }

        public override ValidationResult Validate(object? value, CultureInfo? cultureInfo)
        {
            // An empty or non-numeric entry fails validation instead of throwing.
            return new ValidationResult(mSupport.Passes(() => Conversions.ToSingle(value) <= Value), $"{Title} is greater than {Value}");
        }
    }

    /// <summary>
    /// Same steps as LongRequired, with the conversion made to a float; it builds its message from
    /// the same defaults entry.
    /// </summary>
    public class SingleRequired : ValidationRule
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

        public SingleRequired()
        {
        }

        public SingleRequired(string title)
        {
            Title = title;
            ValidatesOnTargetUpdated = true;
        }

        public override ValidationResult Validate(object? value, CultureInfo? cultureInfo)
        {
            bool result = false;

            if (Information.IsNumeric(RuntimeHelpers.GetObjectValue(value)))
            {
                try
                {
                    Conversions.ToSingle(value);
                    result = true;
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    ProjectData.ClearProjectError();
                }
            }

            bool v = result;

            var obj = mGlobal.Defaults;
            object @this = NewLateBinding.LateGet(null, typeof(string), "Format", new object[] { obj["Form.Validator.Required"], Title }, null, null, null);

            return new ValidationResult(v, @this);
        }
    }

    /// <summary>
    /// Passes when the entry sorts at or after Value. CompareString with false compares in binary,
    /// case-sensitive order. With Value "m", the entry "n" passes but "Z" fails, because uppercase
    /// letters sort before lowercase ones.
    /// </summary>
    public class TextGreaterThan : ValidationRule
    {
        private string _Title;
        private string _Value;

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

        public string Value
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

        public TextGreaterThan()
        {
        }

        public TextGreaterThan(string title, string value)
        {
            Title = title;
            Value = value;
            ValidatesOnTargetUpdated = true;
        }

        public override ValidationResult Validate(object? value, CultureInfo? cultureInfo)
        {
            // Conversions.ToString turns a non-string entry into text before the comparison.
            // CompareString treats a null string as empty text.
            string v = Conversions.ToString(value);
            return new ValidationResult(Operators.CompareString(v, Value, false) >= 0, $"{Title} is less than {Value}");
        }
    }

    /// <summary>
    /// Passes when the entry sorts at or before Value in the same binary, case-sensitive order. An
    /// empty entry passes any Value, since empty text sorts first.
    /// </summary>
    public class TextLessThan : ValidationRule
    {
        private string _Title;
        private string _Value;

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

        public string Value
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

        public TextLessThan()
        {
        }

        public TextLessThan(string title, string value)
        {
            Title = title;
            Value = value;
            ValidatesOnTargetUpdated = true;
        }

        public override ValidationResult Validate(object? value, CultureInfo? cultureInfo)
        {
            string v = Conversions.ToString(value);
            return new ValidationResult(Operators.CompareString(v, Value, false) <= 0, $"{Title} is greater than {Value}");
        }
    }

    /// <summary>
    /// Case-insensitive prefix test. With Value "AB", the entries "abc" and "AB" pass, while "A"
    /// and "xab" fail.
    /// </summary>
    public class StartsWith : ValidationRule
    {
        private string _Title;
        private string _Value;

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

        public string Value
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

        public StartsWith()
        {
        }

        public StartsWith(string title, string value)
        {
            Title = title;
            Value = value;
            ValidatesOnTargetUpdated = true;
        }

        public override ValidationResult Validate(object? value, CultureInfo? cultureInfo)
        {
            // Concatenating with "" turns a null value into an empty string, so the length and
            // Left calls never see null. An entry shorter than Value, or empty, fails.
            var obj = Operators.ConcatenateObject("", RuntimeHelpers.GetObjectValue(value));
            // Len returns 0 for a null Value, and a length of 0 makes both Left calls return empty
            // text. A null or empty Value therefore lets every entry pass.
            int length = Strings.Len(Value);
            // Both sides are cut to Value's length and compared with ignoreCase true, which
            // follows the current culture's casing rules.
            return new ValidationResult(string.Compare(Strings.Left(Conversions.ToString(obj), length), Strings.Left(Value, length), true) == 0, $"{Title} does not start with '{Value}'.");
        }
    }

    /// <summary>
    /// Passes when the entry, as text, is anything but empty. Whitespace-only text such as " "
    /// still passes, because nothing is trimmed.
    /// </summary>
    public class TextRequired : ValidationRule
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

        public TextRequired()
        {
        }

        public TextRequired(string title)
        {
            Title = title;
            ValidatesOnTargetUpdated = true;
        }

        public override ValidationResult Validate(object? value, CultureInfo? cultureInfo)
        {
            // A null entry concatenates to empty text and fails. CompareObjectNotEqual returns a
            // boxed bool, which is unboxed here.
            bool v = (bool)RuntimeHelpers.GetObjectValue(Operators.CompareObjectNotEqual(Operators.ConcatenateObject("", RuntimeHelpers.GetObjectValue(value)), "", false));

            var obj = mGlobal.Defaults;
            object @this = NewLateBinding.LateGet(null, typeof(string), "Format", new object[] { obj["Form.Validator.Required"], Title }, null, null, null);

            return new ValidationResult(v, @this);
        }
    }

    /// <summary>
    /// Passes when the entry matches one of the comma-separated items, ignoring case under the
    /// current culture. It has no Title; its message names the entry and the raw ItemsCsv text.
    /// </summary>
    public class TextInList : ValidationRule
    {
        private string _itemsCsv;
        /// <summary>
        /// Holds the parsed items. The constructor gives it a case-insensitive comparer, so "RED"
        /// matches an item "Red".
        /// </summary>
        private System.Collections.Generic.HashSet<string> _validValues;

        public TextInList()
        {
            _itemsCsv = string.Empty;
            _validValues = new System.Collections.Generic.HashSet<string>(System.StringComparer.CurrentCultureIgnoreCase);
        }

        public string ItemsCsv
        {
            get
            {
                return _itemsCsv;
            }
            // Splits on commas, trims each piece and skips empty ones, so "Red, green ,,Blue"
            // gives Red, green and Blue. The set is never cleared here: items from an earlier
            // assignment stay valid while the getter returns only the latest text.
            set
            {
                _itemsCsv = value;
                string[] array = Strings.Split(value, ",");
                for (int i = 0; i < array.Length; i++)
                {
                    string s = array[i];
                    s = Strings.Trim(s);

                    if (Operators.CompareString(s, string.Empty, false) != 0 && !_validValues.Contains(s))
                    {
                        _validValues.Add(s);
                    }
                }
            }
        }

        public override ValidationResult Validate(object? value, CultureInfo? cultureInfo)
        {
            // The entry is not trimmed, so " Red" fails even when "Red" is in the list.
            return new ValidationResult(_validValues.Contains(Conversions.ToString(value)), $"{RuntimeHelpers.GetObjectValue(value)} is not in {_itemsCsv}");
        }
    }
}
