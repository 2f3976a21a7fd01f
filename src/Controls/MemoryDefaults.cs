/*
 * Builds an in-memory table of form defaults, keyed by dotted names, behind the IDefaults
 * interface. The constructor fills the table once with sizes, flags, format strings and style
 * names. It also stores delegates that build the parts of a form: form, column and header makers,
 * a button stack, per-type column factories for reflected and CSV sources, and AddBox handlers
 * that place Tab, TabItem, Expander, GroupBox, Border or bare containers into a grid. Callers read
 * and replace entries through the indexer, which returns null for unknown keys and removes a key
 * when given null. The TabItem handler finds its TabControl in the enclosing Grid, so a Tab
 * handler must have added that TabControl first.
 */
#pragma warning disable 1591

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Documents;
using System.Linq;
using Melriria.WPF.Controls;
using Melriria.WPF.Controls.Form;
using System.Collections.Generic;

namespace Melriria.WPF.Controls
{
	/// <summary>
	/// Every default lives in the one dictionary, filled eagerly in the constructor. The delegates
	/// stored in it are created once per instance and run only when a caller invokes them.
	/// </summary>
	public class MemoryDefaults : IDefaults
	{
		/// <summary>
		/// Code can read or write this field directly. Writes made here skip the indexer's rule
		/// that null removes a key, so a null stored this way reads through the indexer the same as
		/// a missing key, though Contains still reports it.
		/// </summary>
		public Dictionary<string, Object> _item;

		/// <summary>
		/// Each instance rebuilds the whole table, and instances share no entries, so a value
		/// changed through one instance is not seen by another.
		/// </summary>
		public MemoryDefaults()
		{
			// Keys compare ignoring case, whatever the culture, so "form.titleheight" finds
			// "Form.TitleHeight". Adding two keys that differ only by case throws.
			_item = new(StringComparer.OrdinalIgnoreCase);

			// Form
			_item.Add("Form.TitleHeight", new GridLength(40, GridUnitType.Pixel));
			_item.Add("Form.HeadingHeight", 30.0);
			// NaN is the value WPF uses for an unset Height or Width. Applied as a size, it leaves
			// the line height to layout instead of fixing it.
			_item.Add("Form.LineHeight", System.Double.NaN);
			_item.Add("Form.LineSpacing", 10.0);
			// This is a style name string, not a Style object. The same holds for the
			// "ItemBorder", "Heading2" and "WindowText" values below, so whoever reads them must
			// resolve the name to a resource.
			_item.Add("Form.TitleStyle", "Heading1");
			_item.Add("Form.MaxWidth", 200.0);
			_item.Add("Form.SeparatorBrush", "ItemBorder");
			_item.Add("Form.ColumnSpacing", 10.0);
			_item.Add("Form.SeparatorThickness", 1.0);
			_item.Add("Form.SeparatorHeight", 21.0);
			_item.Add("Form.ShowTooltips", false);

			// Form
			_item.Add("Form.MakeForm", new Func<MakeSimpleForm>(() => new MakeSimpleForm()));
			// The makers are stored as Func delegates rather than instances, so each call yields a
			// fresh object and separate forms never share one maker.
			_item.Add("Form.MakeColumns", new Func<MakeSimpleColumns>(() => new MakeSimpleColumns()));
			_item.Add("Form.MakeHeaders", new Func<MakeSimpleHeader>(() => new MakeSimpleHeader()));
			// This key is stored with a null value. Contains reports it as present, yet the
			// indexer returns null exactly as it does for an absent key.
			_item.Add("Form.Items.New", null);

			// Items
			_item.Add("Form.Items.ManageItemsSelector", new Func<SelectIManageItems>(() => new SelectIManageItems()));

			// Item
			_item.Add("Form.Item.ManageColumnSelector", new Func<SelectIManageColumns>(() => new SelectIManageColumns()));

			// Buttons
			_item.Add("Form.ButtonMaker", new MakeButton((obj) =>
			{
				// Builds a CommandStack from the settings of the object passed in. obj is not
				// checked, so a null argument throws on the first member access.
				var x = new CommandStack();
				// An explicit CommandSource wins. When none is set, the DataContext is used, so
				// commands bind to the data item by default.
				x.CommandSource = ((obj.CommandSource != null) ? obj.CommandSource : obj.DataContext);
				x.CommandWidth = obj.CommandWidth;
				x.CommandSpacing = obj.CommandSpacing;
				return x;
			}));

			// XmlMakeColumns
			_item.Add("Form.XmlMakeColumns.Boxes", "Tab,TabItem,Expander,GroupBox,Border,Clear");
			// Creates the TabControl for a tab group. root supplies the name, width, height and
			// isFullscreen attributes. The control is placed at row and col in container, the
			// Panel being filled.
			_item.Add("Form.XmlMakeColumns.Tab", new AddBox((frm, container, root, bag, row, col) =>
			{
				var x = new TabColumnFactory();
				x.Name = root.GetAtr("name");
				// Any exception thrown while reading or assigning the width is swallowed. A width
				// that GetNAtr cannot supply therefore leaves the factory's own value in place.
				// The height block below behaves the same way.
				try
				{
					x.Width = root.GetNAtr("width");
				}
				catch (Exception)
				{
				}
				try
				{
					x.Height = root.GetNAtr("height");
				}
				catch (Exception)
				{
				}
				// The cast requires CreateControl to return a TabControl; any other type throws
				// InvalidCastException.
				var ctl = (TabControl)x.CreateControl(frm);
				// Tag carries the isFullscreen flag to the TabItem handler, which tests it with
				// object.Equals(ctl.Tag, true). Only a boxed true turns fullscreen on, so a null
				// or non-bool Tag means no fullscreen.
				ctl.Tag = root.GetBAtr("isFullscreen");
				Grid.SetRow(ctl, row);
				Grid.SetColumn(ctl, col);
				container.Children.Add(ctl);
				// bag is added to the same Panel as the TabControl, after it. When bag later
				// serves as a TabItem's container, its Parent is this Panel, which is the Grid the
				// TabItem handler searches for the TabControl.
				container.Children.Add(bag);
			}
			));

			// Creates one tab page and attaches it to a TabControl found in the Grid that holds
			// container. The page is not placed in a grid cell of its own, so no row or column is
			// set on it.
			_item.Add("Form.XmlMakeColumns.TabItem", new AddBox((frm, container, root, bag, row, col) =>
			{
				var x = new TabItemColumnFactory();
				x.Title = root.GetAtr("title");
				x.Name = root.GetAtr("name");
				x.IsSelected = root.GetBAtr("isselected");
				try
				{
					x.Width = root.GetNAtr("width");
				}
				catch (Exception)
				{
				}
				try
				{
					x.Height = root.GetNAtr("height");
				}
				catch (Exception)
				{
				}
				// The cast requires CreateControl to return a TabItem.
				var tabitem = (TabItem)x.CreateControl(frm);
				// Get the ancestor tab control
				var doFullscreen = false;
				{
					// container.Parent must be a Grid. Any other parent type throws
					// InvalidCastException, and a null parent makes the Children access throw
					// NullReferenceException.
					var withBlock = (Grid)container.Parent;
					// Scans children from last to first and stops at the first TabControl found,
					// so when the Grid holds several, the most recently added one gets the page.
					// Example: children [TabControl A, bag, TabControl B, bag] give the page to B.
					for (int i = withBlock.Children.Count - 1; i >= 0; i -= 1)
					{
						if (withBlock.Children[i] is TabControl)
						{
							var ctl = (TabControl)withBlock.Children[i];
							if (ctl is not null)
							{
								{
									// If no TabControl is found, the page is still built and given
									// content but is attached to nothing, and doFullscreen stays
									// false.
									ctl.Items.Add(tabitem);
									// The fullscreen choice comes from the TabControl, not from
									// the page, so every page of one tab group takes the same
									// branch below.
									doFullscreen = object.Equals(ctl.Tag, true);
								}

								break;
							}
						}
					}
				}

				// Fullscreen pages wrap bag in a ScrollViewer whose size is bound to an outer
				// ScrollViewer. Other pages only wrap bag in an AdornerDecorator.
				if (doFullscreen)
				{
					// We need to create a present an intermediate layer to get access to
					// the ScrollViewer prior to presenting the actual tab page content
					var sv = new ScrollViewer();
					{
						var withBlock = sv;
						withBlock.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
						withBlock.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
						// Leaves 10 units of room on the right side, inside the viewer, between
						// the content and the viewer's edge.
						withBlock.Padding = new Thickness(0.0, 0.0, 10.0, 0.0);
						// These zero sizes are local values. The SetBinding calls below replace
						// them as soon as the bindings are set.
						withBlock.Height = 0.0;
						withBlock.Width = 0.0;
					}

					// Bind the height and width to the parent page
					var hBind = new Binding()
					{
						Delay = 200,
						FallbackValue = 200,
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
						Path = new PropertyPath("ActualHeight"),
						Converter = new DimensionConverter(),
						ConverterParameter = -70,
						RelativeSource = new RelativeSource() { AncestorLevel = 2, Mode = RelativeSourceMode.FindAncestor, AncestorType = sv.GetType() }
					};
					// With AncestorType set, AncestorLevel 2 counts only ScrollViewer ancestors,
					// so the height comes from the second ScrollViewer above sv. Its ActualHeight
					// passes through DimensionConverter with parameter -70. If no such ancestor
					// exists, the binding yields FallbackValue 200. Delay applies only to
					// target-to-source updates, so it does not hold back changes flowing into
					// Height.
					sv.SetBinding(ScrollViewer.HeightProperty, hBind);
					var wBind = new Binding()
					{
						Delay = 200,
						FallbackValue = 200,
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
						Path = new PropertyPath("ActualWidth"),
						Converter = new DimensionConverter(),
						ConverterParameter = -30,
						RelativeSource = new RelativeSource() { AncestorLevel = 2, Mode = RelativeSourceMode.FindAncestor, AncestorType = sv.GetType() }
					};
					// Width follows the same ancestor's ActualWidth, with parameter -30 and the
					// same fallback of 200.
					sv.SetBinding(ScrollViewer.WidthProperty, wBind);
					// bag goes inside the viewer and the viewer inside an AdornerDecorator, which
					// gives elements in bag an adorner layer within the page.
					sv.Content = bag;
					var decorator = new AdornerDecorator();
					decorator.Child = sv;
					tabitem.Content = decorator;
				}
				else
				{
					// Without fullscreen, the AdornerDecorator holds bag directly and no
					// ScrollViewer is added.
					var decorator = new AdornerDecorator();
					decorator.Child = bag;
					tabitem.Content = decorator;
				}
			}
			));

			// Places an Expander at row and col and puts bag inside it, wrapped in an
			// AdornerDecorator. Only title, name and isopen are read from root.
			_item.Add("Form.XmlMakeColumns.Expander", new AddBox((frm, container, root, bag, row, col) =>
			{
				var x = new ExpanderColumnFactory();
				x.Title = root.GetAtr("title");
				x.Name = root.GetAtr("name");
				// The cast requires CreateControl to return an Expander.
				var exp = (Expander)x.CreateControl(frm);
				// Set the open state
				exp.IsExpanded = root.GetBAtr("isopen");
				Grid.SetRow(exp, row);
				Grid.SetColumn(exp, col);
				container.Children.Add(exp);
				var decorator = new AdornerDecorator();
				decorator.Child = bag;
				exp.Content = decorator;
			}
			));

			// Unlike the Expander and TabItem handlers, this one sets bag as Content directly with
			// no AdornerDecorator. The cast accepts any ContentControl the factory returns.
			_item.Add("Form.XmlMakeColumns.GroupBox", new AddBox((frm, container, root, bag, row, col) =>
			{
				var x = new GroupBoxColumnFactory();
				x.Name = root.GetAtr("name");
				x.Title = root.GetAtr("title");
				var ctl = (ContentControl)x.CreateControl(frm);
				Grid.SetRow(ctl, row);
				Grid.SetColumn(ctl, col);
				container.Children.Add(ctl);
				ctl.Content = bag;
			}
			));

			// The Border takes bag as its single Child. Only the name attribute is read for this
			// kind.
			_item.Add("Form.XmlMakeColumns.Border", new AddBox((frm, container, root, bag, row, col) =>
			{
				var x = new BorderColumnFactory();
				x.Name = root.GetAtr("name");
				var ctl = (Border)x.CreateControl(frm);
				Grid.SetRow(ctl, row);
				Grid.SetColumn(ctl, col);
				container.Children.Add(ctl);
				ctl.Child = bag;
			}
			));

			// Adds bag itself at row and col with no surrounding control, naming it from the name
			// attribute. WPF throws if that string is not a valid element name.
			_item.Add("Form.XmlMakeColumns.Clear", new AddBox((frm, container, root, bag, row, col) =>
			{
				bag.Name = root.GetAtr("name");
				Grid.SetRow(bag, row);
				Grid.SetColumn(bag, col);
				container.Children.Add(bag);
			}
			));

			// Identifies the attributes that the columns require

			// Tab
			_item.Add("Form.Column.Tab.StyleName", String.Empty);
			// Column settings use keys of the form Form.Column.<kind>.<setting>. Most kinds repeat
			// StyleName, Height, Width, SuppressHeading, Stretch, IsRequired and IsReadonly and
			// add their own. Some omit keys; TabItem, for one, has no Height or Stretch.
			_item.Add("Form.Column.Tab.Alignment", HorizontalAlignment.Left);
			_item.Add("Form.Column.Tab.Height", double.NaN);
			_item.Add("Form.Column.Tab.Width", double.NaN);
			_item.Add("Form.Column.Tab.SuppressHeading", true);
			_item.Add("Form.Column.Tab.Stretch", true);
			_item.Add("Form.Column.Tab.IsRequired", false);
			_item.Add("Form.Column.Tab.IsReadonly", false);
			_item.Add("Form.Column.Tab.Thickness", new Thickness(1.0));
			_item.Add("Form.Column.Tab.BorderBrush", "ItemBorder");
			// This is a real Brush object, whereas the BorderBrush keys hold a name string.
			_item.Add("Form.Column.Tab.Background", Brushes.White);
			// Thickness arguments run left, top, right, bottom, so this pads 4 on the left and 8
			// on top.
			_item.Add("Form.Column.Tab.Padding", new Thickness(4.0, 8.0, 0.0, 0.0));
			_item.Add("Form.Column.Tab.Margin", new Thickness(0.0, 4.0, 0.0, 4.0));

			// TabItem
			_item.Add("Form.Column.TabItem.StyleName", String.Empty);
			_item.Add("Form.Column.TabItem.Alignment", HorizontalAlignment.Left);
			_item.Add("Form.Column.TabItem.Width", double.NaN);
			_item.Add("Form.Column.TabItem.SuppressHeading", true);
			_item.Add("Form.Column.TabItem.IsRequired", false);
			_item.Add("Form.Column.TabItem.IsReadonly", false);
			_item.Add("Form.Column.TabItem.Title", String.Empty);
			_item.Add("Form.Column.TabItem.Thickness", new Thickness(0.0));
			_item.Add("Form.Column.TabItem.BorderBrush", "ItemBorder");
			_item.Add("Form.Column.TabItem.Padding", new Thickness(8.0, 4.0, 8.0, 4.0));
			_item.Add("Form.Column.TabItem.Margin", new Thickness(0.0));
			_item.Add("Form.Column.TabItem.IsSelected", false);

			// SimpleHeader
			_item.Add("Form.Column.SimpleHeader.Width", 100.0);
			_item.Add("Form.Column.SimpleHeader.Alignment", HorizontalAlignment.Left);
			_item.Add("Form.Column.SimpleHeader.Background", null);
			_item.Add("Form.Column.SimpleHeader.Padding", new Thickness(0.0, 3.0, 4.0, 0.0));
			_item.Add("Form.Column.SimpleHeader.Margin", new Thickness(0.0));

			// Command Buttons
			_item.Add("Command.ButtonMaker", new Func<SimpleButton>(() => new SimpleButton()));
			// Command.Width is a boxed double, unlike the int column widths further down.
			_item.Add("Command.Width", 80.0);
			_item.Add("Command.Height", double.NaN);
			// Spacing is a Thickness rather than a number, so it can set a different gap on each
			// side.
			_item.Add("Command.Spacing", new Thickness(0.0));
			_item.Add("Command.Thickness", new Thickness(1.0));
			_item.Add("Command.Orientation", Orientation.Horizontal);

			// BooleanCheckbox
			_item.Add("Form.Column.BooleanCheckbox.StyleName", String.Empty);
			_item.Add("Form.Column.BooleanCheckbox.Height", double.NaN);
			// Widths from here on are int literals and are boxed as int, while entries such as
			// Form.Column.Tab.Width and Command.Width are boxed doubles. A direct (double) cast on
			// these int values throws InvalidCastException, so readers must convert rather than
			// unbox.
			_item.Add("Form.Column.BooleanCheckbox.Width", 150);
			_item.Add("Form.Column.BooleanCheckbox.SuppressHeading", false);
			_item.Add("Form.Column.BooleanCheckbox.Stretch", true);
			_item.Add("Form.Column.BooleanCheckbox.IsRequired", false);
			_item.Add("Form.Column.BooleanCheckbox.IsReadonly", false);

			// BooleanToggle
			_item.Add("Form.Column.BooleanToggle.StyleName", String.Empty);
			_item.Add("Form.Column.BooleanToggle.Height", double.NaN);
			_item.Add("Form.Column.BooleanToggle.Width", 150);
			_item.Add("Form.Column.BooleanToggle.SuppressHeading", false);
			_item.Add("Form.Column.BooleanToggle.Stretch", true);
			_item.Add("Form.Column.BooleanToggle.IsRequired", false);
			_item.Add("Form.Column.BooleanToggle.IsReadonly", false);

			_item.Add("Form.Column.Image.StyleName", String.Empty);
			// Images default to a fixed 32 by 32 size with Stretch off.
			_item.Add("Form.Column.Image.Height", 32.0);
			_item.Add("Form.Column.Image.Width", 32.0);
			_item.Add("Form.Column.Image.SuppressHeading", false);
			_item.Add("Form.Column.Image.Stretch", false);
			_item.Add("Form.Column.Image.IsRequired", false);
			_item.Add("Form.Column.Image.IsReadonly", false);

			// Identifies the attributes that the columns require
			_item.Add("Form.Column.Color.StyleName", String.Empty);
			_item.Add("Form.Column.Color.Height", double.NaN);
			_item.Add("Form.Column.Color.Width", 150);
			_item.Add("Form.Column.Color.SuppressHeading", false);
			_item.Add("Form.Column.Color.Stretch", true);
			_item.Add("Form.Column.Color.IsRequired", false);
			_item.Add("Form.Column.Color.IsReadonly", false);

			// CornerRadius
			_item.Add("Form.Column.CornerRadius.StyleName", String.Empty);
			_item.Add("Form.Column.CornerRadius.Height", double.NaN);
			_item.Add("Form.Column.CornerRadius.Width", 150);
			_item.Add("Form.Column.CornerRadius.SuppressHeading", false);
			_item.Add("Form.Column.CornerRadius.Stretch", true);
			_item.Add("Form.Column.CornerRadius.IsRequired", false);
			_item.Add("Form.Column.CornerRadius.IsReadonly", false);

			// GridLength
			_item.Add("Form.Column.GridLength.StyleName", String.Empty);
			_item.Add("Form.Column.GridLength.Height", double.NaN);
			_item.Add("Form.Column.GridLength.Width", 150);
			_item.Add("Form.Column.GridLength.SuppressHeading", false);
			_item.Add("Form.Column.GridLength.Stretch", true);
			_item.Add("Form.Column.GridLength.IsRequired", false);
			_item.Add("Form.Column.GridLength.IsReadonly", false);

			// HorizontalAlignment
			_item.Add("Form.Column.HorizontalAlignment.StyleName", String.Empty);
			_item.Add("Form.Column.HorizontalAlignment.Height", double.NaN);
			_item.Add("Form.Column.HorizontalAlignment.Width", 150);
			_item.Add("Form.Column.HorizontalAlignment.SuppressHeading", false);
			_item.Add("Form.Column.HorizontalAlignment.Stretch", true);
			_item.Add("Form.Column.HorizontalAlignment.IsRequired", false);
			_item.Add("Form.Column.HorizontalAlignment.IsReadonly", false);

			// SolidBrush
			_item.Add("Form.Column.SolidBrush.StyleName", String.Empty);
			_item.Add("Form.Column.SolidBrush.Height", double.NaN);
			_item.Add("Form.Column.SolidBrush.Width", 150);
			_item.Add("Form.Column.SolidBrush.SuppressHeading", false);
			_item.Add("Form.Column.SolidBrush.Stretch", true);
			_item.Add("Form.Column.SolidBrush.IsRequired", false);
			_item.Add("Form.Column.SolidBrush.IsReadonly", false);

			// StringTitle
			_item.Add("Form.Column.StringTitle.StyleName", String.Empty);
			_item.Add("Form.Column.StringTitle.Height", double.NaN);
			_item.Add("Form.Column.StringTitle.Width", 150);
			_item.Add("Form.Column.StringTitle.SuppressHeading", false);
			_item.Add("Form.Column.StringTitle.Stretch", true);
			_item.Add("Form.Column.StringTitle.IsRequired", false);
			_item.Add("Form.Column.StringTitle.IsReadonly", false);

			// Thickness
			_item.Add("Form.Column.Thickness.StyleName", String.Empty);
			_item.Add("Form.Column.Thickness.Height", double.NaN);
			_item.Add("Form.Column.Thickness.Width", 150);
			_item.Add("Form.Column.Thickness.SuppressHeading", false);
			_item.Add("Form.Column.Thickness.Stretch", true);
			_item.Add("Form.Column.Thickness.IsRequired", false);
			_item.Add("Form.Column.Thickness.IsReadonly", false);

			// Combo
			_item.Add("Form.Column.ComboBox.StyleName", String.Empty);
			_item.Add("Form.Column.ComboBox.Height", double.NaN);
			_item.Add("Form.Column.ComboBox.Width", 150);
			_item.Add("Form.Column.ComboBox.SuppressHeading", false);
			_item.Add("Form.Column.ComboBox.Stretch", true);
			_item.Add("Form.Column.ComboBox.IsRequired", false);
			_item.Add("Form.Column.ComboBox.IsReadonly", false);
			// "Value" and "Key" match the property names of KeyValuePair. A list of such pairs
			// therefore shows each Value and uses each Key as the selected value.
			_item.Add("Form.Column.ComboBox.DisplayPath", "Value");
			_item.Add("Form.Column.ComboBox.ValuePath", "Key");

			// Date
			_item.Add("Form.Column.Date.StyleName", String.Empty);
			_item.Add("Form.Column.Date.Height", double.NaN);
			_item.Add("Form.Column.Date.Width", 110);
			_item.Add("Form.Column.Date.SuppressHeading", false);
			_item.Add("Form.Column.Date.Stretch", false);
			_item.Add("Form.Column.Date.IsRequired", false);
			_item.Add("Form.Column.Date.IsReadonly", false);
			// A custom DateTime format: four-digit year, two-digit month and two-digit day,
			// separated by hyphens.
			_item.Add("Form.Column.Date.Format", "yyyy-MM-dd");
			// The bounds cover the full DateTime range, so by default no date is out of range.
			_item.Add("Form.Column.Date.MinValue", DateTime.MinValue);
			_item.Add("Form.Column.Date.MaxValue", DateTime.MaxValue);

			// Decimal
			_item.Add("Form.Column.Decimal.StyleName", String.Empty);
			_item.Add("Form.Column.Decimal.Height", double.NaN);
			_item.Add("Form.Column.Decimal.Width", 80);
			_item.Add("Form.Column.Decimal.SuppressHeading", false);
			_item.Add("Form.Column.Decimal.Stretch", false);
			_item.Add("Form.Column.Decimal.IsRequired", false);
			_item.Add("Form.Column.Decimal.IsReadonly", false);
			// MaxLength 0 is the value TextBox.MaxLength treats as no limit.
			_item.Add("Form.Column.Decimal.MaxLength", 0);
			_item.Add("Form.Column.Decimal.TextAlignment", System.Windows.TextAlignment.Right);
			// "#,##0.00" groups thousands and keeps two decimals. With a comma group separator,
			// 1234.5 formats as 1,234.50 and 0.456 as 0.46.
			_item.Add("Form.Column.Decimal.Format", "#,##0.00");
			// The bounds cover the whole decimal range, so no value is rejected by default.
			_item.Add("Form.Column.Decimal.MinValue", decimal.MinValue);
			_item.Add("Form.Column.Decimal.MaxValue", decimal.MaxValue);

			// Double
			_item.Add("Form.Column.Double.StyleName", String.Empty);
			_item.Add("Form.Column.Double.Height", double.NaN);
			_item.Add("Form.Column.Double.Width", 80);
			_item.Add("Form.Column.Double.SuppressHeading", false);
			_item.Add("Form.Column.Double.Stretch", false);
			_item.Add("Form.Column.Double.IsRequired", false);
			_item.Add("Form.Column.Double.IsReadonly", false);
			_item.Add("Form.Column.Double.MaxLength", 0);
			_item.Add("Form.Column.Double.TextAlignment", System.Windows.TextAlignment.Right);
			// An empty format string makes double.ToString behave like the general "G" format.
			_item.Add("Form.Column.Double.Format", String.Empty);
			// double.MinValue is the most negative finite double, not the smallest positive one,
			// so this range spans all finite values.
			_item.Add("Form.Column.Double.MinValue", double.MinValue);
			_item.Add("Form.Column.Double.MaxValue", double.MaxValue);

			// Border
			_item.Add("Form.Column.Border.StyleName", String.Empty);
			_item.Add("Form.Column.Border.Height", double.NaN);
			_item.Add("Form.Column.Border.Width", double.NaN);
			_item.Add("Form.Column.Border.SuppressHeading", true);
			_item.Add("Form.Column.Border.Stretch", true);
			_item.Add("Form.Column.Border.IsRequired", false);
			// The container kinds (Border, Expander, GroupBox and Heading) default to read-only
			// with their heading suppressed.
			_item.Add("Form.Column.Border.IsReadonly", true);
			_item.Add("Form.Column.Border.Thickness", new Thickness(1.0));
			_item.Add("Form.Column.Border.BorderBrush", "ItemBorder");
			// All four corners are rounded with radius 3.
			_item.Add("Form.Column.Border.CornerRadius", new CornerRadius(3, 3, 3, 3));
			_item.Add("Form.Column.Border.Padding", new Thickness(8.0));
			_item.Add("Form.Column.Border.Margin", new Thickness(0.0, 0.0, 0.0, 4.0));

			// Expander
			_item.Add("Form.Column.Expander.StyleName", "Heading2");
			_item.Add("Form.Column.Expander.Height", double.NaN);
			_item.Add("Form.Column.Expander.Width", double.NaN);
			_item.Add("Form.Column.Expander.SuppressHeading", true);
			_item.Add("Form.Column.Expander.Stretch", true);
			_item.Add("Form.Column.Expander.IsRequired", false);
			_item.Add("Form.Column.Expander.IsReadonly", true);
			_item.Add("Form.Column.Expander.Title", String.Empty);
			_item.Add("Form.Column.Expander.Thickness", new Thickness(1.0));
			_item.Add("Form.Column.Expander.BorderBrush", "ItemBorder");
			_item.Add("Form.Column.Expander.Padding", new Thickness(8.0));
			_item.Add("Form.Column.Expander.Margin", new Thickness(0.0, 0.0, 0.0, 4.0));
			// The Expander handler above sets IsExpanded from the isopen attribute on the control
			// it creates, after CreateControl returns.
			_item.Add("Form.Column.Expander.IsExpanded", true);

			// GroupBox
			_item.Add("Form.Column.GroupBox.StyleName", String.Empty);
			_item.Add("Form.Column.GroupBox.Height", double.NaN);
			_item.Add("Form.Column.GroupBox.Width", double.NaN);
			_item.Add("Form.Column.GroupBox.SuppressHeading", true);
			_item.Add("Form.Column.GroupBox.Stretch", true);
			_item.Add("Form.Column.GroupBox.IsRequired", false);
			_item.Add("Form.Column.GroupBox.IsReadonly", true);
			_item.Add("Form.Column.GroupBox.Title", String.Empty);
			_item.Add("Form.Column.GroupBox.Thickness", new Thickness(1.0));
			_item.Add("Form.Column.GroupBox.BorderBrush", "ItemBorder");
			_item.Add("Form.Column.GroupBox.Padding", new Thickness(8.0));
			_item.Add("Form.Column.GroupBox.Margin", new Thickness(0.0, 0.0, 0.0, 4.0));

			// Button
			_item.Add("Form.Column.Button.StyleName", String.Empty);
			_item.Add("Form.Column.Button.Height", double.NaN);
			_item.Add("Form.Column.Button.Width", 80);
			_item.Add("Form.Column.Button.SuppressHeading", false);
			_item.Add("Form.Column.Button.Stretch", false);
			_item.Add("Form.Column.Button.IsRequired", false);
			_item.Add("Form.Column.Button.IsReadonly", false);

			// Heading
			_item.Add("Form.Column.Heading.StyleName", "Heading2");
			_item.Add("Form.Column.Heading.Height", double.NaN);
			_item.Add("Form.Column.Heading.Width", double.NaN);
			// Heading.Thickness is a boxed int 1, unlike the Thickness objects other kinds store
			// under this setting.
			_item.Add("Form.Column.Heading.Thickness", 1);
			_item.Add("Form.Column.Heading.SuppressHeading", true);
			_item.Add("Form.Column.Heading.Stretch", true);
			_item.Add("Form.Column.Heading.IsRequired", false);
			_item.Add("Form.Column.Heading.IsReadonly", true);
			_item.Add("Form.Column.Heading.Title", String.Empty);
			// The heading's border brush is stored under BorderBrushStyleName, not under
			// BorderBrush as in the other kinds.
			_item.Add("Form.Column.Heading.BorderBrushStyleName", "ItemBorder");

			// Integer
			_item.Add("Form.Column.Integer.StyleName", String.Empty);
			_item.Add("Form.Column.Integer.Height", double.NaN);
			_item.Add("Form.Column.Integer.Width", 80);
			_item.Add("Form.Column.Integer.SuppressHeading", false);
			_item.Add("Form.Column.Integer.Stretch", false);
			_item.Add("Form.Column.Integer.IsRequired", false);
			_item.Add("Form.Column.Integer.IsReadonly", false);
			_item.Add("Form.Column.Integer.MaxLength", 0);
			_item.Add("Form.Column.Integer.TextAlignment", System.Windows.TextAlignment.Right);
			// "#,##0" groups thousands with no decimals. With a comma group separator, 1234567
			// formats as 1,234,567.
			_item.Add("Form.Column.Integer.Format", "#,##0");
			// The bounds cover the whole int range.
			_item.Add("Form.Column.Integer.MinValue", int.MinValue);
			_item.Add("Form.Column.Integer.MaxValue", int.MaxValue);

			// Int Slider
			_item.Add("Form.Column.IntegerSlider.StyleName", String.Empty);
			_item.Add("Form.Column.IntegerSlider.Height", double.NaN);
			_item.Add("Form.Column.IntegerSlider.Width", 150);   
			_item.Add("Form.Column.IntegerSlider.SuppressHeading", false);
			_item.Add("Form.Column.IntegerSlider.Stretch", false);
			_item.Add("Form.Column.IntegerSlider.IsRequired", false);
			_item.Add("Form.Column.IntegerSlider.IsReadonly", false);
			// The slider range spans all of int. With TickFrequency 1 that is about 4.29 billion
			// tick positions, but TickPlacement.None draws no ticks.
			_item.Add("Form.Column.IntegerSlider.MaxValue", int.MaxValue);
			_item.Add("Form.Column.IntegerSlider.MinValue", int.MinValue);
			_item.Add("Form.Column.IntegerSlider.LargeChange", 10);
			_item.Add("Form.Column.IntegerSlider.SmallChange", 1);
			_item.Add("Form.Column.IntegerSlider.TickFrequency", 1);
			_item.Add("Form.Column.IntegerSlider.TickPlacement", System.Windows.Controls.Primitives.TickPlacement.None);

			// Long
			_item.Add("Form.Column.Long.StyleName", String.Empty);
			_item.Add("Form.Column.Long.Height", double.NaN);
			_item.Add("Form.Column.Long.Width", 80);
			_item.Add("Form.Column.Long.SuppressHeading", false);
			_item.Add("Form.Column.Long.Stretch", false);
			_item.Add("Form.Column.Long.IsRequired", false);
			_item.Add("Form.Column.Long.IsReadonly", false);
			_item.Add("Form.Column.Long.MaxLength", 0);
			_item.Add("Form.Column.Long.TextAlignment", System.Windows.TextAlignment.Right);
			_item.Add("Form.Column.Long.Format", "#,##0");
			// The bounds cover the whole long range.
			_item.Add("Form.Column.Long.MinValue", long.MinValue);
			_item.Add("Form.Column.Long.MaxValue", long.MaxValue);

			// Single
			_item.Add("Form.Column.Single.StyleName", String.Empty);
			_item.Add("Form.Column.Single.Height", double.NaN);
			_item.Add("Form.Column.Single.Width", 80);
			_item.Add("Form.Column.Single.SuppressHeading", false);
			_item.Add("Form.Column.Single.Stretch", false);
			_item.Add("Form.Column.Single.IsRequired", false);
			_item.Add("Form.Column.Single.IsReadonly", false);
			_item.Add("Form.Column.Single.MaxLength", 0);
			_item.Add("Form.Column.Single.TextAlignment", System.Windows.TextAlignment.Right);
			_item.Add("Form.Column.Single.Format", String.Empty);
			// These limits are boxed as float, a different type from the double limits of the
			// Double kind.
			_item.Add("Form.Column.Single.MinValue", float.MinValue);
			_item.Add("Form.Column.Single.MaxValue", float.MaxValue);

			// ListBox
			_item.Add("Form.Column.ListBox.StyleName", String.Empty);
			_item.Add("Form.Column.ListBox.Height", double.NaN);
			_item.Add("Form.Column.ListBox.Width", 150);
			_item.Add("Form.Column.ListBox.SuppressHeading", false);
			_item.Add("Form.Column.ListBox.Stretch", true);
			_item.Add("Form.Column.ListBox.IsRequired", false);
			_item.Add("Form.Column.ListBox.IsReadonly", false);
			// ItemsSource is stored as null, so the indexer returns the same null for it as for a
			// missing key.
			_item.Add("Form.Column.ListBox.ItemsSource", null);
			_item.Add("Form.Column.ListBox.DisplayPath", "Value");
			_item.Add("Form.Column.ListBox.ValuePath", "Key");
			// ListBox items are laid out vertically by default.
			_item.Add("Form.Column.ListBox.Orientation", Orientation.Vertical);

			// Memo
			_item.Add("Form.Column.Memo.StyleName", String.Empty);
			_item.Add("Form.Column.Memo.Height", double.NaN);
			_item.Add("Form.Column.Memo.Width", 200);
			_item.Add("Form.Column.Memo.SuppressHeading", false);
			_item.Add("Form.Column.Memo.Stretch", true);
			_item.Add("Form.Column.Memo.IsRequired", false);
			_item.Add("Form.Column.Memo.IsReadonly", false);
			_item.Add("Form.Column.Memo.MaxLength", 0);
			_item.Add("Form.Column.Memo.TextAlignment", System.Windows.TextAlignment.Left);
			_item.Add("Form.Column.Memo.TextWrapping", TextWrapping.Wrap);
			// A memo defaults to wrapped text with a limit of 5 lines.
			_item.Add("Form.Column.Memo.MaxLines", 5);
			// Used as TextBox's properties of the same names, AcceptsReturn lets Enter insert a
			// new line and AcceptsTab false leaves Tab for moving focus.
			_item.Add("Form.Column.Memo.AcceptsReturn", true);
			_item.Add("Form.Column.Memo.AcceptsTab", false);

			// TextBox
			_item.Add("Form.Column.TextBox.StyleName", String.Empty);
			_item.Add("Form.Column.TextBox.Height", double.NaN);
			_item.Add("Form.Column.TextBox.Width", 200);
			_item.Add("Form.Column.TextBox.SuppressHeading", false);
			_item.Add("Form.Column.TextBox.Stretch", true);
			_item.Add("Form.Column.TextBox.IsRequired", false);
			_item.Add("Form.Column.TextBox.IsReadonly", false);
			_item.Add("Form.Column.TextBox.MaxLength", 0);
			// TextBox stores its border width under BorderThickness, not under the Thickness key
			// that other kinds use.
			_item.Add("Form.Column.TextBox.BorderThickness", new Thickness(1.0));
			_item.Add("Form.Column.TextBox.TextAlignment", System.Windows.TextAlignment.Left);

			// Validator
			_item.Add("Form.Validator.Required", "{0} is required");

			// Constant

			_item.Add("Form.Control.Selector.FillStyle", "WindowText");

			// Controls
			_item.Add("Form.SimpleMakeColumns.Color", new CreateControl((obj, header, path) =>
			{
				// Each CreateControl entry maps a type name to a column factory and returns the
				// factory, not a control. The header text comes from CamelToName and the Path from
				// mSupport.GetPath(obj, path).
				var x = new ColorColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.CornerRadius", new CreateControl((obj, header, path) =>
			{
				var x = new CornerRadiusColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.GridLength", new CreateControl((obj, header, path) =>
			{
				var x = new GridLengthColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.HorizontalAlignment", new CreateControl((obj, header, path) =>
			{
				var x = new HorizontalAlignmentColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.Brush", new CreateControl((obj, header, path) =>
			{
				var x = new SolidBrushColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.StringTitle", new CreateControl((obj, header, path) =>
			{
				var x = new StringTitleColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.Thickness", new CreateControl((obj, header, path) =>
			{
				var x = new ThicknessColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.Integer", new CreateControl((obj, header, path) =>
			{
				var x = new IntegerColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.Long", new CreateControl((obj, header, path) =>
			{
				var x = new LongColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.Single", new CreateControl((obj, header, path) =>
			{
				var x = new SingleColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.Double", new CreateControl((obj, header, path) =>
			{
				var x = new DoubleColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.Decimal", new CreateControl((obj, header, path) =>
			{
				var x = new DecimalColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.Date", new CreateControl((obj, header, path) =>
			{
				var x = new DateColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.Boolean", new CreateControl((obj, header, path) =>
			{
				var x = new BooleanCheckBoxColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.String", new CreateControl((obj, header, path) =>
			{
				var x = new TextBoxColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.Byte", new CreateControl((obj, header, path) =>
			{
				// Byte, UShort and UInteger reuse IntegerColumnFactory, and ULong reuses
				// LongColumnFactory. No unsigned type has a factory of its own.
				var x = new IntegerColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.UShort", new CreateControl((obj, header, path) =>
			{
				var x = new IntegerColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.UInteger", new CreateControl((obj, header, path) =>
			{
				var x = new IntegerColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.ULong", new CreateControl((obj, header, path) =>
			{
				var x = new LongColumnFactory();
				// From ULong on in this group the header text comes from path.CamelToName(), so
				// the header argument has no effect on these columns.
				x.Header = path.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.Integer?", new CreateControl((obj, header, path) =>
			{
				// The nullable kinds are keyed with a trailing "?" and reuse the factory of their
				// underlying type.
				var x = new IntegerColumnFactory();
				x.Header = path.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.Long?", new CreateControl((obj, header, path) =>
			{
				var x = new LongColumnFactory();
				x.Header = path.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.Single?", new CreateControl((obj, header, path) =>
			{
				var x = new SingleColumnFactory();
				x.Header = path.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.Double?", new CreateControl((obj, header, path) =>
			{
				var x = new DoubleColumnFactory();
				x.Header = path.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.Decimal?", new CreateControl((obj, header, path) =>
			{
				var x = new DecimalColumnFactory();
				x.Header = path.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.Date?", new CreateControl((obj, header, path) =>
			{
				var x = new DateColumnFactory();
				x.Header = path.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.Boolean?", new CreateControl((obj, header, path) =>
			{
				var x = new BooleanCheckBoxColumnFactory();
				x.Header = path.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.Byte?", new CreateControl((obj, header, path) =>
			{
				var x = new IntegerColumnFactory();
				x.Header = path.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.UShort?", new CreateControl((obj, header, path) =>
			{
				var x = new IntegerColumnFactory();
				x.Header = path.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.UInteger?", new CreateControl((obj, header, path) =>
			{
				var x = new IntegerColumnFactory();
				x.Header = path.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.SimpleMakeColumns.ULong?", new CreateControl((obj, header, path) =>
			{
				var x = new LongColumnFactory();
				x.Header = path.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));

			// For writing from a csv file
			_item.Add("Form.CsvMakeColumns.Color", new CreateControl((obj, header, path) =>
			{
				// The Csv entries use the same factories as the Simple ones. Every one of them,
				// including ULong and the nullable kinds, takes its header text from
				// header.CamelToName().
				var x = new ColorColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.CornerRadius", new CreateControl((obj, header, path) =>
			{
				var x = new CornerRadiusColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.GridLength", new CreateControl((obj, header, path) =>
			{
				var x = new GridLengthColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.HorizontalAlignment", new CreateControl((obj, header, path) =>
			{
				var x = new HorizontalAlignmentColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.Brush", new CreateControl((obj, header, path) =>
			{
				var x = new SolidBrushColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.StringTitle", new CreateControl((obj, header, path) =>
			{
				var x = new StringTitleColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.Thickness", new CreateControl((obj, header, path) =>
			{
				var x = new ThicknessColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.Integer", new CreateControl((obj, header, path) =>
			{
				var x = new IntegerColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.Long", new CreateControl((obj, header, path) =>
			{
				var x = new LongColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.Single", new CreateControl((obj, header, path) =>
			{
				var x = new SingleColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.Double", new CreateControl((obj, header, path) =>
			{
				var x = new DoubleColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.Decimal", new CreateControl((obj, header, path) =>
			{
				var x = new DecimalColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.Date", new CreateControl((obj, header, path) =>
			{
				var x = new DateColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.Boolean", new CreateControl((obj, header, path) =>
			{
				var x = new BooleanCheckBoxColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.String", new CreateControl((obj, header, path) =>
			{
				var x = new TextBoxColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.Byte", new CreateControl((obj, header, path) =>
			{
				var x = new IntegerColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.UShort", new CreateControl((obj, header, path) =>
			{
				var x = new IntegerColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.UInteger", new CreateControl((obj, header, path) =>
			{
				var x = new IntegerColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.ULong", new CreateControl((obj, header, path) =>
			{
				var x = new LongColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.Integer?", new CreateControl((obj, header, path) =>
			{
				var x = new IntegerColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.Long?", new CreateControl((obj, header, path) =>
			{
				var x = new LongColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.Single?", new CreateControl((obj, header, path) =>
			{
				var x = new SingleColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.Double?", new CreateControl((obj, header, path) =>
			{
				var x = new DoubleColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.Decimal?", new CreateControl((obj, header, path) =>
			{
				var x = new DecimalColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.Date?", new CreateControl((obj, header, path) =>
			{
				var x = new DateColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.Boolean?", new CreateControl((obj, header, path) =>
			{
				var x = new BooleanCheckBoxColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.Byte?", new CreateControl((obj, header, path) =>
			{
				var x = new IntegerColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.UShort?", new CreateControl((obj, header, path) =>
			{
				var x = new IntegerColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.UInteger?", new CreateControl((obj, header, path) =>
			{
				var x = new IntegerColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));
			_item.Add("Form.CsvMakeColumns.ULong?", new CreateControl((obj, header, path) =>
			{
				var x = new LongColumnFactory();
				x.Header = header.CamelToName();
				x.Path = mSupport.GetPath(obj, path);
				return x;
			}
			));

			// Csv Form
			_item.Add("Form.CsvMakeForm.EmbededHeaderWidth", 0.0);

			// Simple Form
			_item.Add("Form.SimpleForm.ButtonPlacement", ButtonPlacement.Top);
			// SimpleMakeHeaders.Width is a boxed int 100, while Form.Column.SimpleHeader.Width
			// holds the double 100.0.
			_item.Add("Form.SimpleMakeHeaders.Width", 100);
			_item.Add("Form.SimpleMakeHeaders.Alignment", HorizontalAlignment.Left);
			// The header background is stored as null, which the indexer cannot tell apart from a
			// missing key.
			_item.Add("Form.SimpleMakeHeaders.Background", null);
			_item.Add("Form.SimpleMakeHeaders.Padding", new Thickness(0.0, 3.0, 4.0, 0.0));
		}

		/// <summary>
		/// Matching ignores case. This returns true for keys stored with a null value, such as
		/// Form.Items.New, which the indexer reports the same as missing keys. A null key throws
		/// ArgumentNullException from the dictionary.
		/// </summary>
		public bool Contains(string key)
		{
			return _item.ContainsKey(key);
		}

		public object this[string key]
		{
			get
			{
				// A missing key yields null instead of the KeyNotFoundException that _item[key]
				// alone would throw. A null key still throws ArgumentNullException here.
				if (_item.ContainsKey(key))
				{
					return _item[key];
				}
				else
				{
					return null;
				}
			}

			set
			{
				// Assigning null removes the key, or does nothing if the key is absent, so the
				// indexer never stores a null. Afterwards Contains returns false for that key.
				if (value == null)
				{
					if (_item.ContainsKey(key))
					{
						_item.Remove(key);
					}
				}
				else
				{
					// Because the comparer ignores case, setting "form.maxwidth" replaces the
					// value of Form.MaxWidth rather than adding a second key.
					if (_item.ContainsKey(key))
					{
						_item[key] = value;
					}
					else
					{
						_item.Add(key, value);
					}
				}
			}
		}

		/// <summary>
		/// Returns the dictionary's live key collection, not a copy. Adding a key while this
		/// collection is being enumerated throws InvalidOperationException.
		/// </summary>
		public IEnumerable<string> Keys { get { return _item.Keys; } }
	}
}
