/*
 * Builds form columns from the comma-separated FieldList, in the order that list gives. The
 * constructor fills a type-to-factory table from mGlobal.Defaults. Callers may add per-name
 * overrides through ColumnMapperExceptions. For each listed entry that names a real column, Create
 * picks a factory by column name first, then by the column's exact type, then falls back to the
 * string factory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form;

public class MakeCsvColumns : IMakeColumns, IMapColumns
{
  /// <summary>
  /// Keyed by exact Type, so a column whose type derives from a listed one, such as a concrete
  /// brush, does not hit the Brush entry and ends in the string fallback.
  /// </summary>
  private Dictionary<Type, CreateControl> _columnMapper;

  /// <summary>
  /// Name-keyed overrides, compared case-insensitively, that win over the type table; the
  /// constructor leaves it empty.
  /// </summary>
  private Dictionary<string, CreateControl> _columnMapperExceptions;

  public Dictionary<Type, CreateControl> ColumnMapper => _columnMapper;

  public Dictionary<string, CreateControl> ColumnMapperExceptions => _columnMapperExceptions;

  /// <summary>
  /// Entries are separated by commas; each is either a column name or "label = column", and square
  /// brackets in the column part are ignored; starts empty.
  /// </summary>
  public string FieldList { get; set; }

  public MakeCsvColumns()
  {
    _columnMapper = new Dictionary<Type, CreateControl>();
    _columnMapperExceptions = new Dictionary<string, CreateControl>(StringComparer.CurrentCultureIgnoreCase);
    FieldList = string.Empty;
    // Every value is read from mGlobal.Defaults and cast to CreateControl, so each key used here
    // must hold a delegate of that type when the object is built.
    _columnMapper.Add(typeof(System.Windows.Media.Color), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Color"]);
    _columnMapper.Add(typeof(System.Windows.CornerRadius), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.CornerRadius"]);
    _columnMapper.Add(typeof(System.Windows.GridLength), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.GridLength"]);
    _columnMapper.Add(typeof(System.Windows.HorizontalAlignment), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.HorizontalAlignment"]);
    _columnMapper.Add(typeof(System.Windows.Media.Brush), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Brush"]);
    _columnMapper.Add(typeof(System.Windows.FrameworkElement), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.StringTitle"]);
    _columnMapper.Add(typeof(System.Windows.Thickness), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Thickness"]);
    _columnMapper.Add(typeof(int), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Integer"]);
    _columnMapper.Add(typeof(long), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Long"]);
    _columnMapper.Add(typeof(float), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Single"]);
    _columnMapper.Add(typeof(double), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Double"]);
    _columnMapper.Add(typeof(decimal), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Decimal"]);
    _columnMapper.Add(typeof(DateTime), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Date"]);
    _columnMapper.Add(typeof(bool), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Boolean"]);
    _columnMapper.Add(typeof(string), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.String"]);
    _columnMapper.Add(typeof(byte), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Byte"]);
    _columnMapper.Add(typeof(ushort), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.UShort"]);
    _columnMapper.Add(typeof(uint), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.UInteger"]);
    _columnMapper.Add(typeof(ulong), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.ULong"]);
    // Nullable types are distinct Type objects and need their own entries; an int? column would
    // not match the int key.
    _columnMapper.Add(typeof(int?), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Integer?"]);
    _columnMapper.Add(typeof(long?), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Long?"]);
    _columnMapper.Add(typeof(float?), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Single?"]);
    _columnMapper.Add(typeof(double?), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Double?"]);
    _columnMapper.Add(typeof(decimal?), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Decimal?"]);
    _columnMapper.Add(typeof(DateTime?), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Date?"]);
    _columnMapper.Add(typeof(bool?), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Boolean?"]);
    _columnMapper.Add(typeof(byte?), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.Byte?"]);
    _columnMapper.Add(typeof(ushort?), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.UShort?"]);
    _columnMapper.Add(typeof(uint?), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.UInteger?"]);
    _columnMapper.Add(typeof(ulong?), (CreateControl)mGlobal.Defaults["Form.CsvMakeColumns.ULong?"]);
  }

  public void Create(ItemForm @base, ObservableCollection<BaseColumnFactory> columns)
  {
    object dataContext = @base.DataContext;
    columns.Clear();
    // An empty FieldList splits into a single empty entry, which the non-empty check below
    // rejects, so no columns are produced.
    string[] fields = Strings.Split(FieldList, ",", -1, CompareMethod.Binary);
    HashSet<string> columnNames = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
    foreach (string item in @base.ColumnNames)
    {
      columnNames.Add(item);
    }
    int index = 0;
    while (index < fields.Length)
    {
      string field = Strings.Trim(fields[index]);
      string fn = field;
      string n = field;
      // Only the first two pieces are used: for " Title = [Name] " fn becomes "Title" and n
      // becomes "[Name]", later "Name"; without "=" both keep the trimmed entry.
      string[] parts = Strings.Split(field, "=", -1, CompareMethod.Binary);
      if (parts.Length > 1)
      {
        fn = Strings.Trim(parts[0]);
        n = Strings.Trim(parts[1]);
      }
      if (Strings.InStr(n, "[", CompareMethod.Binary) > 0 || Strings.InStr(n, "]", CompareMethod.Binary) > 0)
      {
        // Every bracket is removed, not just a surrounding pair, so "A[1]" becomes "A1".
        n = Strings.Replace(Strings.Replace(n, "[", string.Empty), "]", string.Empty);
      }
      // Entries that are empty or name no column of the form are skipped silently; a name listed
      // twice yields two columns.
      if (Operators.CompareString(n, string.Empty, false) != 0 && columnNames.Contains(n))
      {
        object type = @base.get_Type(n);
        if (_columnMapperExceptions.ContainsKey(n))
        {
          columns.Add((BaseColumnFactory)_columnMapperExceptions[n](dataContext, fn, n));
        }
        else if (_columnMapper.ContainsKey((Type)type))
        {
          columns.Add((BaseColumnFactory)_columnMapper[(Type)type](dataContext, fn, n));
        }
        else
        {
          // Types with no entry get the string factory, which the constructor always registers.
          columns.Add((BaseColumnFactory)_columnMapper[typeof(string)](dataContext, fn, n));
        }
      }
      checked { index++; }
    }
  }
}
