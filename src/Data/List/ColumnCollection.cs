/*
 * Keeps a DataList's columns in order, together with a case-insensitive dictionary from name to
 * position. Add, Delete and Clear each update both structures in step and then raise
 * ColumnCountChanged, which DataList forwards to its rows. Name lookups either return -1 (indexer)
 * or throw (get_Item), so callers choose how a missing name is handled.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic.CompilerServices;
namespace Melriria.WPF.Data.List
{
	public class ColumnCollection
	{

		public delegate void ColumnCountChangedEventHandler();
		private Dictionary<string, int> _index;

		private List<Column> _columns;

		private DataList _parent;

		private ColumnCountChangedEventHandler ColumnCountChangedEvent;
		public ColumnCollection(DataList parent)
		{
			// Because names are case-insensitive, adding "NAME" after "Name" throws as a
			// duplicate.
			_index = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);
			_columns = new List<Column>();
			if (parent is null)
			{
				throw new InvalidCastException("parent can not be nothing");
			}

			_parent = parent;
		}

		/// <summary>
		/// The CLR name of this indexer is "Index". An unknown name gives -1 rather than an
		/// exception.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Index")]
		public int this[string name]
		{
			get
			{
				int index;
				if (_index.ContainsKey(name))
				{
					index = _index[name];
				}
				else
				{
					index = -1;
				}

				return index;
			}
		}

		public Column Add(string name, string header = "", Type type = default, int width = 0, bool isRequired = false)
		{
			// The duplicate check runs before the empty-name check. A null name makes ContainsKey
			// throw.
			if (_index.ContainsKey(name))
			{
				throw new System.Data.InvalidConstraintException($"column({name}) already exists");
			}

			if (Operators.CompareString(name, string.Empty, false) == 0)
			{
				throw new System.Data.InvalidConstraintException("name is required");
			}

			Column temp;

			temp = new Column(_parent, name, header, type, width, isRequired);
			// The position is recorded as the count before the add, which equals the new column's
			// place in the list.
			_index.Add(name, _columns.Count);
			_columns.Add(temp);
			ColumnCountChangedEvent?.Invoke();
			return temp;
		}

		public Column Add(string name, object defaultValue, string header = "", Type type = default, int width = 0, bool isRequired = false)
		{
			if (_index.ContainsKey(name))
			{
				throw new System.Data.InvalidConstraintException($"column({name}) already exists");
			}

			if (Operators.CompareString(name, string.Empty, false) == 0)
			{
				throw new System.Data.InvalidConstraintException("name is required");
			}

			Column temp;

			temp = new Column(_parent, name, defaultValue, header, type, width, isRequired);
			_index.Add(name, _columns.Count);
			_columns.Add(temp);
			ColumnCountChangedEvent?.Invoke();
			return temp;
		}

		/// <summary>
		/// The event fires once, after all names are added. If a name fails partway, the earlier
		/// names stay added and no event is raised.
		/// </summary>
		public void Add(IEnumerable<string> names)
		{
			foreach (string name in names)
			{
				if (_index.ContainsKey(name))
				{
					throw new System.Data.InvalidConstraintException($"column({name}) already exists");
				}

				if (Operators.CompareString(name, string.Empty, false) == 0)
				{
					throw new System.Data.InvalidConstraintException("name is required");
				}

				var temp = new Column(_parent, name);
				_index.Add(name, _columns.Count);
				_columns.Add(temp);
			}

			ColumnCountChangedEvent?.Invoke();
		}

		public void Delete(int index)
		{
			if (index < 0)
			{
				throw new IndexOutOfRangeException($"column({index}) < 0");
			}

			if (index >= _columns.Count)
			{
				throw new IndexOutOfRangeException($"column({index}) >= count({_columns.Count})");
			}

			// After removal, every position above the deleted one shifts down by one. For example,
			// with A, B and C at 0, 1 and 2, Delete(1) leaves A at 0 and C at 1. The keys are
			// copied first so values can change while looping.
			_index.Remove(_columns[index].Name);
			_columns.RemoveAt(index);
			foreach (string key in new List<string>(_index.Keys))
			{
				if (_index[key] > index)
				{
					_index[key] -= 1;
				}
			}

			ColumnCountChangedEvent?.Invoke();
		}

		public int Count
		{
			get
			{
				return _columns.Count;
			}
		}

		public IEnumerable<string> Names
		{
			get
			{
				// Names come from the dictionary, so their order is not guaranteed to match column
				// positions.
				return _index.Keys;
			}
		}

		public Column get_Item(int index)
		{
			if (index < 0)
			{
				throw new IndexOutOfRangeException($"column({index}) < 0");
			}

			if (index >= _columns.Count)
			{
				throw new IndexOutOfRangeException($"column({index}) >= count({_columns.Count})");
			}

			return _columns[index];
		}

		public Column get_Item(string name)
		{
			int index = -1;
			if (_index.ContainsKey(name))
			{
				index = _index[name];
			}

			// Unlike the indexer, a missing name throws here.
			if (index < 0 || index >= _columns.Count)
			{
				throw new System.Data.InvalidConstraintException($"column({name}) does not exist");
			}

			return get_Item(index);
		}

		public Column[] Columns
		{
			get
			{
				// Returns a copy, so changing the array does not change the collection.
				return _columns.ToArray();
			}
		}

		public void Clear()
		{
			for (int i = 0, loopTo = _columns.Count - 1; i <= loopTo; i++)
			{
				// Each column is disposed, so Column objects still held elsewhere lose their
				// parent and name.
				_columns[i].Dispose();
				_columns[i] = null;
			}

			_columns.Clear();
			_index.Clear();
			ColumnCountChangedEvent?.Invoke();
		}
		public event ColumnCountChangedEventHandler ColumnCountChanged
		{
			add
			{
				ColumnCountChangedEvent += value;
			}

			remove
			{
				ColumnCountChangedEvent -= value;
			}
		}
	}
}
