/*
 * Presents a non-generic IDictionary to a form as columns, with each key a column name and each
 * value its cell. The key list is cached on first read and cleared when another dictionary is
 * assigned, while the indexer and get_Type read the dictionary live. With a null context,
 * ColumnNames is empty, reads return null and writes do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    public class ManageDictionaryColumns : IManageColumns
    {
        private List<string> _columnNames;

        private IDictionary _dataContext;

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                // Null passes this check, so assigning null detaches the dictionary and empties
                // the cached names.
                if (value is not null & value is not IDictionary)
                {
                    throw new InvalidCastException("Must be IDictionary");
                }
                if (!ReferenceEquals(_dataContext, value))
                {
                    _dataContext = (IDictionary)value;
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
                
                if (_columnNames.Count == 0)
                {
                    // The keys must be strings, or the cast throws. The list is a snapshot: keys
                    // added later appear only after the context is reassigned.
                    _columnNames.AddRange(System.Linq.Enumerable.Cast<string>(_dataContext.Keys));
                }
                return _columnNames;
            }
        }

        public ManageDictionaryColumns()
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
                    // Writing a key that is absent adds it instead of replacing a value.
                    if (!_dataContext.Contains(columName))
                    {
                        _dataContext.Add(columName, value);
                    }
                    else
                    {
                        _dataContext[columName] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Infers the type from the current value: for example, 42 gives Int32, while an absent key
        /// or a null value falls back to String. A DataContext must be set.
        /// </summary>
        public Type get_Type(string columnName)
        {
            
            if (_dataContext.Contains(columnName)&& _dataContext[columnName] is not null)
            {
                return _dataContext[columnName].GetType();
            }
            else
            {
                return (typeof(string));
            }
        }

    }
}
