/*
 * Orders Row objects by a sequence of OrderItems. Each sort name is resolved to a column position
 * once, at construction. Compare then walks the keys in order and returns the first non-zero
 * result, negated for descending keys. It returns 0 when every key is equal.
 */
using System.Collections.Generic;
using System.Linq;
namespace Melriria.WPF.Data.List
{
	public class CompareRow : IComparer<object>
	{
		private IEnumerable<OrderItem> _sort;
		private int[] _index;
		private DataList _list;

		public CompareRow(DataList list, IEnumerable<OrderItem> sort)
		{
			_list = list;
			_sort = sort;
			_index = new int[_sort.Count()];
			for (int i = 0, loopTo = _sort.Count() - 1; i <= loopTo; i++)
			{
				// Positions are fixed here, so the comparer should be built after the columns are
				// in place.
				_index[i] = _list.Columns[_sort.ElementAtOrDefault(i).Name];
			}
		}

		public int Compare(object x, object y)
		{
			int result;
			var a = (Row)x;
			var b = (Row)y;

			for (int i = 0, loopTo = _sort.Count() - 1; i <= loopTo; i++)
			{
				// Values must implement IComparable; a null value sorts before any other.
				var val1 = (System.IComparable)a.get_CurrentValue(_index[i]);
				var val2 = (System.IComparable)b.get_CurrentValue(_index[i]);

				int comparison = System.Collections.Comparer.Default.Compare(val1, val2);
				if (comparison != 0)
				{
					if (_sort.ElementAtOrDefault(i).Ascending)
					{
						result = comparison;
					}
					else
					{
						result = -comparison;
					}

					return result;
				}
			}

			result = 0;
			return result;
		}
	}
}
