// Stand-in for the pendant SDK's simple controls, fonts and menus, on System.Windows.Forms.
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
	/// <summary>
	/// The pendant's label; Title sets the text it shows, like Text.
	/// </summary>
	public class TpsLabel : Label
	{
		public string Title
		{
			get { return Text; }
			set { Text = value; }
		}

		public ContentAlignment TextAlignment
		{
			get { return TextAlign; }
			set { TextAlign = value; }
		}

		/// <summary>
		/// A label that is not sized to its text wraps it already; this only keeps the setting.
		/// </summary>
		public bool WordWrap { get; set; }
	}

	/// <summary>
	/// The pendant's bold fonts.
	/// </summary>
	public static class TpsFont
	{
		public static readonly Font Font10b = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold);
		public static readonly Font Font12b = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold);
		public static readonly Font Font16b = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold);
	}

	/// <summary>
	/// Alignment of a pendant button's text.
	/// </summary>
	public enum ContentAlignmentDRAVEVIO
	{
		TopLeft = 0
	}

	/// <summary>
	/// The pendant's button, with a border style and its own text alignment.
	/// </summary>
	public class Button : System.Windows.Forms.Button
	{
		private BorderStyle _borderStyle = BorderStyle.Fixed3D;
		private ContentAlignmentDRAVEVIO _textAlign;

		public BorderStyle BorderStyle
		{
			get { return _borderStyle; }
			set
			{
				_borderStyle = value;
				FlatStyle = (value == BorderStyle.None) ? FlatStyle.Flat : FlatStyle.Standard;
				FlatAppearance.BorderSize = (value == BorderStyle.None) ? 0 : 1;
			}
		}

		public new ContentAlignmentDRAVEVIO TextAlign
		{
			get { return _textAlign; }
			set
			{
				_textAlign = value;
				base.TextAlign = ContentAlignment.TopLeft;
			}
		}
	}

	/// <summary>
	/// The pendant's picture box.
	/// </summary>
	public class PictureBox : System.Windows.Forms.PictureBox
	{
	}

	/// <summary>
	/// An item of the pendant's command bar; DockToRight places it on the right of the bar.
	/// </summary>
	public class MenuItem : System.Windows.Forms.MenuItem
	{
		/// <summary>
		/// The stand-in shows its command bar as the window's menu bar, which has no right side;
		/// this only keeps the setting.
		/// </summary>
		public bool DockToRight { get; set; }
	}

	/// <summary>
	/// The pendant's command bar.
	/// </summary>
	public class MainMenu : System.Windows.Forms.MainMenu
	{
	}
}
