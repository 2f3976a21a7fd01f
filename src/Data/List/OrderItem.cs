/*
 * One sort key for CompareRow: a column name, resolved through the case-insensitive
 * ColumnCollection, and a direction that defaults to ascending.
 */
namespace Melriria.WPF.Data.List
{
	public class OrderItem
	{
		private string _Name;

		public string Name
		{
			get
			{
				return _Name;
			}

			set
			{
				_Name = value;
			}
		}

		private bool _Ascending;

		public bool Ascending
		{
			get
			{
				return _Ascending;
			}

			set
			{
				_Ascending = value;
			}
		}

		public OrderItem()
		{
			Name = string.Empty;
			Ascending = true;
		}

		public OrderItem(string name, bool ascending = true)
		{
			Name = string.Empty;
			Ascending = true;
			Name = name;
			Ascending = ascending;
		}
	}
}
