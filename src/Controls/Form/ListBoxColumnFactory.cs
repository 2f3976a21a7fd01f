using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Melriria.WPF.Controls.Form
{
    /// <summary>
    /// Factory class to create a list box column.
    /// </summary>
    public class ListBoxColumnFactory : BaseColumnFactory
    {
        /// <summary>Public access to _DisplayPath.</summary>
        private string _DisplayPath;

        /// <summary>Public access to _ValuePath.</summary>
        private string _ValuePath;

        /// <summary>Public access to _ItemsSource.</summary>
        private object _ItemsSource;

        /// <summary>Public access to _Orientation.</summary>
        private Orientation _Orientation;

        /// <summary>The column item display path.</summary>
        public string DisplayPath
        {
            set
            {
                _DisplayPath = value;
            }

            get
            {
                return _DisplayPath;
            }
        }

        /// <summary>The column item value path.</summary>
        public string ValuePath
        {
            set
            {
                _ValuePath = value;
            }

            get
            {
                return _ValuePath;
            }
        }

        /// <summary>The items source.</summary>
        public object ItemsSource
        {
            set
            {
                _ItemsSource = value;
            }

            get
            {
                return _ItemsSource;
            }
        }

        /// <summary>The column orientation.</summary>
        public Orientation Orientation
        {
            set
            {
                _Orientation = value;
            }

            get
            {
                return _Orientation;
            }
        }

        /// <summary>Constructor</summary>
        public ListBoxColumnFactory() : base()
        {
            // Every default is read from mGlobal.Defaults by key, so each key must exist and hold
            // a value the matching Convert call accepts, or construction fails for every new
            // factory.
            StyleName = Convert.ToString(mGlobal.Defaults["Form.Column.ListBox.StyleName"]);
            Height = Convert.ToDouble(mGlobal.Defaults["Form.Column.ListBox.Height"]);
            Width = Convert.ToDouble(mGlobal.Defaults["Form.Column.ListBox.Width"]);
            SuppressHeading = Convert.ToBoolean(mGlobal.Defaults["Form.Column.ListBox.SuppressHeading"]);
            Stretch = Convert.ToBoolean(mGlobal.Defaults["Form.Column.ListBox.Stretch"]);
            IsRequired = Convert.ToBoolean(mGlobal.Defaults["Form.Column.ListBox.IsRequired"]);
            IsReadonly = Convert.ToBoolean(mGlobal.Defaults["Form.Column.ListBox.IsReadonly"]);
            // The items source default is kept as is, not converted, because it may be an enum
            // value or a collection; CreateControl tells the two apart.
            ItemsSource = mGlobal.Defaults["Form.Column.ListBox.ItemsSource"];
            DisplayPath = Convert.ToString(mGlobal.Defaults["Form.Column.ListBox.DisplayPath"]);
            ValuePath = Convert.ToString(mGlobal.Defaults["Form.Column.ListBox.ValuePath"]);
            // The stored default is an integer cast straight to Orientation, so it must be 0 for
            // Horizontal or 1 for Vertical to give a defined value.
            Orientation = (Orientation)Convert.ToInt32(mGlobal.Defaults["Form.Column.ListBox.Orientation"]);
        }

        /// <summary>Create a list box based on the given parameters.</summary>
        /// <param name="form">The parent form.</param>
        public override FrameworkElement CreateControl(ItemForm form)
        {
            // Create the list box and use supplied header as the tooltip.
            ListBox ctl = new ListBox();
            // The header doubles as the tooltip only when the form asks for tooltips; otherwise
            // the list box has none.
            if (form.ShowTooltips)
                ctl.ToolTip = Header;

            // Make readonly and unable to be selected if column is readonly or the form is readonly.
            if (IsReadonly || form.IsReadOnly)
            {
                // Disabling alone would still leave the control able to take focus through the tab
                // order, so hit testing and tab stop are turned off as well.
                ctl.IsHitTestVisible = false;
                ctl.IsTabStop = false;
                ctl.IsEnabled = false;
            }

            // Do we have a specific style to use?
            if (!string.IsNullOrEmpty(StyleName))
            {
                // TryFindResource returns null when the key is not found, and the cast then sets a
                // null style, which leaves the control with its default look.
                object style = form.TryFindResource(StyleName);
                ctl.Style = (Style)style;
            }

            // Default to left aligned.
            ctl.HorizontalAlignment = HorizontalAlignment.Left;

            // Set orientation on the items panel, a virtualizing stack panel as the list box's own.
            var panel = new FrameworkElementFactory(typeof(VirtualizingStackPanel));
            panel.SetValue(VirtualizingStackPanel.OrientationProperty, Orientation);
            ctl.ItemsPanel = new ItemsPanelTemplate(panel);

            // Define binding to path.
            Binding lBinding = new Binding();
            // With no path the binding has no path set and binds to the data context itself.
            if (!string.IsNullOrEmpty(Path))
                lBinding.Path = new PropertyPath(Path);

            // Add required rule if necessary.
            if (IsRequired)
                lBinding.ValidationRules.Add(new TextRequired(Path));

            // Validate on data errors if we have rules.
            if (lBinding.ValidationRules.Count > 0)
            {
                // These flags are set only when at least one rule was added, so an optional column
                // raises no validation events.
                lBinding.ValidatesOnDataErrors = true;
                lBinding.NotifyOnValidationError = true;
            }

            // Bind to column using updatesourcetrigger of propertychanged.
            lBinding.Mode = BindingMode.TwoWay;
            lBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            // The binding goes on SelectedValue, so the source receives the value taken from
            // SelectedValuePath, not the whole item.
            ctl.SetBinding(ListBox.SelectedValueProperty, lBinding);

            // Handle if the items source is an enumerated list.
            if (ItemsSource is Enum)
            {
                // For an enum source the items are built from the enum type, so the configured
                // value does not matter, only its type; every member of the enum becomes a choice.
                List<ExpandoObject> lEnum = new List<ExpandoObject>();
                Array lValues = Enum.GetValues(ItemsSource.GetType());
                string[] lNames = Enum.GetNames(ItemsSource.GetType());
                // GetValues and GetNames return members in the same order, so index i pairs each
                // name with its value.
                for (int i = 0; i <= lValues.Length - 1; i++)
                {
                    dynamic exp = new ExpandoObject();
                    // The shown text is the member name passed through CamelToName, while Key
                    // keeps the enum value itself so it can be written back to the bound property.
                    exp.Value = mSupport.CamelToName(lNames[i]);
                    exp.Key = lValues.GetValue(i);
                    lEnum.Add(exp);
                }
                // These path names must match the property names set on each ExpandoObject above.
                ctl.ItemsSource = lEnum;
                ctl.DisplayMemberPath = "Value";
                ctl.SelectedValuePath = "Key";
            }
            else
            {
                // Any non-enum source is cast to IEnumerable; a source of another type makes this
                // cast throw, while null leaves the list empty.
                ctl.ItemsSource = (IEnumerable)ItemsSource;
                ctl.DisplayMemberPath = DisplayPath;
                ctl.SelectedValuePath = ValuePath;
            }

            // Set preset width, max width, and height.
            ctl.Width = Width;
            ctl.MaxWidth = MaxWidth;
            ctl.Height = Height;

            // Store binding on tag for later processing.
            ctl.Tag = lBinding;

            // Return the list box control.
            return ctl;
        }
    }
}
