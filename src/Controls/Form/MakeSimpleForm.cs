/*
 * Builds a two-column WPF grid form from an ItemForm. The first column is a fixed-width header
 * column and the second is a star-sized column for the editors. Create clears the container and
 * adds rows from top to bottom: an optional title, an optional top button bar, one Auto row per
 * column factory, and an optional bottom button bar. A local counter tracks the next free row.
 * Each factory's control is returned in a case-insensitive dictionary keyed by its path. Button
 * bars come from ButtonMaker, and those that are CommandStack instances are collected into the
 * list stored in the container's Tag.
 */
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
	public class MakeSimpleForm : IMakeForm
	{
		/// <summary>
		/// Create tests the Top and Bottom bits separately, so a placement with both bits set
		/// builds two bars.
		/// </summary>
		private ButtonPlacement _buttonPlacement;
		/// <summary>
		/// Kept as an object so a missing default stays null, and Create then falls back to
		/// default(GridLength) for the title row.
		/// </summary>
		private object _defaultTitleHeight;
		/// <summary>
		/// Created on the first Create call and then shared by the margin bindings of every button
		/// bar.
		/// </summary>
		private MarginConverter _marginConverter;

		public MakeSimpleForm()
		{
			_buttonPlacement = (ButtonPlacement)Conversions.ToInteger(mGlobal.Defaults["Form.SimpleForm.ButtonPlacement"]);
			_defaultTitleHeight = mGlobal.Defaults["Form.TitleHeight"];
			ButtonPlacement = (ButtonPlacement)Conversions.ToInteger(mGlobal.Defaults["Form.SimpleForm.ButtonPlacement"]);
		}

		public ButtonPlacement ButtonPlacement
		{
			get => _buttonPlacement;

			set => _buttonPlacement = value;
		}

		public Dictionary<string, System.Windows.FrameworkElement> Create(ItemForm @base)
		{
			if (_marginConverter == null)
			{
				_marginConverter = new MarginConverter();
			}
			// Arithmetic on the row counter throws on overflow instead of wrapping.
			checked
			{
				// Paths that differ only in case map to one key.
				Dictionary<string, System.Windows.FrameworkElement> controls = new Dictionary<string, System.Windows.FrameworkElement>(StringComparer.CurrentCultureIgnoreCase);
				int row = 0;
				List<CommandStack> stacks = new List<CommandStack>();
				// The container's Tag is replaced by a fresh command-stack list on every build, which
				// the button bars below join.
				@base.Container.Tag = stacks;
				@base.Container.Children.Clear();
				@base.Container.ColumnDefinitions.Clear();
				@base.Container.RowDefinitions.Clear();
				// With no HeaderMaker the first column is pinned at zero pixels, and the heading
				// condition below then builds no headings.
				double headerWidth = 0.0;
				if (@base.HeaderMaker != null)
				{
					headerWidth = @base.HeaderMaker.Width;
				}
				@base.Container.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition
				{
					Width = new GridLength(headerWidth, GridUnitType.Pixel),
					MinWidth = headerWidth,
					MaxWidth = headerWidth
				});
				@base.Container.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition
				{
					Width = new GridLength(1.0, GridUnitType.Star)
				});
				if (@base.Title != null)
				{
					@base.Container.RowDefinitions.Add(new System.Windows.Controls.RowDefinition
					{
						Height = (GridLength)(_defaultTitleHeight ?? default(GridLength))
					});
					Grid.SetRow(@base.Title, row);
					Grid.SetColumn(@base.Title, 0);
					Grid.SetColumnSpan(@base.Title, 2);
					@base.Container.Children.Add(@base.Title);
					row++;
					// The spacer row of LineSpacing pixels between the title and the rest is added
					// only for positive spacing.
					if (@base.LineSpacing > 0.0)
					{
						@base.Container.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = new GridLength(@base.LineSpacing, GridUnitType.Pixel) });
						row++;
					}
				}
				// For example, a placement of Top|Bottom calls ButtonMaker twice and gets two
				// separate bars.
				if ((this.ButtonPlacement & ButtonPlacement.Top) == ButtonPlacement.Top && (@base.ButtonMaker != null))
				{
					@base.Container.RowDefinitions.Add(new System.Windows.Controls.RowDefinition
					{
						Height = new GridLength(1.0, GridUnitType.Auto)
					});
					FrameworkElement topButtons = (FrameworkElement)@base.ButtonMaker.Invoke(@base);
					if (topButtons is CommandStack) stacks.Add((CommandStack)topButtons);
					topButtons.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
					Grid.SetRow(topButtons, row);
					Grid.SetColumn(topButtons, 0);
					Grid.SetColumnSpan(topButtons, 2);
					// Width and MaxWidth follow the scroller's visible width, and the converter
					// derives the margin from its horizontal offset. The bar spans both columns.
					Binding widthBinding = new Binding("ViewportWidth");
					widthBinding.Source = @base.Scroller;
					topButtons.SetBinding(FrameworkElement.WidthProperty, widthBinding);
					topButtons.SetBinding(FrameworkElement.MaxWidthProperty, widthBinding);
					Binding marginBinding = new Binding("HorizontalOffset");
					marginBinding.Source = @base.Scroller;
					marginBinding.Converter = _marginConverter;
					topButtons.SetBinding(FrameworkElement.MarginProperty, marginBinding);
					@base.Container.Children.Add(topButtons);
					row++;
					// This spacer row is added even when LineSpacing is zero, which gives a
					// zero-height row.
					@base.Container.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = new GridLength(@base.LineSpacing, GridUnitType.Pixel) });
					row++;
				}

				foreach (BaseColumnFactory current in @base.Columns)
				{
					@base.Container.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = new GridLength(1.0, GridUnitType.Auto)});

					// A heading needs a positive header width, a HeaderMaker and no
					// SuppressHeading, and a null heading is skipped. The current row is passed so
					// the heading lines up with its control.
					if (headerWidth > 0.0 && !current.SuppressHeading && @base.HeaderMaker != null)
					{
						FrameworkElement header = @base.HeaderMaker.Create(@base, current.Path, current.Header, row, current.Height);
						if (header != null)
						{
							@base.Container.Children.Add(header);
						}
					}
					FrameworkElement control = current.CreateControl(@base);
					// When two factories share a path, only the first control is returned, though
					// both controls are placed in the grid.
					if (!controls.ContainsKey(current.Path))
					{
						controls.Add(current.Path, control);
					}
					// Spacing is applied as the control's bottom margin, and the other three sides
					// keep their values.
					if (@base.LineSpacing > 0.0)
					{
						Thickness margin = control.Margin;
						control.Margin = new Thickness(margin.Left, margin.Top, margin.Right, @base.LineSpacing);
					}
					// The factory's height is set on the control after it is created, replacing
					// whatever height the control had.
					control.Height = current.Height;
					Grid.SetRow(control, row);
					Grid.SetColumn(control, 1);
					@base.Container.Children.Add(control);
					row++;
				}
				if ((this.ButtonPlacement & ButtonPlacement.Bottom) == ButtonPlacement.Bottom && (@base.ButtonMaker != null))
				{
					@base.Container.RowDefinitions.Add(new System.Windows.Controls.RowDefinition
					{
						Height = new GridLength(1.0, GridUnitType.Auto)
					});
					FrameworkElement bottomButtons = (FrameworkElement)@base.ButtonMaker.Invoke(@base);
					if (bottomButtons is CommandStack) stacks.Add((CommandStack)bottomButtons);
					bottomButtons.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
					bottomButtons.MaxWidth = 640.0;
					Grid.SetRow(bottomButtons, row);
					// Unlike the top bar, this bar sits only in the editor column.
					Grid.SetColumn(bottomButtons, 1);
					Binding bottomWidthBinding = new Binding("ViewportWidth");
					// These bindings find the scroller by its Name, so the scroller must be named
					// and reachable from the bottom bar's name scope. The top bar uses the
					// scroller object as Source instead.
					bottomWidthBinding.ElementName = @base.Scroller.Name;
					bottomButtons.SetBinding(FrameworkElement.WidthProperty, bottomWidthBinding);
					bottomButtons.SetBinding(FrameworkElement.MaxWidthProperty, bottomWidthBinding);
					Binding bottomMarginBinding = new Binding("HorizontalOffset");
					bottomMarginBinding.ElementName = @base.Scroller.Name;
					bottomMarginBinding.Converter = _marginConverter;
					bottomButtons.SetBinding(FrameworkElement.MarginProperty, bottomMarginBinding);
					@base.Container.Children.Add(bottomButtons);
					row++;
				}
				return controls;
			}
		}
	}
}
