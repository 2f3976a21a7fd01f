/*
 * Exposes one DataRow to a form as named columns. Names and types come from the row's table
 * schema, and values are read and written through the row indexer. The name list is cached and
 * rebuilt lazily, and assigning a different row empties the cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    public class ManageDataRowColumns : IManageColumns
    {
        private List<string> _columnNames;

        private DataRow _dataContext;

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                // Unwrapping a DataRowView lets rows from a grid be passed in directly. Null is
                // accepted and clears the context.
                if (value is DataRowView)
                {
                    value = ((DataRowView)value).Row;
                }
                if (value != null & value is not DataRow)
                {
                    throw new InvalidCastException("Must be DataRow or DataRowView");
                }

                if (!ReferenceEquals(_dataContext, value))
                {
                    _dataContext = (DataRow)value;
                    _columnNames.Clear();
                }
            }
        }

        public List<string> ColumnNames
        {
            get
            {
                if (_dataContext is null)
                {
                    return _columnNames;
                }

                // A table with no columns leaves the list empty, so the schema is read again on
                // every call.
                if (_columnNames.Count == 0)
                {
                    foreach (DataColumn column in _dataContext.Table.Columns)
                    {
                        _columnNames.Add(column.ColumnName);
                    }
                }
                return _columnNames;
            }
        }

        public ManageDataRowColumns()
        {
            _columnNames = new List<string>();
            _dataContext = null;
        }

        public object this[string columName]
        {
            get { return _dataContext is null ? null : _dataContext[columName]; }
            set
            {
                if (_dataContext is not null)
                {
                    _dataContext[columName] = value;
                }
            }
        }

        /// <summary>
        /// Requires a DataContext. The declared DataType is returned, so a DBNull cell still
        /// reports its column's type, for example Int32.
        /// </summary>
        public Type get_Type(string columnName)
        {
            return _dataContext.Table.Columns[columnName].DataType;
        }
    }
}
