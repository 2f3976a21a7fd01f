/*
 * Lays out a form from an XML layout document. Create resets the container to one star column,
 * adds an optional title row, and hands the root element to ProcessChildren. That method gives
 * each child element a new row, or a new column when inside a cols element, sized from its height
 * or width attribute. A cols element nests a grid laid out in columns. A box element hands a new
 * grid to an AddBox delegate chosen by its type attribute, then lays out its children in rows. A
 * csv element passes its text lines to a MakeCsvForm. Every control built lands in one dictionary
 * that Create returns.
 */
using Melriria.WPF.Controls.Form;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace Melriria.WPF.Controls.Form
{
	public class MakeXmlForm : IMakeForm
	{
		/// <summary>
		/// Shared by every csv element. Create points it at the current form before any layout
		/// starts.
		/// </summary>
		private MakeCsvForm _csv;
		private GridLength _oneStar;
		private GridLength _oneAuto;
		private object _defaultTitleHeight;
		private ItemForm _form;
		/// <summary>
		/// Width of the spacer column inserted between neighbouring columns. A value of zero or
		/// less inserts no spacers.
		/// </summary>
		private double _boxSpacing;
		private XmlDocument _doc;
		private Dictionary<string, AddBox> _mapper;

		public MakeXmlForm()
		{
			_csv = new MakeCsvForm();
			_oneStar = new GridLength(1.0, GridUnitType.Star);
			_oneAuto = new GridLength(1.0, GridUnitType.Auto);
			_defaultTitleHeight = mGlobal.Defaults["Form.TitleHeight"];
			_boxSpacing = Conversions.ToDouble(mGlobal.Defaults["Form.ColumnSpacing"]);
			_doc = new XmlDocument();
			_mapper = new Dictionary<string, AddBox>(StringComparer.CurrentCultureIgnoreCase);
			// The default is a comma-separated list of box type names. Each name is trimmed and
			// mapped to the delegate stored under Form.XmlMakeColumns plus that name. A repeated
			// name, ignoring case, makes Dictionary.Add throw.
			string[] boxes = Strings.Split(Conversions.ToString(mGlobal.Defaults["Form.XmlMakeColumns.Boxes"]), ",", -1, CompareMethod.Binary);
			checked
			{
				int loopTo = boxes.Length - 1;
				for (int i = 0; i <= loopTo; i++)
				{
					string box = boxes[i];
					box = Strings.Trim(box);
					_mapper.Add(box, (AddBox)mGlobal.Defaults["Form.XmlMakeColumns." + box]);
				}
			}
		}

		public Dictionary<string, AddBox> Mapper
		{
			get
			{
				return _mapper;
			}
		}

		public XmlDocument Doc
		{
			get
			{
				return _doc;
			}
			set
			{
				// The constructor creates a document and this setter rejects null, so _doc is
				// never null.
				if (value == null)
				{
					throw new NullReferenceException("value must be a valid xml document");
				}
				_doc = value;
			}
		}

		public string LayoutXML
		{
			get
			{
				return _doc.OuterXml;
			}
			set
			{
				// Loads into the current document and replaces its content. Malformed XML throws
				// XmlException.
				_doc.LoadXml(value);
			}
		}

		public Dictionary<string, System.Windows.FrameworkElement> Create(ItemForm @base)
		{
			// The document must have a root element before Create is called.
			XmlElement documentElement = _doc.DocumentElement;
			_csv.Form = @base;
			_form = @base;
			Grid container = @base.Container;
			container.Children.Clear();
			container.RowDefinitions.Clear();
			container.ColumnDefinitions.Clear();
			container.Tag = new List<CommandStack>();
			Dictionary<string, System.Windows.FrameworkElement> controls = new Dictionary<string, System.Windows.FrameworkElement>(StringComparer.CurrentCultureIgnoreCase);
			AddColumn(container, _oneStar);
			if (@base.Title != null)
			{
				int titleRow = this.AddRow(container, (GridLength)(_defaultTitleHeight ?? default(GridLength)));
				@base.Title.VerticalAlignment = VerticalAlignment.Bottom;
				Grid.SetRow(@base.Title, titleRow);
				Grid.SetColumn(@base.Title, 0);
				// A WPF element can have only one logical parent, so the title is detached from
				// any earlier Grid parent before it is added here.
				if (@base.Title.Parent != null)
				{
					(@base.Title.Parent as Grid)?.Children.Remove(@base.Title);
				}
				container.Children.Add(@base.Title);
				if (@base.LineSpacing > 0.0)
				{
					this.AddRow(container, new GridLength(@base.LineSpacing, GridUnitType.Pixel));
				}
			}
			ProcessChildren(container, documentElement, controls, true);
			checked
			{
				// A closing row of LineSpacing pixels follows the laid-out content.
				@base.Container.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = new GridLength(@base.LineSpacing) });
				return controls;
			}
		}

		protected void ColumnGroup(Grid container, XmlElement root, Dictionary<string, System.Windows.FrameworkElement> list, int row, int col)
		{
			Grid grid = new Grid();
			Grid.SetRow(grid, row);
			Grid.SetColumn(grid, col);
			// The nested grid has a single Auto row, and its children become columns of that row.
			AddRow(grid, _oneAuto);
			container.Children.Add(grid);
			this.ProcessChildren(grid, root, list, false);
		}

		protected void BoxGroup(Grid container, XmlElement root, Dictionary<string, System.Windows.FrameworkElement> list, int row, int col)
		{
			Grid grid = new Grid();
			// A missing type falls back to "clear". A type not in Mapper builds nothing and leaves
			// the slot empty.
			string boxType = mSupport.GetAtr(root, "type");
			if (string.IsNullOrEmpty(boxType))
			{
				boxType = "clear";
			}
			if (this._mapper.ContainsKey(boxType))
			{
				// The delegate receives the parent container, the slot and the new grid. This
				// method does not add the grid to the container or set its row and column.
				this._mapper[boxType].Invoke(_form, container, root, grid, row, col);
				AddColumn(grid, _oneStar);
				grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
				ProcessChildren(grid, root, list, true);
			}
		}

		protected void CsvLineGroup(Grid container, XmlElement root, Dictionary<string, System.Windows.FrameworkElement> list, int row, int col)
		{
			Grid grid = new Grid();
			Grid.SetRow(grid, row);
			Grid.SetColumn(grid, col);
			container.Children.Add(grid);
			List<string> lines = new List<string>();
			// Lines are split on CRLF only, and each line goes to MakeCsvForm in order.
			lines.AddRange(Strings.Split(root.InnerText, "\r\n"));
			this._csv.MakeForm(this._form, grid, false, lines, list);
		}

		protected virtual void ProcessChildren(Grid container, XmlElement root, Dictionary<string, System.Windows.FrameworkElement> list, bool isRow)
		{
			checked
			{
				IEnumerator enumerator = null;
				try
				{
					enumerator = root.ChildNodes.GetEnumerator();
					while (enumerator.MoveNext())
					{
						// Only element nodes are laid out; comment and text nodes are skipped.
						if (enumerator.Current is not XmlElement xmlElement)
						{
							continue;
						}
						// In row mode the column stays 0, and in column mode the row stays 0.
						int row = 0;
						int col = 0;
						GridLength size;
						if (isRow)
						{
							size = GetSize(xmlElement, "height", "A");
							row = AddRow(container, size);
						}
						else
						{
							// For example, three children with a spacing of 8 get columns 0, 2 and
							// 4, with 8-pixel spacers at 1 and 3. No spacer comes before the first
							// column.
							if (container.ColumnDefinitions.Count > 0 && _boxSpacing > 0.0)
							{
								AddColumn(container, new GridLength(_boxSpacing));
							}
							size = GetSize(xmlElement, "width", "1*");
							col = AddColumn(container, size);
						}
						// Tag names match without regard to case. Any other tag still takes a row
						// or column but builds nothing in it.
						string tag = Strings.LCase(xmlElement.Name);
						if (Operators.CompareString(tag, "cols", false) != 0)
						{
							if (Operators.CompareString(tag, "box", false) == 0)
							{
								BoxGroup(container, xmlElement, list, row, col);
							}
							else if (Operators.CompareString(tag, "csv", false) == 0)
							{
								CsvLineGroup(container, xmlElement, list, row, col);
							}
						}
						else
						{
							ColumnGroup(container, xmlElement, list, row, col);
						}
					}
				}
				finally
				{
					if (enumerator is IDisposable)
					{
						(enumerator as IDisposable).Dispose();
					}
				}
			}
		}

		/// <summary>
		/// A trailing "a" means Auto and "*" means Star, and anything else is read as pixels. For
		/// example, "2*" gives Star 2, "120" gives 120 pixels and a blank value uses the default.
		/// Val stops at the first non-numeric character, and "*" alone gives Star 1.
		/// </summary>
		private GridLength GetSize(XmlElement root, string attributeName, string defaultValue)
		{
			string text = mSupport.GetAtr(root, attributeName);
			GridUnitType type = GridUnitType.Pixel;
			double value = 1.0;
			if (text == null)
			{
				text = "";
			}
			string trimmed = Strings.Trim(text);
			if (Operators.CompareString(trimmed, string.Empty, false) == 0)
			{
				trimmed = defaultValue;
			}
			// Only the last character picks the unit, and for Auto any number before the "a" is
			// ignored.
			string unit = Strings.LCase(Strings.Right(trimmed, 1));
			if (Operators.CompareString(unit, "a", false) != 0)
			{
				if (Operators.CompareString(unit, "*", false) == 0)
				{
					type = GridUnitType.Star;
					value = trimmed.Length == 1 ? 1.0 : Conversion.Val(Strings.Left(trimmed, checked(trimmed.Length - 1)));
				}
				else
				{
					type = GridUnitType.Pixel;
					value = Conversion.Val(trimmed);
				}
			}
			else
			{
				type = GridUnitType.Auto;
			}
			return new GridLength(value, type);
		}

		private int AddColumn(Grid container, GridLength width)
		{
			container.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition
			{
				Width = width
			});
			// Returns the index of the definition just added, which callers pass to
			// Grid.SetColumn.
			return container.ColumnDefinitions.Count - 1;
		}

		private int AddRow(Grid container, GridLength height)
		{
			container.RowDefinitions.Add(new System.Windows.Controls.RowDefinition
			{
				Height = height
			});
			// Returns the new row's index, which callers pass to Grid.SetRow.
			return container.RowDefinitions.Count - 1;
		}
	}
}
