/*
 * Adapts a Data.List Row as the form's data source. Column names come from the owning list's
 * columns, and values are read and written as the row's current values.
 */
using Melriria.WPF.Data.List;
using System;
using System.Collections.Generic;

namespace Melriria.WPF.Controls.Form
{
	public partial class ManageDataListRowColumns : IManageColumns
	{
		private List<string> _columnNames;
		private Row _dataContext;
		public ManageDataListRowColumns()
		{
			List<string> list = new List<string>();
			_columnNames = list;
		}

		public object DataContext
		{
			get =>  _dataContext;

			set
			{
				// Only a Row or null is accepted. Switching to a different row clears the cached
				// names.
				if ((value != null && !(value is Row))) {
					throw new InvalidCastException("Must be Data.List.Row");
				}
				if ((value != _dataContext)) {
					_dataContext = ((Row)value);
					_columnNames.Clear();
				}
			}
		}

		public List<string> ColumnNames
		{
			get
			{
				if (_dataContext == null)
				{
					return _columnNames;
				}
				if (_columnNames.Count == 0)
				{
					// Filled on the first read after the context changes, in the owning list's
					// column order.
					_columnNames.AddRange(_dataContext.OwnerList.Columns.Names);
				}
				return _columnNames;
			}
		}

		public object this[string columName]
		{
			get =>(_dataContext == null ? null : _dataContext.get_CurrentValue(columName));

			set
			{ if ((_dataContext != null))
					{
						_dataContext.set_CurrentValue(columName, value);
					} }
		}

		/// <summary>
		/// Requires a non-null DataContext, and the type comes from the owning list's column
		/// definition.
		/// </summary>
		public Type get_Type(string columnName) => _dataContext.OwnerList.Columns.get_Item(columnName).Type;
	}
}
