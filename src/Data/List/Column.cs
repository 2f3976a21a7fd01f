/*
 * Describes one column of a DataList: its name, header, type, width and required flag. A GetValue
 * delegate supplies the column's default value. It starts as a delegate returning null, and
 * SetFixedDefault swaps in one that returns a stored object. Callers may also assign any delegate
 * to DefaultValue to compute defaults. The column keeps its parent list so Index can ask the
 * ColumnCollection for its current position.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;
namespace Melriria.WPF.Data.List
{
	public class Column : IDisposable
	{

		public delegate object GetValue();
		private DataList _parent;

		private string _name;

		private object _fixedDefault;

		private GetValue _default;
		/// <summary>
		/// An empty header falls back to the name, and a null type falls back to string.
		/// </summary>
		public Column(DataList parent, string name, string header = "", Type type = default, int width = 0, bool isRequired = false)
		{
			_name = string.Empty;
			_fixedDefault = string.Empty;
			_default = ADefault;
			if (parent is null)
			{
				throw new System.Data.InvalidConstraintException("parent is required");
			}

			_parent = parent;
			_name = name;
			if (type is null)
			{
				type = typeof(string);
			}

			Type = type;
			if (Operators.CompareString(header, string.Empty, false) == 0)
			{
				Header = _name;
			}
			else
			{
				Header = header;
			}

			// Width is kept as text, so a width of 0 is stored as "0".
			Width = Conversions.ToString(width);
			IsRequired = isRequired;
		}

		public Column(DataList parent, string name, object defaultValue, string header = "", Type type = default, int width = 0, bool isRequired = false)
		{
			_name = string.Empty;
			_fixedDefault = string.Empty;
			_default = ADefault;
			if (parent is null)
			{
				throw new System.Data.InvalidConstraintException("parent is required");
			}

			_parent = parent;
			_name = name;
			if (type is null)
			{
				type = string.Empty.GetType();
			}

			Type = type;
			if (Operators.CompareString(header, string.Empty, false) == 0)
			{
				Header = _name;
			}
			else
			{
				Header = header;
			}

			Width = Conversions.ToString(width);
			IsRequired = isRequired;
			// Runs last, so the fixed value replaces the null-returning delegate set at the top of
			// the constructor.
			SetFixedDefault(defaultValue);
		}

		public void SetFixedDefault(object value)
		{
			// Replaces any delegate assigned to DefaultValue earlier.
			_fixedDefault = value;
			DefaultValue = GetFixedDefault;
		}

		public GetValue DefaultValue
		{
			get
			{
				return _default;
			}

			set
			{
				_default = value;
			}
		}

		public DataList List
		{
			get
			{
				return _parent;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		private string _Header;

		public string Header
		{
			get
			{
				return _Header;
			}

			set
			{
				_Header = value;
			}
		}

		private string _Width;

		public string Width
		{
			get
			{
				return _Width;
			}

			set
			{
				_Width = value;
			}
		}

		private bool _IsRequired;

		public bool IsRequired
		{
			get
			{
				return _IsRequired;
			}

			set
			{
				_IsRequired = value;
			}
		}

		private Type _Type;

		public Type Type
		{
			get
			{
				return _Type;
			}

			set
			{
				_Type = value;
			}
		}

		public int Index
		{
			get
			{
				// Looks up by name on every read, so the value follows deletions. It is -1 when
				// the collection no longer holds this name.
				return _parent.Columns[_name];
			}
		}

		private object GetFixedDefault()
		{
			return _fixedDefault;
		}

		private object ADefault()
		{
			return null;
		}
		private bool disposedValue;

		protected virtual void Dispose(bool disposing)
		{
			// References are released only on the first call made with disposing true.
			if (!disposedValue & disposing)
			{
				_parent = null;
				_name = string.Empty;
				_fixedDefault = null;
				_default = null;
			}

			disposedValue = true;
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
}
