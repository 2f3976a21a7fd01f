/*
 * Pairs a name with a value of any type. Both properties can be read and set freely, and a new
 * parameter starts with an empty name and a null value unless others are given.
 */
namespace Melriria.WPF.Data
{
	public class Parameter
	{
		#region Name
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
		#endregion
		#region Value
		private object _Value;
		public object Value
		{
			get
			{
				return _Value;
			}
			set
			{
				_Value = value;
			}
		}
		#endregion
		#region Constructors
		public Parameter()
		{
			Name = string.Empty;
			Value = null;
		}
		/// <summary>
		/// The name is stored as given, and the value defaults to null.
		/// </summary>
		public Parameter(string name, object value= null)
		{
			Name = string.Empty;
			Value = null;

			Name = name;
			Value = value;
		}        
		#endregion
	}
}
