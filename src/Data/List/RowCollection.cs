/*
 * Keeps the rows of a DataList in a full ordered list and in a filtered list built from it, along
 * with sets of added, changed and deleted rows used to save or undo edits. _rows holds every row.
 * DoFilter rebuilds _filtered with the rows the current IncludeRow predicate accepts, and
 * _filteredIndex with each one's position in _rows, so members that take visible positions can map
 * back to the full list. Rows report edits through TrackChange and TrackAdd. SaveChanges hands the
 * parent list to ChangeHandler and then commits, while CancelChanges restores deleted rows and
 * rolls back dirty ones. Depending on SaveOnChange, saving also runs after a delete, on a value
 * change, or when the WPF current item of the filtered rows moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Data;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Data.List
{
    /// <summary>
    /// Predicate that decides whether a row appears in the filtered rows.
    /// </summary>
    public delegate bool IncludeRow(Row row);

    public partial class RowCollection : IHandleChange, IList
    {
        /// <summary>
        /// Sets up empty collections, a filter that accepts every row, on-request saving and this
        /// collection as its own change handler; a null parent throws InvalidCastException.
        /// </summary>
        public RowCollection(DataList parent)
        {
            _sync = new object();
            _rows = new List<object>();
            _filtered = new ObservableCollection<Row>();
            _filteredIndex = new List<int>();
            _dirty = new HashSet<Row>();
            _added = new HashSet<Row>();
            _deleted = new List<Row>();
            _filter = new IncludeRow(All);

            _saveOnChange = SaveChange.OnRequest;
            _changeHandler = this;

            if (parent is null)
                throw new InvalidCastException("parent can not be nothing");

            _parent = parent;
        }

        /// <summary>
        /// Clears the parent list and adds one column per reader field, using the field's name and
        /// type. It then reads each record into a row with isNew false, so loaded rows do not count
        /// as pending inserts.
        /// </summary>
        public void Fill(IDataReader rdr)
        {
            _parent.Clear();

            for (int i = 0; i <= rdr.FieldCount - 1; i++)
                _parent.Columns.Add(rdr.GetName(i), "", rdr.GetFieldType(i));

            while (rdr.Read())
                NewRow(rdr, true, false);
        }

        /// <summary>
        /// Object returned as ICollection.SyncRoot.
        /// </summary>
        private object _sync;

        private List<object> _rows;
        private ObservableCollection<Row> _filtered;
        /// <summary>
        /// Holds, for each entry in _filtered at the same position, that row's index in _rows.
        /// </summary>
        private List<int> _filteredIndex;
        /// <summary>
        /// Default collection view of _filtered, assigned by TrackRowChanging.
        /// </summary>
        private System.Windows.Data.ListCollectionView view;
        private DataList _parent;

        /// <summary>
        /// Sorts the full list with CompareRow over the given order items, then rebuilds the
        /// filtered rows so visible positions follow the new order.
        /// </summary>
        public void Sort(IEnumerable<OrderItem> sort)
        {
            var comparer = new CompareRow(_parent, sort);
            _rows.Sort(comparer);

            DoFilter();
        }

        /// <summary>
        /// Default filter that accepts every row.
        /// </summary>
        private bool All(Row Row)
        {
            return true;
        }

        private IncludeRow _filter;

        /// <summary>
        /// Setting a different predicate rebuilds the filtered rows at once; setting the same
        /// delegate does nothing, and null puts back the accept-all filter.
        /// </summary>
        public IncludeRow Filter
        {
            get
            {
                return _filter;
            }

            set
            {
                if (value is null)
                    _filter = new IncludeRow(All);
                else if (!ReferenceEquals(_filter, value))
                {
                    _filter = value;
                    DoFilter();
                }
            }
        }

        /// <summary>
        /// OnRequest saves only when SaveChanges is called. Any other value also saves after Delete
        /// and when the view's current item moves off a dirty or new row, and OnValueChange also
        /// saves whenever an existing row is marked dirty.
        /// </summary>
        public enum SaveChange
        {
            OnValueChange,
            OnColumnChange,
            OnRowChange,
            OnRequest
        }

        public SaveChange SaveOnChange
        {
            get
            {
                return _saveOnChange;
            }

            set
            {
                _saveOnChange = value;
                // Any value other than OnRequest hooks the view's CurrentChanging event; OnRequest
                // unhooks it.
                TrackRowChanging(!(value == SaveChange.OnRequest));
            }
        }

        private SaveChange _saveOnChange;

        /// <summary>
        /// Rebuilds both filtered lists from scratch by running the filter over every row in order.
        /// Example: rows A, B, C with B rejected gives filtered A, C and indexes 0, 2.
        /// </summary>
        private void DoFilter()
        {
            _filtered.Clear();
            _filteredIndex.Clear();

            for (int i = 0; i <= _rows.Count - 1; i++)
            {
                object row = _rows[i];

                if (_filter((Row)row))
                {
                    _filtered.Add((Row)row);
                    _filteredIndex.Add(i);
                }
            }
        }

        /// <summary>
        /// Receives SaveChange with the parent list when changes are saved; assigning null resets
        /// it to this collection, whose own SaveChange does nothing.
        /// </summary>
        public IHandleChange ChangeHandler
        {
            get
            {
                return _changeHandler;
            }

            set
            {
                if (value != _changeHandler && value is not null)
                    _changeHandler = value;
                else if ((value is null))
                    _changeHandler = this;
            }
        }

        private IHandleChange _changeHandler;

        /// <summary>
        /// The handler writes the changes first, then Commit clears the deleted rows, commits dirty
        /// rows and clears IsNew; if the handler throws, nothing is committed.
        /// </summary>
        public void SaveChanges()
        {
            ChangeHandler.SaveChange(_parent);
            Commit();
        }

        public void CancelChanges()
        {
            Rollback();
        }

        /// <summary>
        /// Disposes every deleted and current row and empties all lists and sets, so nothing
        /// remains to save or roll back.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i <= _deleted.Count - 1; i++)
            {
                _deleted[i].Dispose();
                _deleted[i] = null;
            }

            _deleted.Clear();

            _filtered.Clear();
            _filteredIndex.Clear();
            _dirty.Clear();
            _added.Clear();

            for (int i = 0; i <= _rows.Count - 1; i++)
            {
                ((Row)_rows[i]).Dispose();
                _rows[i] = null;
            }

            _rows.Clear();
        }

        /// <summary>
        /// Returns the live set itself, so callers see later changes.
        /// </summary>
        public HashSet<Row> Added()
        {
            return _added;
        }

        public IEnumerable<Row> Changed()
        {
            return _dirty;
        }

        public IEnumerable<Row> Deleted()
        {
            return _deleted;
        }

        /// <summary>
        /// index is a visible position. The row moves from the full list to the deleted list and
        /// leaves the added and changed sets, and each stored index at or above its full position
        /// drops by one. Example: indexes 0, 2, 3 after deleting visible index 1 (full position 2)
        /// become 0, 2.
        /// </summary>
        public void Delete(int index)
        {
            if (index < 0)
            {
                throw (new IndexOutOfRangeException(string.Format("row({0}) < 0", index)));
            }
            else if (index >= _filtered.Count)
            {
                throw (new IndexOutOfRangeException(string.Format("row({0}) >= count({1})", index, _filtered.Count)));
            }

            int i = _filteredIndex[index];
            object row = _rows[i];

            _deleted.Add((Row)row);
            _dirty.Remove((Row)row);
            _added.Remove((Row)row);

            _rows.RemoveAt(i);
            _filtered.RemoveAt(index);
            _filteredIndex.RemoveAt(index);

            for (int j = 0; j <= _filteredIndex.Count - 1; j++)
            {
                if (_filteredIndex[j] >= i)
                    _filteredIndex[j] -= 1;
            }

            // Saving here commits at once, which empties the deleted list, so the delete can no
            // longer be rolled back.
            if (SaveOnChange != SaveChange.OnRequest)
            {
                SaveChanges();
            }
        }

        /// <summary>
        /// Creates an empty row for the parent. With addRow it is appended and shown even if the
        /// filter would reject it, until the next rebuild; either way it goes into the added set.
        /// </summary>
        public Row NewRow(bool addRow = true, bool isNew = true)
        {
            var row = new Row(_parent);
            row.IsNew = isNew;

            if (addRow)
            {
                _rows.Add(row);
                _filtered.Add(row);
                _filteredIndex.Add(_rows.Count - 1);
            }

            _added.Add(row);

            return row;
        }

        /// <summary>
        /// Builds a row from the given values; unlike the parameterless overload, it does not put
        /// the row into the added set here.
        /// </summary>
        public object NewRow(IEnumerable v, bool addRow = true, bool isNew = true)
        {
            var row = new Row(_parent, v);
            row.IsNew = isNew;

            if (addRow)
            {
                _rows.Add(row);
                _filtered.Add(row);
                _filteredIndex.Add(_rows.Count - 1);
            }

            return row;
        }

        /// <summary>
        /// Builds a row from the reader's current record; Fill calls this with isNew false.
        /// </summary>
        public object NewRow(IDataReader v, bool addRow = true, bool isNew = true)
        {
            var row = new Row(_parent, v);
            row.IsNew = isNew;

            if (addRow)
            {
                _rows.Add(row);
                _filtered.Add(row);
                _filteredIndex.Add(_rows.Count - 1);
            }

            return row;
        }

        /// <summary>
        /// Accepts only rows whose owner is this parent list; the row is shown without running the
        /// filter.
        /// </summary>
        public void Add(Row row)
        {
            if (!ReferenceEquals(row.OwnerList, _parent))
                throw new InvalidCastException("row does not belong to list");

            _rows.Add(row);
            _filtered.Add(row);
            _filteredIndex.Add(_rows.Count - 1);
        }

        public void Add(IEnumerable<Row> rows)
        {
            // NOTE: Because Table is handling the rows from/to DB
            // it doesn't need to take care of Added/Changed rows
            // avoiding the overhead of storing it's values

            foreach (Row row in rows)
                Add(row);
        }

        /// <summary>
        /// Rows with unsaved edits, maintained by TrackChange.
        /// </summary>
        private HashSet<Row> _dirty;
        /// <summary>
        /// Rows marked new and not yet saved, maintained by TrackAdd and NewRow.
        /// </summary>
        private HashSet<Row> _added;
        /// <summary>
        /// Rows removed by Delete, kept until commit, rollback or Clear.
        /// </summary>
        private List<Row> _deleted;

        /// <summary>
        /// Count, the indexers, Delete, CopyTo and the enumerator work on the filtered rows.
        /// IndexOf, Insert and RemoveAt take positions in the full row list, and the filtered rows
        /// are rebuilt after each change.
        /// </summary>
        public int Count
        {
            get
            {
                return _filtered.Count;
            }
        }

        public ObservableCollection<Row> Rows
        {
            get
            {
                return _filtered;
            }
        }

        /// <summary>
        /// The getter and the setter both work on the visible rows; the setter puts the row at the
        /// same place in the full list.
        /// </summary>
        public object this[int index]
        {
            get
            {
                if (index < 0)
                {
                    throw (new IndexOutOfRangeException(string.Format("row({0}) < 0", index)));
                }
                else if (index >= _filtered.Count)
                {
                    throw (new IndexOutOfRangeException(string.Format("row({0}) >= count({1})", index, _filtered.Count)));
                }

                return _filtered[index];
            }

            set
            {
                _rows[_filteredIndex[index]] = value;
                DoFilter();
            }
        }

        /// <summary>
        /// row is a visible position; index is passed unchanged to the row's value access.
        /// </summary>
        public object this[int row, int index]
        {
            get
            {
                if (row < 0)
                {
                    throw (new IndexOutOfRangeException(string.Format("row({0} < 0", row)));
                }
                else if (row >= _filtered.Count)
                {
                    throw (new IndexOutOfRangeException(string.Format("row({0}) >= count({1})", row, _filtered.Count)));
                }

                return _filtered[row].get_CurrentValue(index);
            }

            set
            {
                if (row < 0)
                {
                    throw (new IndexOutOfRangeException(string.Format("row({0} < 0", row)));
                }
                else if (row >= _filtered.Count)
                {
                    throw (new IndexOutOfRangeException(string.Format("row({0}) >= count({1})", row, _filtered.Count)));
                }

                _filtered[row].set_CurrentValue(index, value);
            }
        }

        public object this[int row, string columnName]
        {
            get
            {
                if (row < 0)
                {
                    throw (new IndexOutOfRangeException(string.Format("row({0} < 0", row)));
                }
                else if (row >= _filtered.Count)
                {
                    throw (new IndexOutOfRangeException(string.Format("row({0}) >= count({1})", row, _filtered.Count)));
                }

                return _filtered[row].get_CurrentValue(columnName);
            }

            set
            {
                if (row < 0)
                {
                    throw (new IndexOutOfRangeException(string.Format("row({0} < 0", row)));
                }
                else if (row >= _filtered.Count)
                {
                    throw (new IndexOutOfRangeException(string.Format("row({0}) >= count({1})", row, _filtered.Count)));
                }

                _filtered[row].set_CurrentValue(columnName, value);
            }
        }

        /// <summary>
        /// Takes a row's dirty state. Marking an existing row dirty saves at once under
        /// OnValueChange, while new rows wait for another trigger.
        /// </summary>
        public void TrackChange(Row item, bool isDirty)
        {
            if (isDirty)
            {
                if (!_dirty.Contains(item))
                    _dirty.Add(item);

                if (_saveOnChange == SaveChange.OnValueChange && !item.IsNew)
                    SaveChanges();
            }
            else if (_dirty.Contains(item))
                _dirty.Remove(item);
        }

        /// <summary>
        /// Keeps a row in the added set exactly while the row reports itself as new.
        /// </summary>
        public void TrackAdd(Row item, bool isNew)
        {
            if (isNew)
            {
                if (!_added.Contains(item))
                    _added.Add(item);
            }
            else if (_added.Contains(item))
                _added.Remove(item);
        }

        /// <summary>
        /// Compares only the first row's column count with the parent; on a mismatch every row is
        /// asked to fix its columns.
        /// </summary>
        public void ColumnsChanged()
        {
            if (_rows.Count!=0 && (((Row)_rows[0]).ColumnCount != _parent.Columns.Count))
            { 
                foreach(Row row in _rows)
                    row.FixColumns();
            }
        }

        /// <summary>
        /// Before the view's current item moves, a dirty or new current row is saved unless saving
        /// is on request; if the current item cannot be read, the move goes on without saving.
        /// </summary>
        private void view_CurrentChanging(object sender, System.ComponentModel.CurrentChangingEventArgs e)
        {
            Row row = null;

            if (view.CurrentPosition >= 0)
            {
                try
                {
                    row = view.GetItemAt(view.CurrentPosition) as Row;
                }
                catch (Exception)
                {
                    return;
                }

                if (row!=null)
                {
                    if (row.IsDirty || row.IsNew)
                    {
                        if (SaveOnChange != SaveChange.OnRequest)
                        {
                            SaveChanges();
                        }
                    }
                }
            }
        }

        private bool _SaveOnRowChange;

        /// <summary>
        /// Acts only when the setting changes: it fetches the default view of the filtered rows
        /// again, then attaches or detaches the handler.
        /// </summary>
        public void TrackRowChanging(bool saveOnRowChange)
        {
            if (_SaveOnRowChange != saveOnRowChange)
            {
                _SaveOnRowChange = saveOnRowChange;

                view = (System.Windows.Data.ListCollectionView)CollectionViewSource.GetDefaultView(_filtered);

                if (view is not null)
                {
                    if ((saveOnRowChange))
                    {
                        view.CurrentChanging += new System.ComponentModel.CurrentChangingEventHandler(view_CurrentChanging);
                    }
                    else
                    {
                        view.CurrentChanging -= new System.ComponentModel.CurrentChangingEventHandler(view_CurrentChanging);
                    }
                }
            }
        }

        /// <summary>
        /// Default handler stores nothing, so SaveChanges only commits in memory.
        /// </summary>
        void IHandleChange.SaveChange(DataList list)
        {
        }

        /// <summary>
        /// Deleted rows are forgotten, each dirty row commits until the set is empty, and then
        /// IsNew is set to false on every row through a late-bound property set.
        /// </summary>
        private void Commit()
        {
            _deleted.Clear();

            // NOTE: aqui basta 1 loop por vez, porque ao salvar um
            // item ele pode ser dirty novamente por causa de default
            // values etc. Portanto para garantir que tudo esteja salvo
            // o while faz o loop chamando 1 registro por vez para commit
            // até todos estarem salvos
            while (_dirty.Count != 0)
                _dirty.ElementAtOrDefault(0).Commit();

            foreach (var row in _rows)
                Interaction.CallByName(row, "IsNew",  Microsoft.VisualBasic.CallType.Set, false);
        }

        /// <summary>
        /// Deleted rows go back to the end of the full list, not their old positions, and are shown
        /// if the filter accepts them; then each dirty row rolls back until none is left.
        /// </summary>
        private void Rollback()
        {
            foreach (Row row in _deleted)
            {
                _rows.Add(row);

                if (_filter(row))
                {
                    _filtered.Add(row);
                    _filteredIndex.Add(_rows.Count - 1);
                }
            }

            _deleted.Clear();

            while (_dirty.Count != 0)
                _dirty.ElementAtOrDefault(0).Rollback();
        }



        #region " IList "

        public void CopyTo(Array array, int index)
        {
            // Only the visible rows are copied, as Count and the enumerator give them.
            ((ICollection)_filtered).CopyTo(array, index);
        }

        int ICollection.Count
        {
            get
            {
                return Count;
            }
        }

        bool ICollection.IsSynchronized
        {
            get
            {
                return false;
            }
        }

        object ICollection.SyncRoot
        {
            get
            {
                return _sync;
            }
        }

        /// <summary>
        /// Calls Add late-bound, so the overload is chosen by the value's runtime type, and returns
        /// the last visible position as the new index.
        /// </summary>
        public virtual int Add1(object value)
        {
            object[] tempValue = new object[] { value };

            var tempBool = new bool[] { true };

            NewLateBinding.LateCall(this, null, "Add", tempValue, null, null, tempBool, true);
            if (tempBool[0])
            {
                value = tempValue[0];
            }

            return Count - 1;
        }

        int System.Collections.IList.Add(object value)
        {
            return Add1(value);
        }

        public virtual void Clear1()
        {
            Clear();
        }

        void System.Collections.IList.Clear()
        {
            Clear1();
        }

        /// <summary>
        /// Searches every row, including those the filter hides.
        /// </summary>
        public bool Contains(object value)
        {
            return _rows.Contains(value);
        }

        public int IndexOf(object value)
        {
            return _rows.IndexOf(value);
        }

        /// <summary>
        /// Rebuilding afterwards means the inserted row is shown only if the filter accepts it.
        /// </summary>
        public void Insert(int index, object value)
        {
            _rows.Insert(index, value);
            DoFilter();
        }

        bool IList.IsFixedSize
        {
            get
            {
                return false;
            }
        }

        bool IList.IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public void Remove(object value)
        {
            _rows.Remove(value);
            DoFilter();
        }

        public void RemoveAt(int index)
        {
            _rows.RemoveAt(index);
            DoFilter();
        }

        /// <summary>
        /// Enumerates only the visible rows.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _filtered.GetEnumerator();
        }
        #endregion
    }

}
