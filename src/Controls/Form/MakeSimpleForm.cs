using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace Melriria.WPF.Controls.Form
{
	/// <summary>
	/// Lays out a two-column grid: a fixed header column sized by the header maker and a star
	/// column for the input controls. Each field column gets one row, with optional title and
	/// button rows around them.
	/// </summary>
	public class MakeSimpleForm : IMakeForm
	{
		private ButtonPlacement _buttonPlacement;
		private object _defaultTitleHeight;
		private MarginConverter _marginConverter;

		public MakeSimpleForm()
		{
			// The constructor reads the placement default twice, once into the field and once
			// through the property, so both paths end with the same value.
			_buttonPlacement = (ButtonPlacement)Conversions.ToInteger(mGlobal.Defaults["Form.SimpleForm.ButtonPlacement"]);
			_defaultTitleHeight = mGlobal.Defaults["Form.TitleHeight"];
			ButtonPlacement = (ButtonPlacement)Conversions.ToInteger(mGlobal.Defaults["Form.SimpleForm.ButtonPlacement"]);
		}

		public ButtonPlacement ButtonPlacement
		{
			get => _buttonPlacement;

			set => _buttonPlacement = value;
		}

		/// <summary>
		/// Rebuilds the container from scratch. It returns controls keyed by column path, compared
		/// case-insensitively; for a duplicate path, only the first control is kept.
		/// </summary>
		public Dictionary<string, System.Windows.FrameworkElement> Create(ItemForm @base)
		{
			if (_marginConverter == null)
			{
				_marginConverter = new MarginConverter();
			}
			// Checked arithmetic makes an overflow of the row counter throw instead of wrapping.
			checked
			{
				Dictionary<string, System.Windows.FrameworkElement> dictionary = new Dictionary<string, System.Windows.FrameworkElement>(StringComparer.CurrentCultureIgnoreCase);
				int num = 0;
				List<CommandStack> list = new List<CommandStack>();
				// The container's Tag is replaced by a fresh command-stack list on every build, which
				// the button bars below join.
				@base.Container.Tag = list;
				@base.Container.Children.Clear();
				@base.Container.ColumnDefinitions.Clear();
				@base.Container.RowDefinitions.Clear();
				// When there is no header maker the header column is zero pixels wide, and the
				// heading step below is skipped.
				double num2 = 0.0;
				if (@base.HeaderMaker != null)
				{
					num2 = @base.HeaderMaker.Width;
				}
				@base.Container.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition
				{
					Width = new GridLength(num2, GridUnitType.Pixel),
					MinWidth = num2,
					MaxWidth = num2
				});
				@base.Container.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition
				{
					Width = new GridLength(1.0, GridUnitType.Star)
				});
				// The title spans both columns. A spacing row follows it only when LineSpacing is
				// positive.
				if (@base.Title != null)
				{
					@base.Container.RowDefinitions.Add(new System.Windows.Controls.RowDefinition
					{
						Height = (GridLength)(_defaultTitleHeight ?? default(GridLength))
					});
					Grid.SetRow(@base.Title, num);
					Grid.SetColumn(@base.Title, 0);
					Grid.SetColumnSpan(@base.Title, 2);
					@base.Container.Children.Add(@base.Title);
					num++;
					if (@base.LineSpacing > 0.0)
					{
						@base.Container.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = new GridLength(@base.LineSpacing, GridUnitType.Pixel) });
						num++;
					}
				}
				// Placement is a flag value, so Top and Bottom may both be set, and the button bar
				// is then built twice.
				if ((this.ButtonPlacement & ButtonPlacement.Top) == ButtonPlacement.Top && (@base.ButtonMaker != null))
				{
					@base.Container.RowDefinitions.Add(new System.Windows.Controls.RowDefinition
					{
						Height = new GridLength(1.0, GridUnitType.Auto)
					});
					FrameworkElement frameworkElement = (FrameworkElement)(object)@base.ButtonMaker
						.Invoke(@base);
					if (frameworkElement is CommandStack) list.Add((CommandStack)frameworkElement);
					frameworkElement.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
					Grid.SetRow(frameworkElement, num);
					Grid.SetColumn(frameworkElement, 0);
					Grid.SetColumnSpan(frameworkElement, 2);
					// Tying Width to the scroller's viewport width and Margin to its horizontal
					// offset keeps the bar in view while the form scrolls sideways.
					Binding binding = new Binding("ViewportWidth");
					binding.Source = @base.Scroller;
					frameworkElement.SetBinding(FrameworkElement.WidthProperty, binding);
					frameworkElement.SetBinding(FrameworkElement.MaxWidthProperty, binding);
					Binding obj = new Binding("HorizontalOffset");
					obj.Source = @base.Scroller;
					obj.Converter = _marginConverter;
					frameworkElement.SetBinding(FrameworkElement.MarginProperty, obj);
					@base.Container.Children.Add(frameworkElement);
					num++;
					// This spacing row is added even when LineSpacing is zero, giving a
					// zero-height row.
					@base.Container.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = new GridLength(@base.LineSpacing, GridUnitType.Pixel) });
					num++;
				}

				foreach (BaseColumnFactory current in @base.Columns)
				{
					@base.Container.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = new GridLength(1.0, GridUnitType.Auto)});

					// A heading is made only when the header column has width and the column does
					// not suppress it. The header maker places the heading in this row, and a null
					// result is skipped.
					if (num2 > 0.0 && !current.SuppressHeading && @base.HeaderMaker != null)
					{
						FrameworkElement frameworkElement2 = @base.HeaderMaker.Create(@base, current.Path, current.Header, num, current.Height);
						if (frameworkElement2 != null)
						{
							@base.Container.Children.Add(frameworkElement2);
						}
					}
					FrameworkElement frameworkElement3 = current.CreateControl(@base);
					if (!dictionary.ContainsKey(current.Path))
					{
						dictionary.Add(current.Path, frameworkElement3);
					}
					// Only the bottom margin is replaced, so the control's left, top and right
					// margins survive. For example, margin 4,2,4,0 with spacing 6 becomes 4,2,4,6.
					if (@base.LineSpacing > 0.0)
					{
						FrameworkElement obj = frameworkElement3;
						Thickness margin = frameworkElement3.Margin;
						double left = margin.Left;
						margin = frameworkElement3.Margin;
						double top = margin.Top;
						margin = frameworkElement3.Margin;
						Thickness thickness = new Thickness(left, top, margin.Right, @base.LineSpacing);
						obj.Margin = thickness;
					}
					frameworkElement3.Height = current.Height;
					Grid.SetRow(frameworkElement3, num);
					Grid.SetColumn(frameworkElement3, 1);
					@base.Container.Children.Add(frameworkElement3);
					num++;
				}
				// The bottom bar sits in the input column only. It is capped at 640 pixels until
				// the width binding takes over, and it binds to the scroller by element name
				// rather than by source.
				if ((this.ButtonPlacement & ButtonPlacement.Bottom) == ButtonPlacement.Bottom && (@base.ButtonMaker != null))
				{
					@base.Container.RowDefinitions.Add(new System.Windows.Controls.RowDefinition
					{
						Height = new GridLength(1.0, GridUnitType.Auto)
					});
					FrameworkElement frameworkElement4 = (FrameworkElement)(object)@base.ButtonMaker.Invoke(@base);
					if (frameworkElement4 is CommandStack) list.Add((CommandStack)frameworkElement4);
					frameworkElement4.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
					frameworkElement4.MaxWidth = 640.0;
					Grid.SetRow(frameworkElement4, num);
					Grid.SetColumn(frameworkElement4, 1);
					Binding binding2 = new Binding("ViewportWidth");
					binding2.ElementName = @base.Scroller.Name;
					frameworkElement4.SetBinding(FrameworkElement.WidthProperty, binding2);
					frameworkElement4.SetBinding(FrameworkElement.MaxWidthProperty, binding2);
					Binding binding3 = new Binding("HorizontalOffset");
					binding3.ElementName = @base.Scroller.Name;
					binding3.Converter = _marginConverter;
					frameworkElement4.SetBinding(FrameworkElement.MarginProperty, binding3);
					@base.Container.Children.Add(frameworkElement4);
					num++;
				}
				return dictionary;
			}
		}
	}
}
