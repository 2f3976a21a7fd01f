/*
 * Plain mutable holder for one form column's settings: a width, star and auto sizing flags, the
 * factory that builds the column, and an original text value.
 */
using System.Windows;

namespace Melriria.WPF.Controls.Form
{
	public class CsvFormCol
	{
		private double _Width;

		private bool _IsStar;

		private bool _IsAuto;

		private BaseColumnFactory _Column;

		private string _Original;

		public double Width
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

		public bool IsStar
		{
			get
			{
				return _IsStar;
			}
			set
			{
				_IsStar = value;
			}
		}

		public bool IsAuto
		{
			get
			{
				return _IsAuto;
			}
			set
			{
				_IsAuto = value;
			}
		}

		public BaseColumnFactory Column
		{
			get
			{
				return _Column;
			}
			set
			{
				_Column = value;
			}
		}

		public string Original
		{
			get
			{
				return _Original;
			}
			set
			{
				_Original = value;
			}
		}

		public CsvFormCol()
		{
			// A new column starts at zero width with star sizing on, auto off and no factory,
			// while Original stays null.
			Width = 0.0;
			IsStar = true;
			IsAuto = false;
			Column = null;
		}
	}
}
