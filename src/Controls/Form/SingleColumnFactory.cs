/*
 * Builds a single-line TextBox for editing a float, bound two-way to the column's Path. The
 * constructor fills every setting from the shared mGlobal.Defaults table under
 * "Form.Column.Single." keys. CreateControl lets TextBoxColumnFactory.CreateTextBox make the box
 * and an unattached Binding, then adds alignment, an optional StringFormat and range and required
 * rules. It attaches the binding only after all of that is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    public class SingleColumnFactory : BaseColumnFactory
    {
        private int _MaxLength;
        public int MaxLength
        {
            get { return _MaxLength; }
            set { _MaxLength = value; }
        }
        private TextAlignment _TextAlignment;
        public TextAlignment TextAlignment
        {
            get { return _TextAlignment; }
            set { _TextAlignment = value; }
        }
        private string _Format;
        public string Format
        {
            get { return _Format; }
            set { _Format = value; }
        }
        private float _MinValue;
        public float MinValue
        {
            get { return _MinValue; }
            set { _MinValue = value; }
        }
        private float _MaxValue;
        public float MaxValue
        {
            get { return _MaxValue; }
            set { _MaxValue = value; }
        }
        public SingleColumnFactory() : base()
        {
            this.StyleName = Conversions.ToString(mGlobal.Defaults["Form.Column.Single.StyleName"]);
            this.Height = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Single.Height"]);
            this.Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.Single.Width"]);
            this.SuppressHeading = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Single.SuppressHeading"]);
            this.Stretch = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Single.Stretch"]);
            this.IsRequired = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Single.IsRequired"]);
            this.IsReadonly = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.Single.IsReadonly"]);
            this.MaxLength = Conversions.ToInteger(mGlobal.Defaults["Form.Column.Single.MaxLength"]);
            // The stored integer is cast straight to the WPF enum, so a default of 2 gives
            // TextAlignment.Center and 1 gives Right.
            this.TextAlignment = (TextAlignment)Conversions.ToInteger(mGlobal.Defaults["Form.Column.Single.TextAlignment"]);
            this.Format = Conversions.ToString(mGlobal.Defaults["Form.Column.Single.Format"]);
            this.MinValue = Conversions.ToSingle(mGlobal.Defaults["Form.Column.Single.MinValue"]);
            this.MaxValue = Conversions.ToSingle(mGlobal.Defaults["Form.Column.Single.MaxValue"]);
        }

        public override FrameworkElement CreateControl(ItemForm form)
        {
            TextBox ctl = default;
            Binding bind = default;
            // CreateTextBox creates the TextBox because ctl is null here, and it always hands back
            // a fresh Binding that is not yet attached. That is why the binding can still be
            // changed below.
            TextBoxColumnFactory.CreateTextBox(ref ctl, ref bind, this, form);
            ctl.TextAlignment = this.TextAlignment;
            // Operators.CompareString treats a null string as equal to an empty one, so both skip
            // this and leave the value unformatted.
            if (Operators.CompareString(this.Format, string.Empty, false) != 0)
            {
                bind.StringFormat = this.Format;
            }

            // float.MinValue and float.MaxValue act as "no bound". For example, MinValue = 0 adds
            // a SingleGreaterThan rule built from Path and 0, while leaving MinValue at
            // float.MinValue adds nothing.
            if (this.MinValue > float.MinValue)
            {
                bind.ValidationRules.Add(new SingleGreaterThan(this.Path, this.MinValue));
            }

            if (this.MaxValue < float.MaxValue)
            {
                bind.ValidationRules.Add(new SingleLessThan(this.Path, this.MaxValue));
            }

            if (this.IsRequired)
            {
                bind.ValidationRules.Add(new SingleRequired(this.Path));
            }

            // Both flags are set only when at least one rule exists. ValidatesOnDataErrors also
            // brings in IDataErrorInfo checks, and NotifyOnValidationError raises the
            // Validation.Error event on the box.
            if (bind.ValidationRules.Count > 0)
            {
                bind.ValidatesOnDataErrors = true;
                bind.NotifyOnValidationError = true;
            }

            // A PropertyChanged trigger writes back and re-runs the rules on every keystroke, not
            // on lost focus. SetBinding comes last because WPF forbids changing a Binding once it
            // is in use.
            bind.Mode = BindingMode.TwoWay;
            bind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            ctl.SetBinding(TextBox.TextProperty, bind);
            // Zero or a negative value leaves the TextBox's own MaxLength, which means no limit.
            if (MaxLength > 0)
            {
                ctl.MaxLength = this.MaxLength;
            }

            return ctl;
        }
    }
}
