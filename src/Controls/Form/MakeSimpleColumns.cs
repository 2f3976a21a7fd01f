/*
 * Builds one form column for every name in the form's ColumnNames, in that order, using the column
 * name as both the label and the field passed to each factory. The constructor fills a
 * type-to-factory table from mGlobal.Defaults, and callers may register per-name overrides through
 * ColumnMapperExceptions. Create picks a factory for each column by name override first, then by
 * exact type, then falls back to the string factory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace Melriria.WPF.Controls.Form;

public class MakeSimpleColumns : IMakeColumns, IMapColumns
{
	/// <summary>
	/// Keyed by exact Type: a column whose type derives from a listed one, such as a concrete
	/// brush, does not match and gets the string factory.
	/// </summary>
	private Dictionary<Type, CreateControl> _columnMapper;

	/// <summary>
	/// Case-insensitive name overrides checked before the type table; empty until a caller adds to
	/// it through the property below.
	/// </summary>
	private Dictionary<string, CreateControl> _columnMapperExceptions;

	public Dictionary<Type, CreateControl> ColumnMapper => _columnMapper;

	public Dictionary<string, CreateControl> ColumnMapperExceptions => _columnMapperExceptions;

	public MakeSimpleColumns()
	{
		_columnMapper = new Dictionary<Type, CreateControl>();
		_columnMapperExceptions = new Dictionary<string, CreateControl>(StringComparer.CurrentCultureIgnoreCase);
		// Each default is cast to CreateControl, so every key used must hold such a delegate;
		// nullable types are separate keys from their plain counterparts.
		_columnMapper.Add(typeof(System.Windows.Media.Color), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Color"]);
		_columnMapper.Add(typeof(System.Windows.CornerRadius), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.CornerRadius"]);
		_columnMapper.Add(typeof(System.Windows.GridLength), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.GridLength"]);
		_columnMapper.Add(typeof(System.Windows.HorizontalAlignment), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.HorizontalAlignment"]);
		_columnMapper.Add(typeof(System.Windows.Media.Brush), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Brush"]);
		_columnMapper.Add(typeof(System.Windows.FrameworkElement), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.StringTitle"]);
		_columnMapper.Add(typeof(System.Windows.Thickness), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Thickness"]);
		_columnMapper.Add(typeof(int), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Integer"]);
		_columnMapper.Add(typeof(long), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Long"]);
		_columnMapper.Add(typeof(float), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Single"]);
		_columnMapper.Add(typeof(double), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Double"]);
		_columnMapper.Add(typeof(decimal), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Decimal"]);
		_columnMapper.Add(typeof(DateTime), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Date"]);
		_columnMapper.Add(typeof(bool), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Boolean"]);
		_columnMapper.Add(typeof(string), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.String"]);
		_columnMapper.Add(typeof(byte), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Byte"]);
		_columnMapper.Add(typeof(ushort), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.UShort"]);
		_columnMapper.Add(typeof(uint), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.UInteger"]);
		_columnMapper.Add(typeof(ulong), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.ULong"]);
		_columnMapper.Add(typeof(int?), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Integer?"]);
		_columnMapper.Add(typeof(long?), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Long?"]);
		_columnMapper.Add(typeof(float?), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Single?"]);
		_columnMapper.Add(typeof(double?), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Double?"]);
		_columnMapper.Add(typeof(decimal?), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Decimal?"]);
		_columnMapper.Add(typeof(DateTime?), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Date?"]);
		_columnMapper.Add(typeof(bool?), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Boolean?"]);
		_columnMapper.Add(typeof(byte?), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.Byte?"]);
		_columnMapper.Add(typeof(ushort?), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.UShort?"]);
		_columnMapper.Add(typeof(uint?), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.UInteger?"]);
		_columnMapper.Add(typeof(ulong?), (CreateControl)mGlobal.Defaults["Form.SimpleMakeColumns.ULong?"]);
	}

	public void Create(ItemForm @base, ObservableCollection<BaseColumnFactory> columns)
	{
		object dataContext = @base.DataContext;
		// Existing columns are removed, so repeated calls rebuild the collection instead of
		// appending to it.
		columns.Clear();
		// The loop works from a snapshot of ColumnNames taken at this point.
		List<string> names = new List<string>();
		names.AddRange(@base.ColumnNames);
		foreach (string current in names)
		{
			// A null type skips the type table and falls through to the string factory.
			object type = @base.get_Type(current);
			if (_columnMapperExceptions.ContainsKey(current))
			{
				// Both the label and field arguments are the column name itself.
				columns.Add((BaseColumnFactory)_columnMapperExceptions[current](dataContext, current, current));
			}
			else if (type != null && _columnMapper.ContainsKey((Type)type))
			{
				columns.Add((BaseColumnFactory)_columnMapper[(Type)type](dataContext, current, current));
			}
			else
			{
				// Also reached for types with no table entry; the constructor always registers the
				// string key, so this lookup has an entry.
				columns.Add((BaseColumnFactory)_columnMapper[typeof(string)](dataContext, current, current));
			}
		}
	}
}
