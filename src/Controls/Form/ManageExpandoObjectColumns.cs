/*
 * Presents an ExpandoObject to a form as columns by treating it as a string-to-object dictionary.
 * _dict refers to the same object as _dataContext, since the DataContext setter sets both
 * together, and every member reads through _dict. Column names are cached on first read and
 * cleared when another object is assigned.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Runtime.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    public class ManageExpandoObjectColumns : IManageColumns
    {
        private List<string> _columnNames;

        private ExpandoObject _dataContext;
        private IDictionary<string, object> _dict;

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                if (value is not null & value is not ExpandoObject)
                {
                    throw new InvalidCastException("Must be ExpandoObject");
                }
                if (!ReferenceEquals(value, _dataContext))
                {
                    _dataContext = (ExpandoObject)value;
                    // ExpandoObject implements IDictionary<string, object>, so this is the same
                    // object viewed through that interface; a null value makes _dict null too.
                    _dict = _dataContext;
                    _columnNames.Clear();
                }
            }
        }

        public List<string> ColumnNames
        {
            get
            {
                if (_dict is null)
                {
                    return _columnNames;
                }

                if (_columnNames.Count == 0)
                {
                    _columnNames.AddRange(_dict.Keys);
                }
                return _columnNames;
            }
        }
        public ManageExpandoObjectColumns()
        {
            _columnNames = new List<string>();

        }

        public object this[string columnName]
        {
            get { return _dict is null? null : _dict[columnName]; }
            set
            {
                // For example, with names [A, B] already read, setting C adds it to the object,
                // but ColumnNames still returns [A, B] until another object is assigned.
                if (_dict is not null)
                {
                    if (_dict.ContainsKey(columnName))
                    {
                        _dict[columnName] = value;
                    }
                    else
                    {
                        _dict.Add(columnName, value);
                    }

                }
            }
        }

        /// <summary>
        /// Needs a DataContext. A missing or null member reports String; otherwise the value's
        /// runtime type is returned.
        /// </summary>
        public Type get_Type(string columnName)
        {
            if (_dict.ContainsKey(columnName) && _dict[columnName] is not null)
            {
                return _dict[columnName].GetType();
            }
            else
            {
                return (typeof(string));
            }
        }

    }
}
