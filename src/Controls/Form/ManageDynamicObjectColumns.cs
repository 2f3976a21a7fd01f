/*
 * Presents a DynamicObject to a form as columns. Column names are those the object reports through
 * its dynamic meta object, cached until another object is assigned. Values are read and written by
 * name through mSupport, and a column's type is taken from its current value.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    public class ManageDynamicObjectColumns : IManageColumns
    {
        private List<string> _columnNames;

        private DynamicObject _dataContext;

        public object DataContext
        {
            get { return _dataContext; }
            set
            {

                // Null is allowed and detaches the object, which leaves ColumnNames empty.
                if (value is not null & value is not DynamicObject)
                {
                    throw new InvalidCastException("Must be DynamicObject");
                }

                if (!ReferenceEquals(value, _dataContext))
                {
                    _dataContext = (DynamicObject)value;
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
                    DynamicObject dyn = _dataContext;
                    // DynamicObject's meta object forwards to the object's GetDynamicMemberNames,
                    // whose default yields nothing. A subclass that does not override it therefore
                    // shows no columns and is queried again on every read.
                    var names = ((IDynamicMetaObjectProvider)dyn).GetMetaObject(Expression.Constant(dyn)).GetDynamicMemberNames();
                    _columnNames.AddRange(names);
                }
                return _columnNames;
            }
        }

        public ManageDynamicObjectColumns()
        {
            _columnNames = new List<string>();
            
        }

        public object this[string columnName]
        {
            get { return _dataContext is null ? null : mSupport.GetDynamicMember(_dataContext, columnName); }
            set
            {
                if (_dataContext is not null)
                {
                    mSupport.SetDynamicMember(_dataContext, columnName, value);
                }
            }
        }

        /// <summary>
        /// Reads the member's current value: 3.5 gives Double, and null gives String.
        /// </summary>
        public Type get_Type(string columnName)
        {
            var value = mSupport.GetDynamicMember(_dataContext, columnName);
            if (value is not null)
            {
                return (value.GetType());
            }
            else
            {
                return (typeof(string));
            }
        }

    }
}
