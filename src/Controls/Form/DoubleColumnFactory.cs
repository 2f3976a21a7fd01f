/*
 * Builds a two-way bound TextBox for a floating-point field of an ItemForm. The constructor seeds
 * its settings from the shared mGlobal.Defaults table under "Form.Column.Double." keys, so callers
 * override only what differs. CreateControl gets a base TextBox and Binding from
 * TextBoxColumnFactory.CreateTextBox. It then adds alignment, a display format, and range and
 * required validation rules to them before attaching the binding. The binding has to be fully
 * configured before SetBinding, because WPF rejects changes to a Binding once it is in use.
 */
using Microsoft.VisualBasic.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Melriria.WPF.Controls.Form
{
    public class DoubleColumnFactory : BaseColumnFactory
    {
        /// <summary>
        /// Upper bound on typed characters; only values above zero are applied to the TextBox.
        /// </summary>
        private int _MaxLength;
        private TextAlignment _TextAlignment;
        private string _Format;
        /// <summary>
        /// double.MinValue acts as "no lower bound"; any other value adds a DoubleGreaterThan rule.
        /// </summary>
        private double _MinValue;
        /// <summary>
        /// double.MaxValue acts as "no upper bound"; any other value adds a DoubleLessThan rule.
        /// </summary>
        private double _MaxValue;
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

        public double MinValue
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

        public double MaxValue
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

        public DoubleColumnFactory()
        {
            StyleName = Conversions.ToString(mGlobal.Defaults["Form.Column.Double.StyleName"]);
            Height = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Double.Height"]);
            Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Double.Width"]);
            SuppressHeading = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Double.SuppressHeading"]);
            Stretch = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Double.Stretch"]);
            IsRequired = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Double.IsRequired"]);
            IsReadonly = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Double.IsReadonly"]);
            MaxLength = Conversions.ToInteger(mGlobal.Defaults["Form.Column.Double.MaxLength"]);
            // The default is stored as an integer and cast to the enum, e.g. 2 becomes
            // TextAlignment.Center.
            TextAlignment = (TextAlignment)Conversions.ToInteger(mGlobal.Defaults["Form.Column.Double.TextAlignment"]);
            Format = Conversions.ToString(mGlobal.Defaults["Form.Column.Double.Format"]);
            MinValue = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Double.MinValue"]);
            MaxValue = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Double.MaxValue"]);
        }

        public override FrameworkElement CreateControl(ItemForm form)
        {
            TextBox view = default;
            Binding binding = default;
            // Both locals start null and are filled by the helper through ref; every step below
            // relies on it having set both.
            TextBoxColumnFactory.CreateTextBox(ref view, ref binding, this, form);
            view.TextAlignment = TextAlignment;
            // VB string comparison treats null as empty, so a null or empty Format leaves
            // StringFormat unset; a format such as "N2" would show 3.14159 as 3.14.
            if (Operators.CompareString(Format, string.Empty, TextCompare: false) != 0)
            {
                binding.StringFormat = Format;
            }

            // E.g. MinValue 0 adds DoubleGreaterThan(Path, 0), while double.MinValue adds nothing.
            if (MinValue > double.MinValue)
            {
                binding.ValidationRules.Add(new DoubleGreaterThan(Path, MinValue));
            }

            if (MaxValue < double.MaxValue)
            {
                binding.ValidationRules.Add(new DoubleLessThan(Path, MaxValue));
            }

            if (IsRequired)
            {
                binding.ValidationRules.Add(new DoubleRequired(Path));
            }

            // The validation flags are turned on only when at least one rule was added;
            // NotifyOnValidationError then raises Validation.Error on the TextBox when a rule
            // fails.
            if (binding.ValidationRules.Count > 0)
            {
                binding.ValidatesOnDataErrors = true;
                binding.NotifyOnValidationError = true;
            }

            // PropertyChanged pushes every keystroke to the source, so the rules above run as the
            // user types rather than on focus loss.
            binding.Mode = BindingMode.TwoWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            view.SetBinding(TextBox.TextProperty, binding);
            // Zero or negative keeps the TextBox's own MaxLength, which places no limit on input.
            if (MaxLength > 0)
            {
                view.MaxLength = MaxLength;
            }

            return view;
        }
    }
}
