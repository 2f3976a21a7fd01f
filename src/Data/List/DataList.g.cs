using Melriria.WPF.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System.Threading;


namespace Melriria.WPF.Data.List {
	/// <summary>
	///  our "Row", which implements some nice tricks
	/// a) dynamic, so you can bind and use Object.Name to get the item
	/// b) commit/rollback, so you can do IEditableObject, works for En#Abling
	/// c) original, in case you wanna see wtf it was from the get-go
	/// d) IsNew is a codegear specific thing, so you know if its a new record .. and so we know what todo 
	/// 
	/// Simple way to get data w/o writing a lot of code and structs.   It works, its not great, 
	/// and its probably not going to stay like this
	/// 
	/// </summary>
	public partial class Row : DynamicObject,IDisposable,INotifyPropertyChanged,IEditableObject 
	{
		private DataList _parent;
		private object[] _values;
		private Dictionary<int, object> _original = new Dictionary<int, object>();
		private bool disposedValue;
		private PropertyChangedEventHandler PropertyChangedEvent;

		/// <summary>
		/// My parent list, each row needs this, mostly for the Columns so it knows who its columns are
		/// and how to find them by name
		/// </summary>
		/// <param name="parent"></param> 
		public Row(DataList parent)
		{
			if (parent == null) {
				throw new InvalidConstraintException("parent is required");
            }
            _parent = parent;
			var cnt = _parent.Columns.Count;
			_values = new object[cnt];

			// we should populate all columns w/ the DefaultValue
			// from the containing list
            for (var i = 0; i <= cnt - 1; i += 1) {
                _values[i] = _parent.Columns.get_Item(i).DefaultValue();
            }
            IsNew = true;
		}
		/// <summary>
		/// My parent list, each row needs this, mostly for the Columns so it knows who its columns are
		/// and how to find them by name.   Also initializes them immediately w/ the values 
		/// from the IEnumerabe,   
		/// If there were too many values, it ignores them
		/// if there were not enough, it uses the values DefaultValue
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="values"></param>
		public Row(DataList parent, IEnumerable values)
		{
			_parent = parent;
            var colCnt = parent.Columns.Count;
            var valCnt = -1;
            _values = new object[colCnt];
            foreach (var o in values) {
                valCnt += 1;
                if (valCnt >= colCnt) {
                    break;
                }
                _values[valCnt] = o;
            }
			// in case they gave us less columns than we have, 
			//  initialize the remaining values w/ the value of DefaultValue
            valCnt += 1;
            for (var i = valCnt; i <= colCnt - 1; i += 1) {
                _values[i] = _parent.Columns.get_Item(i).DefaultValue();
            }

        }

		/// <summary>
		/// my parent list, each row needs this, mostly for the Columns so it knows who its columns are
		/// and how to find them by name.   Also initializes them immediately w/ the values from the
		/// Row, the row's validity is assumed.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="values"></param>
		public Row(DataList parent, IDataReader values)
		{
			_parent = parent;
			var colCnt = parent.Columns.Count;
			var valCnt = values.FieldCount-1;
            _values = new object[colCnt];
            values.GetValues(_values);
            for (var i = 0; i <= valCnt && i < _values.Length; i += 1) {
				// convert database nulls to the C# equivelent, a null
				// feel free to do this again in your Row class based on the
				// types of your columns
				if (_values[i] == System.DBNull.Value) {
					_values[i] = null;
                }
            }

			// finally if the row's length if we don't have enough, 
			// use the column's DefaultValue
            for (var i = valCnt + 1; i <= colCnt - 1; i += 1) {
                _values[i] = _parent.Columns.get_Item(i).DefaultValue();
            }
        }

		#region IDisposable
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue && disposing) {
				// Free the state.
                _parent = null;
                _values = null;
                _original.Clear();
                _original = null;
            }
            disposedValue = true;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
        }
		#endregion

		public event PropertyChangedEventHandler PropertyChanged
		{
			add {
				PropertyChangedEventHandler current = PropertyChangedEvent;
				PropertyChangedEventHandler previous;
				do {
					previous = current;
					var combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref PropertyChangedEvent, combined, previous);
				} while (current != previous);
			}
			remove {
				PropertyChangedEventHandler current = PropertyChangedEvent;
				PropertyChangedEventHandler previous;
				do {
					previous = current;
					var reduced = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref PropertyChangedEvent, reduced, previous);
				} while (current != previous);
			}
		}

		#region IEditableObject

		public void BeginEdit()
		{
			// not doing anything here at this time
		}

		public void CancelEdit()
		{
			// this will undo all changes since the initial create or Commit/EndEdit
			this.Rollback();
		}

		public void EndEdit()
		{
			// not doing anything here at this time
		}
		#endregion

		#region " Accessors By Index or name "

		/// <summary>
		/// So you can new up a row, and go value = Row[3] to pull the
		/// fourth value, but pull the original value, before any possible editing
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		[IndexerName("OriginalValue")]
		public object this[int index] {
			get {
				if ((_original.ContainsKey(index))) {
					return _original[index];
				} else if (index <0) {
					throw new IndexOutOfRangeException(string.Format("column({0}<0", index));
				} else if (index >= System.Linq.Enumerable.Count(_values)) {
					throw new IndexOutOfRangeException(string.Format("column({0}) >= count({1})", index, System.Linq.Enumerable.Count(_values)));
				} else {
					return _values[index];
				}
			}
		}
		/// <summary>
		/// So you can new up a row, and go value = Row['longColumnname'] to pull the
		/// original value of the column that you named given its string name
		/// </summary>
		[IndexerName("OriginalValue")]
		public object this[string name] {
			get {
				var col = _parent.Columns[name];
				if ((col < 0 | col >= System.Linq.Enumerable.Count(_values))) {
					throw new InvalidConstraintException(string.Format("{0} is not a column", name));
				}
				return this[col];
			}
		}

		/// <summary>
		/// Get the index'th value, as it is right now in this row, it could have been
		/// modified
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		[SpecialName]
		public object get_CurrentValue(int index)
		{
			return _values[index];
		}

        [SpecialName]
		public void set_CurrentValue(int index, object value)
		{
			if (index < 0) {
				throw new IndexOutOfRangeException(string.Format("column({0}<0", index));
			} else if (index >= System.Linq.Enumerable.Count(_values)) {
				throw new IndexOutOfRangeException(string.Format("column({0}) >= count({1})", index, System.Linq.Enumerable.Count(_values)));
            }
			if (((value != null) | (_values[index] != null))) {
  				// the original value, before any editing
				var obj = this[index];
				var previous = _values[index];
				var same = IsSame(value,obj);
                var changed = ! IsSame(value,previous);
                if (changed) {
					// will be Committed , so we want it now
					
                    _values[index] = value;
                }
                if (same) {
					// it's now the same, so its no-longer changed... UNLESS it was SAME and _ORIGINAL HAD THE ORIGINAL IN IT
					// inidicating that it was unchanged
                    if (_original.ContainsKey(index)) {
						// cleanup on isle 3
                        _original.Remove(index);


						// nothing is different now... O rly, ya rly, then notify the manager
						if (_original.Count == 0) {
							_parent.Rows.TrackChange(this, false);
						}
					}
                } else if (!_original.ContainsKey(index)) {
                    _original.Add(index, previous);
                    _parent.Rows.TrackChange(this, true);
                }
				// finally... if its the same, changes aren't commit until we Commit, 
				// so we don't Notify, but .. if they are not the same
				//so that WPF knows to update, for this we NEED The INotifyChanged Row class
				// s its the same object over and over
				if (changed) {
					PropertyChangedEventHandler evt = PropertyChangedEvent;
					if (evt != null) {
						evt(this,new PropertyChangedEventArgs(_parent.Columns.get_Item(index).Name));
					}
				}
            }
		}

        /// <summary>
		/// Get the index'th value, as it is right now in this row, it could have been
		/// modified
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
        [SpecialName]
		public object get_CurrentValue(string name)
		{
			if (string.IsNullOrEmpty(name)) {
				return null;
            }

            var index = _parent.Columns[name];
			if ((index < 0 | index >= System.Linq.Enumerable.Count(_values))) {
				throw new InvalidConstraintException(string.Format("{0} is not a column", name));
            }

            return get_CurrentValue(index);
		}

		/// <summary>
		/// Sets the index'th var, throws if getting it would throw
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
        [SpecialName]
		public void set_CurrentValue(string name, object value)
		{
			var index = _parent.Columns[name];
            if (index < 0 | index >= System.Linq.Enumerable.Count(_values))
            {
				throw new InvalidConstraintException(string.Format("{0} is not a column",name));
            }

            set_CurrentValue(index, value);

        }

		/// <summary>
		/// Invisible name for something I need, because I need to code it, but don't need it to display
		/// </summary>
		public IEnumerable<string> ColumnNames 
		{
			get {
				return _parent.Columns.Names;
			}
		}
#endregion

		/// <summary>
		/// Commits the row, you to commit/rollback using "Edit"  
		/// this is explicit, so don't expect the DirtyRows to appear, unless you do 
		/// Edit each row and Commit it individually
		/// 
		/// </summary>
		public void Commit()
		{
            if (_original.Count != 0) {
                _parent.Rows.TrackChange(this, false);
            }
            _original.Clear();
			IsNew = false;
		}

		/// <summary>
		/// Rolls back the row, you to commit/rollback using "Edit"  
		/// this is explicit, so don't expect the DirtyRows to appear, unless you do 
		/// Edit each row and Rollback it individually
		/// 
		/// </summary>
		public void Rollback()
		{
            if (_original.Count != 0) {
                _parent.Rows.TrackChange(this, false);
            }

            foreach (var i in _original.Keys) {
                _values[i] = _original[i];
                PropertyChangedEventHandler evt = PropertyChangedEvent;
                if (evt != null) {
                    evt(this, new PropertyChangedEventArgs(_parent.Columns.get_Item(i).Name));
                }
            }

            _original.Clear();
		}


		private bool IsSame(object a, object b)
		{
			if (a == null & b == null) {
				return true;
            } else if (a != null) {
				return a.Equals(b);
            }
			return false;
		}
		private object GetValue(List<object> list, int col)
		{
			if (list == null) {
				return null;
			} else if (col < 0 | col >= list.Count) {
				return null;
			}
			return list[col];
		}
	}
}
