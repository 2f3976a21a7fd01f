/*
 * Ties one ColumnCollection and one RowCollection to a single list. Both collections are created
 * with this list as parent before any columns are added or rows are filled from a reader. The
 * _columns setter subscribes ColumnsChanged, so each change to the column set is passed on to the
 * rows.
 */
using System.Collections.Generic;
using System.Data;
namespace Melriria.WPF.Data.List
{
	public class DataList
	{
		public DataList()
		{
			_columns = new ColumnCollection(this);
			_rows = new RowCollection(this);
		}

		public DataList(IEnumerable<string> columns)
		{
			_columns = new ColumnCollection(this);
			_rows = new RowCollection(this);
			_columns.Add(columns);
		}

		public DataList(IDataReader rdr)
		{
			_columns = new ColumnCollection(this);
			_rows = new RowCollection(this);
			_rows.Fill(rdr);
		}

		public void Clear()
		{
			_rows.Clear();
			_columns.Clear();
		}
		private ColumnCollection __columns;

		private RowCollection _rows;

		private void ColumnsChanged()
		{
			_rows.ColumnsChanged();
		}

		private ColumnCollection _columns
		{
			get
			{
				return __columns;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set
			{
				// The handler is removed from the old collection before it is added to the new
				// one, so a replaced collection stops notifying this list.
				ColumnCollection.ColumnCountChangedEventHandler handler = ColumnsChanged;
				if (__columns is object)
				{
					__columns.ColumnCountChanged -= handler;
				}

				__columns = value;
				if (__columns is object)
				{
					__columns.ColumnCountChanged += handler;
				}
			}
		}

		public ColumnCollection Columns
		{
			get
			{
				return _columns;
			}
		}

		public RowCollection Rows
		{
			get
			{
				return _rows;
			}
		}
	}
}
