/*
 * Builds a Slider that edits an integer field of an item form within a fixed range. The
 * constructor seeds the range, step sizes, tick layout and the shared column settings from
 * mGlobal.Defaults under keys starting "Form.Column.IntegerSlider.", and callers adjust the
 * properties before calling CreateControl. CreateControl creates a new slider and binding itself.
 * It applies the style, read-only state and bound path, copies the range and tick settings, and
 * attaches the two-way binding. The binding is also stored in the slider's Tag.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    public class IntegerSliderColumnFactory: BaseColumnFactory
    {
        private int _MinValue;

        private int _MaxValue;

        /// <summary>
        /// LargeChange is the step for PageUp, PageDown and track clicks, and SmallChange is the
        /// step for the arrow keys.
        /// </summary>
        private int _LargeChange;

        private int _SmallChange;

        private int _TickFrequency;

        private TickBarPlacement _TickPlacement;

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

        public int LargeChange
        {
            get
            {
                return _LargeChange;
            }
            set
            {
                _LargeChange = value;
            }
        }

        public int SmallChange
        {
            get
            {
                return _SmallChange;
            }
            set
            {
                _SmallChange = value;
            }
        }

        public int TickFrequency
        {
            get
            {
                return _TickFrequency;
            }
            set
            {
                _TickFrequency = value;
            }
        }

        public TickBarPlacement TickPlacement
        {
            get
            {
                return _TickPlacement;
            }
            set
            {
                _TickPlacement = value;
            }
        }

        public IntegerSliderColumnFactory()
        {
            StyleName = Conversions.ToString(mGlobal.Defaults["Form.Column.IntegerSlider.StyleName"]);
            Height = Conversions.ToDouble(mGlobal.Defaults["Form.Column.IntegerSlider.Height"]);
            Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.IntegerSlider.Width"]);
            SuppressHeading = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.IntegerSlider.SuppressHeading"]);
            Stretch = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.IntegerSlider.Stretch"]);
            IsRequired = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.IntegerSlider.IsRequired"]);
            IsReadonly = Conversions.ToBoolean(mGlobal.Defaults["Form.Column.IntegerSlider.IsReadonly"]);
            MinValue = Conversions.ToInteger(mGlobal.Defaults["Form.Column.IntegerSlider.MinValue"]);
            MaxValue = Conversions.ToInteger(mGlobal.Defaults["Form.Column.IntegerSlider.MaxValue"]);
            LargeChange = Conversions.ToInteger(mGlobal.Defaults["Form.Column.IntegerSlider.LargeChange"]);
            SmallChange = Conversions.ToInteger(mGlobal.Defaults["Form.Column.IntegerSlider.SmallChange"]);
            TickFrequency = Conversions.ToInteger(mGlobal.Defaults["Form.Column.IntegerSlider.TickFrequency"]);
            // TickPlacement is kept as a number in Defaults and cast to TickBarPlacement.
            TickPlacement = (TickBarPlacement)Conversions.ToInteger(mGlobal.Defaults["Form.Column.IntegerSlider.TickPlacement"]);

        }

        public override FrameworkElement CreateControl(ItemForm form)
        {
            Slider slider = new Slider();
            // The header is used as the tooltip only when the form asks for tooltips.
            if (form.ShowTooltips)
                slider.ToolTip = this.Header;
            Binding binding = new Binding();
            // A null or empty StyleName keeps the default look. When TryFindResource finds
            // nothing, the cast gives a null Style, which also falls back to the default.
            if ( Operators.CompareString(this.StyleName, string.Empty, false) != 0)
            {
                object objectValue = RuntimeHelpers.GetObjectValue(form.TryFindResource(this.StyleName));
                slider.Style = (Style)objectValue;
            }
            // Either the column or the whole form can make the slider read-only. Disabling it and
            // removing hit testing and the tab stop blocks mouse, keyboard and focus alike.
            if ( this.IsReadonly || form.IsReadOnly)
            {
                slider.IsHitTestVisible = false;
                slider.IsTabStop = false;
                slider.IsEnabled = false;
            }
            // With no Path the binding has no path, so it binds to the data context itself.
            if (Operators.CompareString(this.Path, string.Empty, false) != 0)
            {
                binding.Path = new PropertyPath(this.Path);
            }
            slider.HorizontalAlignment = HorizontalAlignment.Left;
            slider.Margin = new Thickness(0.0, 4.0, 0.0, 0.0);
            if ( binding.ValidationRules.Count != 0)
            {
                binding.ValidatesOnDataErrors = true;
                binding.NotifyOnValidationError = true;
            }
            // WPF's range coercion keeps Value between Minimum and Maximum as the two are set.
            slider.Minimum = this.MinValue;
            slider.Maximum = this.MaxValue;
            slider.LargeChange = this.LargeChange;
            slider.SmallChange = this.SmallChange;
            // The stored TickBarPlacement is converted by its numeric value into the Slider's
            // TickPlacement enum.
            slider.TickPlacement = (TickPlacement)this.TickPlacement;
            slider.TickFrequency = this.TickFrequency;
            // Mode and trigger are set before SetBinding because a Binding cannot be changed once
            // in use. The value is written back on every move.
            binding.Mode = BindingMode.TwoWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            slider.SetBinding(Slider.ValueProperty, binding);
            slider.AutoToolTipPlacement = AutoToolTipPlacement.TopLeft;
            // Snapping ties values to the tick grid. With MinValue 0 and TickFrequency 5, dragging
            // to 7 lands on 5, so the bound value stays whole when TickFrequency is a whole
            // number.
            slider.IsSnapToTickEnabled = true;
            slider.Width = Width;
            slider.Height = Height;
            // Tag holds the binding so that code given only the control can still reach it.
            slider.Tag = binding;
            return slider;
        }
    }
}
