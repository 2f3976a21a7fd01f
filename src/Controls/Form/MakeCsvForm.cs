/*
 * Builds a WPF grid form from lines of layout text, matching the field names on each line to the
 * column factories of an ItemForm. Create resets the form's container and calls MakeForm. MakeForm
 * lays out an optional title, runs the lines through ParseLines and walks the parsed result line
 * by line, handing headings, separators, command bars and field rows to the Add helpers. MakeForm
 * and the helpers share a running row index passed by reference, and every control created is
 * recorded by path in a case-insensitive dictionary that is returned to the caller. Form must be
 * set before any helper runs; Create and MakeForm both set it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;
using Microsoft.VisualBasic;
using static Microsoft.VisualBasic.CompilerServices.Operators;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
   /// <summary>
   /// Holds the layout text in Lines and turns it into controls. A line starting with '#', '-', '_'
   /// or '{' is a heading, a separator, a blank row or a command bar; any other line is a comma
   /// list of field specs.
   /// </summary>
   public class MakeCsvForm : IMakeForm
   {
      #region -- Private Fields ---------

      /// <summary>
      /// Read from the shared defaults in the constructor. MakeForm casts it to a nullable
      /// GridLength for the title row, so the stored value must be a GridLength or null.
      /// </summary>
      private object _defaultTitleHeight;           // Form.TitleHeight

      private object _defaultLineHeight;           // Form.LineHeight

      private object _defaultHeadingHeight;           // Form.HeadingHeight

      /// <summary>
      /// Holds the Form.SeparatorBrush default, which AddSeparator uses as the resource key looked
      /// up on Form to paint the bar.
      /// </summary>
      private object _separatorStyle;           // Form.SeparatorStyle

      /// <summary>
      /// AddSeparator converts this to a double for the pixel height of the separator row;
      /// _separatorThickness likewise gives the height of the bar drawn in that row.
      /// </summary>
      private object _separatorHeight;           // Form.SeparatorHeight

      private object _separatorThickness;           // Form.SeparatorThickness

      private object _defaultHeight;           // Command.Height

      /// <summary>
      /// Set by Create and MakeForm; the Add helpers read the header maker, button maker, container
      /// and scroller from it.
      /// </summary>
      private ItemForm _Form;
      private List<string> _Lines;
      private double _HeaderWidth;
      /// <summary>
      /// Created for the first command bar and then reused for every later one.
      /// </summary>
      private MarginConverter _marginConverter;
      #endregion --- Private Fields

      #region -- Public Properties ------

      /// <summary>
      /// Reference back to the Form that this CSV form is working with
      /// </summary>
      public ItemForm Form
      {
         get
         {
            return _Form;
         }

         set
         {
            _Form = value;
         }
      }


      /// <summary>
      /// List of lines to generate from
      /// </summary>
      public List<string> Lines
      {
         get
         {
            return _Lines;
         }

         // Setting this to null makes AddLines and the LayoutText setter throw, because both call
         // Add on it.
         set
         {
            _Lines = value;
         }
      }


      /// <summary>
      /// Width of column header if 0=Auto size, >0 a fixed width
      /// </summary>
      public double HeaderWidth
      {
         // Only AddHeader reads this, for the header columns of extra fields inside a nested grid;
         // the outer label column takes its width from the header maker instead.
         get
         {
            return _HeaderWidth;
         }

         set
         {
            _HeaderWidth = value;
         }
      }


      /// <summary>
      /// List of lines to generate from returned as one big block of text
      /// </summary>
      public string LayoutText
      {
         get
         {
            // Joins with CRLF, the same separator the setter splits on, so the text comes back
            // apart line for line.
            return string.Join("\r\n", Lines);
         }

         // Appends to the existing Lines rather than replacing them, so setting the text twice
         // keeps both sets of lines; empty pieces stay in the list and ParseLines skips them
         // later.
         set
         {
            var arLines = Strings.Split(value, "\r\n");
            // The loop covers every split piece, including an empty one after a trailing "\r\n".
            int loopTo = Information.UBound(arLines);
            for (int i = 0; i <= loopTo; i++)
            {
               string d = arLines[i];
               Lines.Add(d);
            }
         }
      }


      /// <summary>
      /// List of lines to generate from build from one block of text
      /// </summary>
      public void AddLines(string text)
      {
         string[] arLines;
         // Same splitting as the LayoutText setter: the text is cut at every CRLF and each piece
         // is appended after the existing lines, so a lone LF does not start a new line.
         arLines = Strings.Split(text, "\r\n");
         int loopTo = Information.UBound(arLines);
         for (int i = 0; i <= loopTo; i++)
         {
            string d = arLines[i];
            Lines.Add(d);
         }
      }
      #endregion --- Public Properties

      /// <summary>
      /// New form with defaults
      /// </summary>
      public MakeCsvForm()
      {
         // The shared defaults are read once, here, at construction.
         _defaultTitleHeight = mGlobal.Defaults["Form.TitleHeight"];
         _defaultLineHeight = mGlobal.Defaults["Form.LineHeight"];
         _defaultHeadingHeight = mGlobal.Defaults["Form.HeadingHeight"];
         _separatorStyle = mGlobal.Defaults["Form.SeparatorBrush"];
         _separatorHeight = mGlobal.Defaults["Form.SeparatorHeight"];
         _separatorThickness = mGlobal.Defaults["Form.SeparatorThickness"];
         _defaultHeight = mGlobal.Defaults["Command.Height"];
         // Form stays null until Create or MakeForm assigns it, so the private helpers must not
         // run before then.
         Form = null!;
         Lines = new List<string>();
         // Zero makes the header columns of extra fields size to their content.
         HeaderWidth = 0;
      }

      /// <summary>
      /// Generate the form into the supplied container
      /// </summary>
      public Dictionary<string, FrameworkElement> Create(ItemForm @base)
      {
         // Case-insensitive, so paths that differ only in case share one entry, and the first
         // control registered for a path keeps it.
         var list = new Dictionary<string, FrameworkElement>(StringComparer.CurrentCultureIgnoreCase);

         Form = @base;
         // Clearing children, columns and rows lets Create run again on the same container without
         // stacking a second layout on the first.
         @base.Container.Children.Clear();
         @base.Container.ColumnDefinitions.Clear();
         @base.Container.RowDefinitions.Clear();
         // AddCommandStack casts this Tag to a List of CommandStack and adds each command bar to
         // it, so the list must be in place before MakeForm runs.
         @base.Container.Tag = new List<CommandStack>();
         MakeForm(@base, @base.Container, true, Lines, list);
         // Trailing row of LineSpacing height after all generated rows.
         @base.Container.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(@base.LineSpacing) });
         return list;
      }

      /// <summary>
      /// Generate the form inside our grid
      /// </summary>
      public void MakeForm(ItemForm @base, Grid grid, bool includeTitle, List<string> lines, Dictionary<string, FrameworkElement> list)
      {
         // Index of the next grid row to fill. Each branch below keeps it equal to the number of
         // row definitions added so far, which AddSeparator relies on when it removes the row just
         // before it.
         int currentRow = 0;

         // Width of column 0, the label column; with no header maker it is zero wide.
         double headerWidth = 0;
         Form = @base;
         if (@base.HeaderMaker is not null)
         {
            headerWidth = @base.HeaderMaker.Width;
         }
         // MinWidth and MaxWidth pin the label column to exactly that width; column 1 takes all
         // remaining space.
         grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(headerWidth, GridUnitType.Pixel), MinWidth = headerWidth, MaxWidth = headerWidth });
         grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

         // Add title
         if (includeTitle && @base.Title is not null)
         {
            grid.RowDefinitions.Add(new RowDefinition() { Height = (GridLength?)_defaultTitleHeight ?? default });
            @base.Title.VerticalAlignment = VerticalAlignment.Bottom;
            Grid.SetRow(@base.Title, currentRow);
            Grid.SetColumn(@base.Title, 0);

            // When called from Create the grid has just the two columns added above, so the title
            // spans both the label and field columns.
            int cspan = Math.Max(1, grid.ColumnDefinitions.Count);
            if (cspan > 1)
            {
               Grid.SetColumnSpan(@base.Title, cspan);
            }

            // WPF throws if an element is added while it still has another parent, so the title is
            // detached first; the cast assumes that parent is a Grid.
            if (@base.Title.Parent is not null)
            {
               ((Grid)@base.Title.Parent).Children.Remove(@base.Title);
            }

            grid.Children.Add(@base.Title);
            currentRow += 1;
            // A spacing row between the title and the first line is added only when LineSpacing is
            // positive.
            if (@base.LineSpacing > 0)
            {
               grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(@base.LineSpacing, GridUnitType.Pixel) });
               currentRow += 1;
            }
         }

         var lList = ParseLines(lines, @base.Columns);
         if (lList.Count != 0)
         {
            // noHeader is true on the first line and right after a separator, when no spacing row
            // should come before the next line. collectHeader stays true until some header is
            // created, and at the end decides whether the label column is dropped.
            bool noHeader = true;
            bool collectHeader = true;
            foreach (var l in lList)
            {
               bool spaced = !noHeader;
               if (noHeader)
               {
                  noHeader = false;
               }
               else
               {
                  // Spacing row between consecutive lines; currentRow moves past it so the line's
                  // own row comes next.
                  grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(@base.LineSpacing) });
                  currentRow += 1;
               }

               // Every line except a separator gets an auto-sized row. A separator takes over the
               // spacing row instead, inside AddSeparator.
               if (l.Count == 0 || l[0].Original[0] != '-')
               {
                  grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
               }

               if (l.Count == 0)
               {
                  currentRow += 1;
               }
               else
               {
                  FrameworkElement control = null;
                  CsvFormCol d = l[0];
                  var factory = d.Column;

                  // The first character of the trimmed line picks the kind of row. A command line
                  // with no ButtonMaker still uses up its auto row, leaving it empty.
                  if (d.Original[0] == '{')
                  {
                     // Command row

                     if (@base.ButtonMaker != null)
                     {
                        AddCommandStack(grid, d, ref currentRow);
                     }
                     else
                     {
                        currentRow += 1;
                     }
                  }
                  else if (d.Original[0] == '_')
                  {
                     // An underscore line leaves its auto row empty, giving a blank line in the
                     // form.
                     currentRow += 1;
                  }
                  else if (d.Original[0] == '-')
                  {
                     // Row separator. On the first line or after another separator no spacing
                     // row stands before it, so an empty row is added for the separator to take.
                     if (!spaced)
                     {
                        grid.RowDefinitions.Add(new RowDefinition());
                        currentRow += 1;
                     }
                     // Setting noHeader suppresses the spacing row before the next line, and also
                     // the closing spacing row if the separator is the last line.
                     noHeader = true;
                     AddSeparator(grid, ref currentRow);
                  }
                  else if (d.Original[0] == '#')
                  {
                     // section heading
                     AddHeading(grid, d, ref currentRow);
                  }
                  else
                  {
                     // An unknown first field removes the auto row just added without advancing
                     // currentRow, so the index stays in step with the rows; the rest of that line
                     // is skipped as well.
                     if (factory is null)
                     {
                        grid.RowDefinitions.RemoveAt(grid.RowDefinitions.Count - 1);
                     }
                     else
                     {

                        // A header in the label column is made only when the factory allows it and
                        // a header maker exists; making one marks the label column as needed.
                        if (factory.SuppressHeading == false && @base.HeaderMaker is not null)
                        {
                           collectHeader = false;
                           control = @base.HeaderMaker.Create(@base, factory.Path, factory.Header, currentRow, factory.Height);
                           if (control is not null)
                           {
                              grid.Children.Add(control);
                           }
                        }

                        control = factory.CreateControl(Form);
                        control.Height = factory.Height;

                        // Only the first control for a path is recorded; a path repeated later in
                        // the layout still gets a control but no entry.
                        if (!list.ContainsKey(factory.Path))
                        {
                           list.Add(factory.Path, control);
                        }

                        // ' Add unlabled controls

                        // Leave the first column for the label
                        // Second column has the control intself
                        // Further columns populated with the other controls referenced on this line
                        int col = 1;
                        Grid cGrid = grid;
                        // When the form has more than one line, or this line more than one
                        // field, the controls go into a nested grid placed in column 1.
                        if (lList.Count > 1 || l.Count > 1)
                        {
                           //    ' bizzare - have to add a one column table if more than one control
                           //    ' on a row to get them to line up
                           col = 0;
                           cGrid = new Grid() { HorizontalAlignment = HorizontalAlignment.Stretch };
                           // The nested grid starts with one column sized from this field's spec:
                           // for example, "Name=120" gives a 120 pixel column, "Name=2*" two stars
                           // and "Name=A" auto. Extra fields add their own columns.
                           cGrid.ColumnDefinitions.Add(new ColumnDefinition()
                           {
                              Width = new GridLength(d.Width,
                            d.IsAuto == true ? GridUnitType.Auto : d.IsStar == false ? GridUnitType.Pixel : GridUnitType.Star)
                           });
                           Grid.SetRow(cGrid, currentRow);
                           Grid.SetColumn(cGrid, 1);
                           grid.Children.Add(cGrid);
                        }
                        else
                        {
                           // Single-field, single-line form: the control sits directly in column 1
                           // of the outer grid, on the current row.
                           Grid.SetRow(control, currentRow);
                        }

                        // A NaN width lets the control stretch to fill its column. MinWidth is 40
                        // for star columns and otherwise the spec width less 4, so a width of 120
                        // gives 116.
                        control.Width = double.NaN;
                        if (d.IsStar)
                        {
                           control.MinWidth = 40;
                        }
                        else
                        {
                           control.MinWidth = d.Width - 4;
                        }

                        control.MaxWidth = double.PositiveInfinity;
                        control.HorizontalAlignment = HorizontalAlignment.Stretch;

                        Grid.SetColumn(control, col);
                        cGrid.Children.Add(control);
                        col += 1;
                        // The row is counted once, whether the control went into a nested grid or
                        // directly into the outer one.
                        currentRow += 1;
                        int lCount = l.Count - 1;
                        // The remaining fields of the line go left to right into the same grid.
                        // col moves past each header and control that is added, and fields whose
                        // name matched no column are skipped.
                        for (int i = 1; i <= lCount; i++)
                        {
                           d = l[i];
                           if (d.Column is not null)
                           {
                              if (d.Column.SuppressHeading == false && @base.HeaderMaker is not null)
                              {
                                 collectHeader = false;
                                 AddHeader(cGrid, d, ref col);
                              }

                              AddControl(cGrid, d, list, ref col);
                           }
                        }
                     }
                  }
               }
            }

            if (collectHeader)
            {
               // No header was created anywhere, so column 0 is removed. Elements set to column 1
               // then land in the one remaining column, because a Grid clamps an out-of-range
               // column index to its last column.
               grid.ColumnDefinitions.RemoveAt(0);
            }

            // Closing spacing row, unless the last line was a separator.
            if (noHeader == false)
            {
               grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(@base.LineSpacing) });
               currentRow += 1;
            }
         }
      }

      /// <summary>
      /// Add a heading section
      /// </summary>
      private void AddHeading(Grid grid, CsvFormCol d, ref int formRow)
      {
         HeadingColumnFactory heading = new HeadingColumnFactory();
         // The heading text is the line after its leading '#', so "#Address" gives "Address". It
         // goes in column 1, on the auto row that MakeForm added.
         heading.Title = Strings.Mid(d.Original, 2);
         var control = heading.CreateControl(Form);
         control.Height = heading.Height;
         Grid.SetRow(control, formRow);
         Grid.SetColumn(control, 1);
         grid.Children.Add(control);
         formRow += 1;
      }

      /// <summary>
      /// Add a separator bar
      /// </summary>
      private void AddSeparator(Grid grid, ref int formRow)
      {
         // Steps back to the row added just before the call, which is the spacing row or the empty
         // row MakeForm adds, and replaces it. That row is the last definition, so removing it and
         // appending the separator-height row keeps the same index.
         formRow -= 1;
         grid.RowDefinitions.RemoveAt(formRow);
         grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(Conversions.ToDouble(_separatorHeight), GridUnitType.Pixel) });
         // The bar is a Border whose height is the thickness default, centred vertically in its
         // row and spanning both columns.
         Border control = new Border()
         {
            Height = Conversions.ToDouble(_separatorThickness),
            VerticalAlignment = VerticalAlignment.Center,
            Background = (Brush)Form.TryFindResource(_separatorStyle)
         };

         Grid.SetRow(control, formRow);
         Grid.SetColumnSpan(control, 2);
         grid.Children.Add(control);
         formRow += 1;
      }

      /// <summary>
      /// a row of command buttons
      /// </summary>
      /// <param name="grid"></param>
      /// <param name="d"></param>
      /// <param name="formRow"></param>
      private void AddCommandStack(Grid grid, CsvFormCol d, ref int formRow)
      {
         FrameworkElement comStack;
         Binding wbind;
         Binding mbind;
         _marginConverter ??= new MarginConverter();
         // ButtonMaker is invoked as a delegate with the form, and its result is cast, so it must
         // return a FrameworkElement.
         comStack = (FrameworkElement)Form.ButtonMaker(Form);
         Grid.SetRow(comStack, formRow);
         Grid.SetColumn(comStack, 0);
         Grid.SetColumnSpan(comStack, 2);
         // Only a CommandStack receives the button text and is recorded in the container's Tag
         // list; any other element from ButtonMaker is placed without either.
         if (comStack is CommandStack)
         {
            // The button text is what follows '{', with a closing '}' removed. For example, "{
            // Save, Cancel }" gives "Save, Cancel " with its trailing space, because this class's
            // Trim strips only leading characters.
            string buttons = Trim(Strings.Mid(d.Original, 2));
            if (Operators.CompareString(Strings.Right(buttons, 1), "}", false) == 0)
            {
               buttons = Trim(Strings.Left(buttons, buttons.Length - 1));
            }
            ((CommandStack)comStack).Buttons = buttons;
            ((List<CommandStack>)Form.Container.Tag).Add((CommandStack)comStack);
         }

         // Width and MaxWidth follow the scroller's viewport width, so the bar is as wide as the
         // visible area rather than the whole grid; its margin is derived from the horizontal
         // scroll offset by the margin converter.
         wbind = new Binding("ViewportWidth");
         wbind.Source = Form.Scroller;
         comStack.SetBinding(FrameworkElement.WidthProperty, wbind);
         comStack.SetBinding(FrameworkElement.MaxWidthProperty, wbind);
         mbind = new Binding("HorizontalOffset");
         mbind.Source = Form.Scroller;
         mbind.Converter = _marginConverter;
         comStack.SetBinding(FrameworkElement.MarginProperty, mbind);
         grid.Children.Add(comStack);
         formRow += 1;
      }

      /// <summary>
      /// add the heading
      /// </summary>
      private void AddHeader(Grid container, CsvFormCol d, ref int colNumber)
      {
         // Headers for extra fields sit inside the nested grid, so row 0 is passed, and an 8 pixel
         // left margin separates each one from the control before it.
         var defaultHeaderMargin = new Thickness(8,0,0,0);
         var factory = d.Column;
         var header = this.Form.HeaderMaker.Create(Form, factory.Path, factory.Header, 0, factory.Height);
         if (header is not null)
         {
            header.Margin = defaultHeaderMargin;
            // The column is HeaderWidth pixels when that is positive, otherwise Auto, where the
            // value 1 has no effect. It is added only when a header was made, so colNumber
            // advances in step with the columns.
            container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(HeaderWidth > 0 ? HeaderWidth : 1, HeaderWidth > 0 ? GridUnitType.Pixel : GridUnitType.Auto) });
            Grid.SetColumn(header, colNumber);
            container.Children.Add(header);
            colNumber += 1;
         }
      }

      /// <summary>
      /// add a control
      /// </summary>
      private void AddControl(Grid container, CsvFormCol d, Dictionary<string, FrameworkElement> list, ref int colNumber)
      {
         // Mirrors the first-field code in MakeForm: a column sized from the spec, auto width, the
         // same MinWidth rule and first-path-wins registration. A null control adds no column and
         // leaves colNumber unchanged.
         var factory = d.Column;
         var control = factory.CreateControl(Form);
         if (control is not null)
         {
            container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(d.Width, d.IsAuto == true ? GridUnitType.Auto : d.IsStar == false ? GridUnitType.Pixel : GridUnitType.Star) });
            control.Height = factory.Height;
            control.Width = double.NaN;
            if (d.IsStar)
            {
               control.MinWidth = 40;
            }
            else
            {
               control.MinWidth = d.Width - 4;
            }

            control.MaxWidth = double.PositiveInfinity;
            control.HorizontalAlignment = HorizontalAlignment.Stretch;
            Grid.SetColumn(control, colNumber);
            if (!list.ContainsKey(factory.Path))
            {
               list.Add(factory.Path, control);
            }

            container.Children.Add(control);
            colNumber += 1;
         }
      }

      /// <summary>
      /// break all the lines into parts hooked upto the columns
      /// </summary>
      private List<List<CsvFormCol>> ParseLines(List<string> lines, ObservableCollection<BaseColumnFactory> columns)
      {
         // Each non-empty line becomes one inner list: a single entry holding the whole line for
         // the special prefixes, or one entry per comma-separated field.
         var r = new List<List<CsvFormCol>>();
         // Keys are the column paths with square brackets removed, compared case-insensitively, so
         // "[Name]" and "name" match; Dictionary.Add throws if two columns reduce to the same key.
         var cList = new Dictionary<string, BaseColumnFactory>(StringComparer.CurrentCultureIgnoreCase);
         foreach (var c in columns)
         {
            cList.Add(Strings.Replace(Strings.Replace(c.Path, "[", "", 1, -1, Microsoft.VisualBasic.CompareMethod.Binary), "]", "", 1, -1, Microsoft.VisualBasic.CompareMethod.Binary), c);
         }

         foreach (string sLine in lines)
         {
            // Only leading whitespace is stripped; blank lines are dropped and produce no row.
            var sLine2 = Trim(sLine);
            if (Operators.CompareString(sLine2, string.Empty, false) != 0)
            {
               var line = new List<CsvFormCol>();
               r.Add(line);
               switch (sLine2[0])
               {
                  case '#':
                  case '-':
                  case '_':
                  case '{':
                     {
                        var d = new CsvFormCol() { Original = sLine2 };
                        line.Add(d);
                        break;
                     }
                  default:
                     {
                        // Commas split the fields, so a field spec cannot contain one. Each field
                        // is Name, Name=width or Name=width;heading.
                        var aCols = Strings.Split(sLine2, ",");
                        int loopTo = Information.UBound(aCols);
                        for (int i = 0; i <= loopTo; i++)
                        {
                           string sCol = aCols[i];
                           sCol = Trim(sCol);
                           // Only the first two pieces around '=' are used.
                           var aInfor = Strings.Split(sCol, "=");
                           string infor = Strings.Replace(Strings.Replace(aInfor[0], "]", "", 1, -1, Microsoft.VisualBasic.CompareMethod.Binary), "[", "", 1, -1, Microsoft.VisualBasic.CompareMethod.Binary);
                           double width = 0.0;
                           bool isStar = false;
                           bool isAuto = false;
                           string changeHeading = null;
                           if (aInfor.Length > 1)
                           {

                              var aInfor2 = Strings.Split(aInfor[1], ";");
                              if (aInfor2.Length > 1)
                              {
                                 changeHeading = aInfor2[1];
                              }

                              if (aInfor2[0].Length > 0)
                              {
                                 // "A" in any case means auto. Otherwise a trailing '*' marks a
                                 // star width and is cut off, and a numeric remainder becomes the
                                 // width, so "2*" gives star 2 and "150" gives 150 pixels; a
                                 // non-numeric remainder leaves the width at 0.
                                 isAuto = string.Compare(aInfor2[0], "A", true) == 0;
                                 if (isAuto == false)
                                 {
                                    isStar = Operators.CompareString(Strings.Right(aInfor2[0], 1), "*", false) == 0;
                                    if (isStar == true)
                                    {
                                       aInfor2[0] = Strings.Left(aInfor2[0], Strings.Len(aInfor2[0]) - 1);
                                    }

                                    if (Versioned.IsNumeric(aInfor2[0]))
                                    {
                                       width = Conversions.ToDouble(aInfor2[0]);
                                    }
                                 }
                              }
                              else
                              {
                                 // "Name=" or "Name=;Label", with nothing before the semicolon,
                                 // means one star.
                                 isStar = true;
                                 width = 1;
                              }
                           }
                           else
                           {
                              // A bare name means one star.
                              isStar = true;
                              width = 1;
                           }

                           // A field whose name matches no column keeps a null Column; MakeForm
                           // skips it, or, if it is the first field, drops its row.
                           var d = new CsvFormCol() { Column = cList.ContainsKey(infor) ? cList[infor] : null, Width = width, IsStar = isStar, IsAuto = isAuto, Original = Trim(sCol) };
                           // The heading override is written onto the shared factory, so it also
                           // changes that column's Header wherever else the factory is used.
                           if (changeHeading != null & d.Column != null)
                           {
                              d.Column.Header = changeHeading;
                           }

                           line.Add(d);
                        }

                        break;
                     }
               }
            }
         }

         return r;
      }

      /// <summary>
      /// remove leading spaces
      /// </summary>
      private string Trim(string value)
      {
         int i;
         // Walks forward until it finds a character above code 32, skipping spaces, tabs and
         // control characters; i is a 1-based start position for Mid. An all-whitespace string
         // gives i = Length + 1, and Mid returns an empty string; a null value throws on Length.
         for (i = 1; i <= value.Length; i++) // strip leading spaces
         {
            if (value[i - 1] > 32)
            {
               break;
            }
         }

         return Strings.Mid(value, i);
      }

   }
}
