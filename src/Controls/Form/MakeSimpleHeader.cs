/*
 * Builds the heading shown beside a form field. The heading is a Label holding a single-line
 * TextBlock that trims with an ellipsis and has a tooltip repeating the full title. The
 * constructor sets width, alignment, background, padding and margin from global defaults, and the
 * properties can change them before Create is called. Create sets the label's row but not its
 * column, so in a Grid it lands in column 0.
 */
using Melriria.WPF.Controls.Form;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Melriria.WPF.Controls.Form
{
	public class MakeSimpleHeader : IMakeHeader
	{
		/// <summary>
		/// MakeSimpleForm reads this as the width of its header column. Create never applies it to
		/// the label itself.
		/// </summary>
		private double _Width;
		private System.Windows.HorizontalAlignment _Alignment;
		private System.Windows.Media.Brush _Background;
		private Thickness _Padding;
		private Thickness _Margin;

		public MakeSimpleHeader()
		{
			Width = Conversions.ToDouble(mGlobal.Defaults["Form.Column.SimpleHeader.Width"]);
			Alignment = (System.Windows.HorizontalAlignment)Conversions.ToInteger(mGlobal.Defaults["Form.Column.SimpleHeader.Alignment"]);
			Background = (System.Windows.Media.Brush)mGlobal.Defaults["Form.Column.SimpleHeader.Background"];
			// Padding and margin defaults may be absent, and an absent value becomes an all-zero
			// Thickness.
			Thickness? thickness = (Thickness?)mGlobal.Defaults["Form.Column.SimpleHeader.Padding"];
			this.Padding = thickness ?? default(Thickness);
			thickness = (Thickness?)mGlobal.Defaults["Form.Column.SimpleHeader.Margin"];
			this.Margin = thickness ?? default(Thickness);
		}

		public double Width
		{
			get
			{
				return this._Width;
			}
			set
			{
				this._Width = value;
			}
		}

		public System.Windows.HorizontalAlignment Alignment
		{
			get
			{
				return this._Alignment;
			}
			set
			{
				this._Alignment = value;
			}
		}

		public System.Windows.Media.Brush Background
		{
			get
			{
				return this._Background;
			}
			set
			{
				this._Background = value;
			}
		}

		public Thickness Padding
		{
			get
			{
				return this._Padding;
			}
			set
			{
				this._Padding = value;
			}
		}

		public Thickness Margin
		{
			get
			{
				return this._Margin;
			}
			set
			{
				this._Margin = value;
			}
		}

		public FrameworkElement Create(ItemForm @base, string columnName, string title, int row, double height)
		{
			TextBlock textBlock = new TextBlock();
			// Trimming without wrapping keeps a long title on one line ending in an ellipsis,
			// while the tooltip still shows all of it.
			textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
			textBlock.TextWrapping = TextWrapping.NoWrap;
			textBlock.ToolTip = title;
			textBlock.Inlines.Add(title);
			System.Windows.Controls.Label label = new System.Windows.Controls.Label();
			label.Padding = this.Padding;
			label.Margin = this.Margin;
			// The height passed in from the column factory keeps the heading the same height as
			// its editor row.
			label.Height = height;
			label.Background = this.Background;
			label.VerticalAlignment = VerticalAlignment.Top;
			label.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
			// Alignment applies to the text inside the label, while the label itself stretches
			// across the column.
			label.HorizontalContentAlignment = this.Alignment;
			label.Content = textBlock;
			System.Windows.Controls.Label element = label;
			Grid.SetRow(element, row);
			return element;
		}
	}
}
