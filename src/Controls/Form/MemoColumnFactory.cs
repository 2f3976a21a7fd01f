using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Melriria.WPF.Controls.Form
{
    /// <summary>
    /// Factory class to create a multi-line text box column.
    /// </summary>
    public class MemoColumnFactory : BaseColumnFactory
    {
        /// <summary>Public access to _MaxLength.</summary>
        private int _MaxLength;

        /// <summary>Public access to _TextAlignment.</summary>
        private TextAlignment _TextAlignment;

        /// <summary>Public access to _TextWrapping.</summary>
        private TextWrapping _TextWrapping;

        /// <summary>Public access to _MaxLines.</summary>
        private int _MaxLines;

        /// <summary>Public access to _AcceptsReturn.</summary>
        private bool _AcceptsReturn;

        /// <summary>Public access to _AcceptsTab.</summary>
        private bool _AcceptsTab;

        /// <summary>Public access to _MinHeight.</summary>
        private double _MinHeight;

        /// <summary>The column max length.</summary>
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

        /// <summary>The column text wrapping.</summary>
        public TextWrapping TextWrapping
        {
            set
            {
                _TextWrapping = value;
            }

            get
            {
                return _TextWrapping;
            }
        }

        /// <summary>The column max number of lines.</summary>
        public int MaxLines
        {
            set
            {
                _MaxLines = value;
            }

            get
            {
                return _MaxLines;
            }
        }

        /// <summary>Whether the column accepts the return key.</summary>
        public bool AcceptsReturn
        {
            set
            {
                _AcceptsReturn = value;
            }

            get
            {
                return _AcceptsReturn;
            }
        }

        /// <summary>Whether the column accepts the tab key.</summary>
        public bool AcceptsTab
        {
            set
            {
                _AcceptsTab = value;
            }

            get
            {
                return _AcceptsTab;
            }
        }

        /// <summary>The column minHeight.</summary>
        public double MinHeight
        {
            set
            {
                _MinHeight = value;
            }

            get
            {
                return _MinHeight;
            }
        }

        /// <summary>Constructor</summary>
        public MemoColumnFactory() : base()
        {
            // Defaults come from mGlobal.Defaults under Form.Column.Memo keys; each must exist and
            // convert, or construction throws.
            StyleName = Convert.ToString(mGlobal.Defaults["Form.Column.Memo.StyleName"]);
            Height = Convert.ToDouble(mGlobal.Defaults["Form.Column.Memo.Height"]);
            Width = Convert.ToDouble(mGlobal.Defaults["Form.Column.Memo.Width"]);
            SuppressHeading = Convert.ToBoolean(mGlobal.Defaults["Form.Column.Memo.SuppressHeading"]);
            Stretch = Convert.ToBoolean(mGlobal.Defaults["Form.Column.Memo.Stretch"]);
            IsRequired = Convert.ToBoolean(mGlobal.Defaults["Form.Column.Memo.IsRequired"]);
            IsReadonly = Convert.ToBoolean(mGlobal.Defaults["Form.Column.Memo.IsReadonly"]);
            MaxLength = Convert.ToInt32(mGlobal.Defaults["Form.Column.Memo.MaxLength"]);
            // Alignment and wrapping are stored as integers cast straight to their enums, so they
            // must be defined values of TextAlignment and TextWrapping.
            TextAlignment = (TextAlignment)Convert.ToInt32(mGlobal.Defaults["Form.Column.Memo.TextAlignment"]);
            TextWrapping = (TextWrapping)Convert.ToInt32(mGlobal.Defaults["Form.Column.Memo.TextWrapping"]);
            MaxLines = Convert.ToInt32(mGlobal.Defaults["Form.Column.Memo.MaxLines"]);
            AcceptsReturn = Convert.ToBoolean(mGlobal.Defaults["Form.Column.Memo.AcceptsReturn"]);
            // MinHeight has no default key here, so it stays 0 unless a caller sets it.
            AcceptsTab = Convert.ToBoolean(mGlobal.Defaults["Form.Column.Memo.AcceptsTab"]);
        }

        /// <summary>Create a TextBox based on the given parameters.</summary>
        /// <param name="form">The parent form.</param>
        public override FrameworkElement CreateControl(ItemForm form)
        {
            // Create the text box.
            TextBox ctl = null;
            Binding lBinding = null;
            // CreateTextBox sets both the text box and its binding through the ref parameters;
            // everything after it changes what that call produced.
            TextBoxColumnFactory.CreateTextBox(ref ctl, ref lBinding, this, form);

            // Allow return/tab/multiline support.
            ctl.AcceptsReturn = AcceptsReturn;
            // AcceptsTab lets the Tab key insert a tab into the text instead of moving focus to
            // the next field.
            ctl.AcceptsTab = AcceptsTab;
            // MaxLines caps how many lines are visible before scrolling, not how many can be
            // typed; it works together with Height and MinHeight.
            ctl.MaxLines = MaxLines;
            ctl.TextWrapping = TextWrapping;

            // Plain text support.
            ctl.TextAlignment = TextAlignment;
            ctl.MinHeight = MinHeight;
            // A fixed two-unit padding is applied on every side regardless of style, and it
            // overrides any padding set by the style.
            ctl.Padding = new Thickness(2);

            // Add required rule if necessary.
            if (IsRequired)
                lBinding.ValidationRules.Add(new TextRequired(Path));

            // Validate on data errors if we have rules.
            if (lBinding.ValidationRules.Count > 0)
            {
                // Without any rules these flags stay off, so an optional memo raises no validation
                // errors.
                lBinding.ValidatesOnDataErrors = true;
                lBinding.NotifyOnValidationError = true;
            }

            // Bind to column using updatesourcetrigger of propertychanged.
            lBinding.Mode = BindingMode.TwoWay;
            // PropertyChanged pushes every keystroke to the source, so required checks react while
            // typing rather than when focus leaves.
            lBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            ctl.SetBinding(TextBox.TextProperty, lBinding);

            // Zero or a negative max length leaves the text box limit at its default of none.
            if (MaxLength > 0)
                ctl.MaxLength = MaxLength;

            // Return the text box control.
            return ctl;
        }
    }
}
