/*
 * Holds one filter condition: a column name, a value, and a parameter string. The parameterless
 * constructor leaves the name and parameter empty and the value null.
 */
namespace Melriria.WPF.Data
{
	public class DataFilter
	{
		private string _columnName;

		private object _value;

		private string _parameter;

		public string columnName
		{
			get
			{
				return _columnName;
			}

			set
			{
				_columnName = value;
			}
		}

		public object value
		{
			get
			{
				return _value;
			}

			set
			{
				_value = value;
			}
		}

		public string parameter
		{
			get
			{
				return _parameter;
			}

			set
			{
				_parameter = value;
			}
		}

		public DataFilter()
		{
			columnName = string.Empty;
			value = null;
			parameter = string.Empty;
		}

		public DataFilter(string columnName, object value, string parameter = "")
		{
			// The defaults are overwritten straight away, so a null passed for columnName or
			// parameter stays null.
			this.columnName = string.Empty;
			this.value = null;
			this.parameter = string.Empty;
			this.columnName = columnName;
			this.value = value;
			this.parameter = parameter;
		}
	}
}
