/*
 * Builds plain text columns and holds CreateTextBox, the shared helper that the Single,
 * SolidBrush, StringTitle and Thickness factories also call. CreateTextBox makes or reuses a
 * TextBox, sets style, tooltip, read-only state, sizing and a fresh Binding with the column's
 * Path, but it does not attach the binding. Each caller then adds converters, formats or rules and
 * calls SetBinding itself, since WPF forbids changes to a Binding once it is attached.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    public class TextBoxColumnFactory : BaseColumnFactory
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

        public TextBoxColumnFactory() : base()
        {
            this.StyleName = Conversions.ToString(mGlobal.Defaults["Form.Column.TextBox.StyleName"]);
            this.Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.TextBox.Width"]);
            this.SuppressHeading = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.TextBox.SuppressHeading"]);
            this.Stretch = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.TextBox.Stretch"]);
            this.IsRequired = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.TextBox.IsRequired"]);
            this.IsReadonly = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.TextBox.IsReadonly"]);
            this.MaxLength = Conversions.ToInteger(mGlobal.Defaults["Form.Column.TextBox.MaxLength"]);
            this.TextAlignment = (TextAlignment)Conversions.ToInteger(mGlobal.Defaults["Form.Column.TextBox.TextAlignment"]);
            // A null entry leaves a zero Thickness. A non-null entry must be a boxed Thickness.
            this.BorderThickness = mGlobal.Defaults["Form.Column.TextBox.BorderThickness"] is object thickness ? (Thickness)thickness : default;
        }

        public override FrameworkElement CreateControl(ItemForm form)
        {
            TextBox ctl = default;
            Binding bind = default;
            // bind comes back new, with its Path set but not yet attached, and is kept in ctl.Tag
            // as well.
            CreateTextBox(ref ctl, ref bind, this, form);
            if (form.ShowTooltips)
            {
                ctl.ToolTip = this.Header;
            }

            ctl.TextAlignment = this.TextAlignment;
            // TextRequired is the only rule this factory adds, so without IsRequired the
            // validation flags below stay off.
            if (this.IsRequired)
            {
                bind.ValidationRules.Add(new TextRequired(this.Path));
            }

            if (bind.ValidationRules.Count > 0)
            {
                bind.ValidatesOnDataErrors = true;
                bind.NotifyOnValidationError = true;
            }

            bind.Mode = BindingMode.TwoWay;
            bind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            ctl.SetBinding(TextBox.TextProperty, bind);
            // Only a positive MaxLength is applied. Zero leaves the TextBox unlimited.
            if (this.MaxLength > 0)
            {
                ctl.MaxLength = this.MaxLength;
            }

            return ctl;
        }
        /// <summary>
        /// ctl is passed by ref so that a caller-supplied TextBox is kept and a null one is
        /// replaced by a new TextBox. bind is always overwritten with a new Binding, so any binding
        /// passed in is discarded.
        /// </summary>
        public static void CreateTextBox(ref TextBox ctl, ref Binding bind, BaseColumnFactory @base, ItemForm form)
        {
            if (ctl == null)
            {
                ctl = new();
            }

            if (form.ShowTooltips)
            {
                ctl.ToolTip = @base.Header;
            }

            bind = new();
            if (Operators.CompareString(@base.StyleName, string.Empty, false) != 0)
            {
                // The style is looked up in application-level resources, not in the form's own
                // resources. A missing key gives null and the default style.
                object objectValue = RuntimeHelpers.GetObjectValue(Application.Current.TryFindResource(@base.StyleName));
                ctl.Style = (Style)objectValue;
            }

            ctl.VerticalAlignment = VerticalAlignment.Top;
            // With an empty or null Path the binding has no path and binds to the DataContext
            // itself.
            if (Operators.CompareString(@base.Path, string.Empty, false) != 0)
            {
                bind.Path = new PropertyPath(@base.Path);
            }

            // The form-wide read-only flag overrides the column. Either one being true locks the
            // box.
            ctl.IsReadOnly = @base.IsReadonly || form.IsReadOnly;
            // Stretching needs no MaxWidth to be set. Width then acts only as a floor. For
            // example, Stretch = true, MaxWidth = NaN and Width = 120 fills the row but never
            // shrinks below 120. With MaxWidth = 200 the box stays left-aligned at Width and is
            // capped at 200.
            if (@base.Stretch && double.IsNaN(@base.MaxWidth))
            {
                ctl.HorizontalAlignment = HorizontalAlignment.Stretch;
                if (!double.IsNaN(@base.Width))
                {
                    ctl.MinWidth = @base.Width;
                }
            }
            else
            {
                ctl.HorizontalAlignment = HorizontalAlignment.Left;
                ctl.Width = @base.Width;
                ctl.MaxWidth = @base.MaxWidth;
            }

            ctl.Padding = new(2.0);
            ctl.Height = @base.Height;
            // The Binding is kept on the control, so it stays reachable from the TextBox after
            // this method returns.
            ctl.Tag = bind;
        }
    }
}
