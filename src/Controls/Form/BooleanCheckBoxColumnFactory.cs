/*
 * Builds a check box editor for one form column, bound two-way to the column's Path through
 * IsChecked. The constructor loads every appearance and behaviour setting from the check-box
 * entries in mGlobal.Defaults, and CreateControl reads those settings only when the control is
 * made, so values set in between take effect. The form passed in supplies the tooltip choice, a
 * form-wide read-only flag and the scope for style lookup.
 */
using System;

using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    public class BooleanCheckBoxColumnFactory : BaseColumnFactory
    {
        public BooleanCheckBoxColumnFactory() : base()
        {
            this.StyleName = Conversions.ToString(mGlobal.Defaults["Form.Column.BooleanCheckbox.StyleName"]);
            this.Height = Conversions.ToDouble(mGlobal.Defaults["Form.Column.BooleanCheckbox.Height"]);
            this.Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.BooleanCheckbox.Width"]);
            this.SuppressHeading = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.BooleanCheckbox.SuppressHeading"]);
            this.Stretch = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.BooleanCheckbox.Stretch"]);
            this.IsRequired = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.BooleanCheckbox.IsRequired"]);
            this.IsReadonly = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.BooleanCheckbox.IsReadonly"]);

        }

        public override FrameworkElement CreateControl(ItemForm form)
        {
            CheckBox c = new CheckBox();

            if (form.ShowTooltips)
                c.ToolTip = this.Header;

            // Either the whole form or this column alone can make the box read-only; switching off
            // hit testing also keeps clicks from reaching it.
            if (form.IsReadOnly || this.IsReadonly)
            {
                c.IsHitTestVisible = false;
                c.IsEnabled = false; //give grayed out appearance
            }

            Binding oBinding = new Binding();
            // CompareString treats null like an empty string, so a null or empty Path leaves the
            // binding without a path, and it then binds to the data context itself.
            if (Operators.CompareString(this.Path, string.Empty, TextCompare: false) != 0)
                oBinding.Path = new PropertyPath(this.Path);

            oBinding.Mode = BindingMode.TwoWay;
            // PropertyChanged writes each click to the source at once.
            oBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            if (this.IsRequired)
                oBinding.ValidationRules.Add(new TextRequired(this.Path));

            // The validation flags are set only when a rule was added, which here happens only for
            // required columns.
            if (oBinding.ValidationRules.Count != 0)
            {
                oBinding.ValidatesOnDataErrors = true;
                oBinding.NotifyOnValidationError = true;
            }

            c.SetBinding(ToggleButton.IsCheckedProperty, oBinding);

            if (Operators.CompareString(this.StyleName, string.Empty, TextCompare: false) != 0)
            {
                // TryFindResource searches from the form upward and returns null when no resource
                // has that key, so the cast gives null and the default check box style stays.
                object found = RuntimeHelpers.GetObjectValue(form.TryFindResource(this.StyleName));

                c.Style = (Style)found;
            }

            c.HorizontalAlignment = HorizontalAlignment.Left;
            c.Margin = new Thickness(0, 3, 0, 0);
            // NaN lets the check box size to its content, so the column's Width setting is not
            // applied here.
            c.Width = double.NaN;
            c.Height = Height;
            // The binding is kept in Tag so code holding the control can reach it.
            c.Tag = oBinding;

            return c;
        }

    }

}
