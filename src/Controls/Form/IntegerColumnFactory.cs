/*
 * Builds the text box that edits an integer field in an item form. The constructor seeds every
 * setting from the shared mGlobal.Defaults table under keys starting "Form.Column.Integer.", so a
 * new factory starts from the configured defaults and callers only override what differs.
 * CreateControl takes a text box and binding from TextBoxColumnFactory.CreateTextBox, adds the
 * integer format, range and required rules to that binding, and attaches the binding last.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Melriria.WPF.Controls.Form
{
    public class IntegerColumnFactory : BaseColumnFactory
    {
        private int _MaxLength;

        private TextAlignment _TextAlignment;

        private string _Format;

        private int _MinValue;

        private int _MaxValue;

        public int MaxLength
        {
            get
            {
                return _MaxLength;
            }
            set
            {
                _MaxLength = value;
            }
        }

        public TextAlignment TextAlignment
        {
            get
            {
                return _TextAlignment;
            }
            set
            {
                _TextAlignment = value;
            }
        }

        public string Format
        {
            get
            {
                return _Format;
            }
            set
            {
                _Format = value;
            }
        }

        public int MinValue
        {
            get
            {
                return _MinValue;
            }
            set
            {
                _MinValue = value;
            }
        }

        public int MaxValue
        {
            get
            {
                return _MaxValue;
            }
            set
            {
                _MaxValue = value;
            }
        }

        public IntegerColumnFactory()
        {
            StyleName = Conversions.ToString(mGlobal.Defaults["Form.Column.Integer.StyleName"]);
            Height = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Integer.Height"]);
            Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Integer.Width"]);
            SuppressHeading = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Integer.SuppressHeading"]);
            Stretch = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Integer.Stretch"]);
            IsRequired = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Integer.IsRequired"]);
            IsReadonly = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Integer.IsReadonly"]);
            MaxLength = Conversions.ToInteger(mGlobal.Defaults["Form.Column.Integer.MaxLength"]);
            // TextAlignment is kept as a number in Defaults and cast to the enum, so for example 1
            // gives TextAlignment.Right.
            TextAlignment = (TextAlignment)Conversions.ToInteger(mGlobal.Defaults["Form.Column.Integer.TextAlignment"]);
            Format = Conversions.ToString(mGlobal.Defaults["Form.Column.Integer.Format"]);
            MinValue = Conversions.ToInteger(mGlobal.Defaults["Form.Column.Integer.MinValue"]);
            MaxValue = Conversions.ToInteger(mGlobal.Defaults["Form.Column.Integer.MaxValue"]);
        }

        public override FrameworkElement CreateControl(ItemForm form)
        {
            TextBox element = null;
            Binding binding = null;
            // CreateTextBox fills both refs, and the rest of this method uses element and binding
            // without a null check.
            TextBoxColumnFactory.CreateTextBox(ref element, ref binding, this, form);
            element.TextAlignment = TextAlignment;
            // VB string comparison treats null as empty, so a null or empty Format leaves
            // StringFormat untouched.
            if (Operators.CompareString(Format, string.Empty, false) != 0)
            {
                binding.StringFormat = Format;
            }
            // int.MinValue and int.MaxValue act as "no bound": with MinValue 0 and MaxValue
            // 2147483647, only the greater-than rule is added.
            if (MinValue > -2147483648)
            {
                binding.ValidationRules.Add(new IntegerGreaterThan(Path, MinValue));
            }
            if (MaxValue < 2147483647)
            {
                binding.ValidationRules.Add(new IntegerLessThan(Path, MaxValue));
            }
            if (IsRequired)
            {
                binding.ValidationRules.Add(new IntegerRequired(Path));
            }
            // The error flags are switched on only when the binding carries at least one rule,
            // whichever step added it.
            if (binding.ValidationRules.Count > 0)
            {
                binding.ValidatesOnDataErrors = true;
                binding.NotifyOnValidationError = true;
            }
            // All binding settings are made before SetBinding, because WPF does not allow a
            // Binding to be changed once it is in use. PropertyChanged pushes and validates each
            // keystroke instead of waiting for focus loss.
            binding.Mode = BindingMode.TwoWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            element.SetBinding(TextBox.TextProperty, binding);
            // A MaxLength of zero or less keeps the text box's own limit, where zero means
            // unlimited.
            if (MaxLength > 0)
            {
                element.MaxLength = MaxLength;
            }
            return element;
        }
    }
}
