/*
 * Exposes the public properties of any object as form columns through reflection. ColumnNames
 * lists the properties that can be both read and written. When the form's column maker implements
 * IMapColumns, only property types in its mapper are listed. The list is cached until a different
 * DataContext object is assigned. The indexer reads and writes values by property name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Melriria.WPF.Controls.Form
{
	public class ManageClassColumns : IManageColumns
	{
		private List<string> _columnNames;
		private object _dataContext;
		private ItemForm _Form;

		public ManageClassColumns()
		{
			this._columnNames = new List<string>();
			this._dataContext = null;
		}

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

		public object DataContext
		{
			get =>_dataContext;

			set
			{
				// This is a reference comparison: assigning the same object keeps the cached
				// names, and any other object clears them.
				if ((_dataContext != value)) {
					_dataContext = value;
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
					PropertyInfo[] properties = _dataContext.GetType().GetProperties();
					checked
					{
						for (int i = 0; i < properties.Length; i++)
						{
							PropertyInfo propertyInfo = properties[i];
							bool mapped = true;
							// Form must be set before names are read for a non-null context.
							// Properties whose type has no mapper entry are skipped.
							if (this.Form.ColumnMaker is IMapColumns && !((IMapColumns)this.Form.ColumnMaker).ColumnMapper.ContainsKey(propertyInfo.PropertyType))
							{
								mapped = false;
							}
							if (mapped && propertyInfo.CanRead && propertyInfo.CanWrite)
							{
								_columnNames.Add(propertyInfo.Name);
							}
						}
					}
				}
				return _columnNames;
			}
		}

		public object this[string columnName]
		{
			// Property lookup by name is case-sensitive. A name with no public property makes
			// GetProperty return null, so the access throws.
			get =>(_dataContext == null ? null : _dataContext.GetType().GetProperty(columnName).GetValue(_dataContext));

			set
			{
				if ((_dataContext != null)) {
					_dataContext.GetType().GetProperty(columnName).SetValue(_dataContext, value);
				}
			}
		}

		/// <summary>
		/// Requires a non-null DataContext and an existing property name.
		/// </summary>
		public Type get_Type(string columnName) => _dataContext.GetType().GetProperty(columnName).PropertyType;
	}
}
