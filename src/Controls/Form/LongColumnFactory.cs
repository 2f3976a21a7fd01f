using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Melriria.WPF.Controls.Form
{
    /// <summary>
    /// Factory class to create a long integer text box column.
    /// </summary>
    public class LongColumnFactory : BaseColumnFactory
    {
        /// <summary>Public access to _MaxLength.</summary>
        private int _MaxLength;

        /// <summary>Public access to _TextAlignment.</summary>
        private TextAlignment _TextAlignment;

        /// <summary>Public access to _Format.</summary>
        private string _Format;

        /// <summary>Public access to _MinValue.</summary>
        private long _MinValue;

        /// <summary>Public access to _MaxValue.</summary>
        private long _MaxValue;

        /// <summary>The max length of the column.</summary>
        public int MaxLength
        {
            set
            {
                _MaxLength = value;
            }

            get
            {
                return _MaxLength;
            }
        }

        /// <summary>The column text alignment.</summary>
        public TextAlignment TextAlignment
        {
            set
            {
                _TextAlignment = value;
            }

            get
            {
                return _TextAlignment;
            }
        }

        /// <summary>The column display format.</summary>
        public string Format
        {
            set
            {
                _Format = value;
            }

            get
            {
                return _Format;
            }
        }

        /// <summary>The column minimum value.</summary>
        public long MinValue
        {
            set
            {
                _MinValue = value;
            }

            get
            {
                return _MinValue;
            }
        }

        /// <summary>The column maximum value.</summary>
        public long MaxValue
        {
            set
            {
                _MaxValue = value;
            }

            get
            {
                return _MaxValue;
            }
        }

        /// <summary>Constructor</summary>
        public LongColumnFactory() : base()
        {
            // All defaults come from mGlobal.Defaults under Form.Column.Long keys; each must exist
            // and convert, or the constructor throws.
            StyleName = Convert.ToString(mGlobal.Defaults["Form.Column.Long.StyleName"]);
            Height = Convert.ToDouble(mGlobal.Defaults["Form.Column.Long.Height"]);
            Width = Convert.ToDouble(mGlobal.Defaults["Form.Column.Long.Width"]);
            SuppressHeading = Convert.ToBoolean(mGlobal.Defaults["Form.Column.Long.SuppressHeading"]);
            Stretch = Convert.ToBoolean(mGlobal.Defaults["Form.Column.Long.Stretch"]);
            IsRequired = Convert.ToBoolean(mGlobal.Defaults["Form.Column.Long.IsRequired"]);
            IsReadonly = Convert.ToBoolean(mGlobal.Defaults["Form.Column.Long.IsReadonly"]);
            MaxLength = Convert.ToInt32(mGlobal.Defaults["Form.Column.Long.MaxLength"]);
            // The stored integer is cast straight to TextAlignment, so it must be one of that
            // enum's defined values.
            TextAlignment = (TextAlignment)Convert.ToInt32(mGlobal.Defaults["Form.Column.Long.TextAlignment"]);
            Format = Convert.ToString(mGlobal.Defaults["Form.Column.Long.Format"]);
            // MinValue and MaxValue defaults act as bounds only when they differ from
            // long.MinValue and long.MaxValue; those extremes mean no limit.
            MinValue = Convert.ToInt64(mGlobal.Defaults["Form.Column.Long.MinValue"]);
            MaxValue = Convert.ToInt64(mGlobal.Defaults["Form.Column.Long.MaxValue"]);
        }

        /// <summary>Create a TextBox based on the given parameters.</summary>
        /// <param name="form">The parent form.</param>
        public override FrameworkElement CreateControl(ItemForm form)
        {
            // Create the text box.
            TextBox ctl = null;
            Binding lBinding = null;
            // CreateTextBox fills in both the text box and its binding through the ref parameters,
            // so both start as null here and are set by that call.
            TextBoxColumnFactory.CreateTextBox(ref ctl, ref lBinding, this, form);

            // Plain text support.
            ctl.TextAlignment = TextAlignment;

            // Format the displayed value if necessary.
            if (!string.IsNullOrEmpty(Format))
                lBinding.StringFormat = Format;

            // Add min value if necessary.
            if (MinValue > long.MinValue)
            {
                lBinding.ValidationRules.Add(new LongGreaterThan(Path, MinValue));
            }

            // Add max value if necessary.
            if (MaxValue < long.MaxValue)
            {
                lBinding.ValidationRules.Add(new LongLessThan(Path, MaxValue));
            }

            // Add required rule if necessary.
            if (IsRequired)
                lBinding.ValidationRules.Add(new LongRequired(Path));

            // Bind to column using updatesourcetrigger of propertychanged.
            lBinding.Mode = BindingMode.TwoWay;
            lBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            // Validate on data errors if we have rules.
            if (lBinding.ValidationRules.Count > 0)
            {
                lBinding.ValidatesOnDataErrors = true;
                lBinding.NotifyOnValidationError = true;
            }

            // The binding is attached only after every rule and flag is set, so all of them are in
            // place when it is attached.
            ctl.SetBinding(TextBox.TextProperty, lBinding);

            // Max length, if specified.
            if (MaxLength > 0)
                ctl.MaxLength = MaxLength;

            // Return the text box control.
            return ctl;
        }
    }
}
