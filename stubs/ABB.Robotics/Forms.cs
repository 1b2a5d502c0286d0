// Stand-in for the pendant SDK's controls, built on System.Windows.Forms: the view's base classes, its
// font, buttons, combo boxes, tab pages, and the command bar of menu items along the view's bottom.
using System.Drawing;
using System.Windows.Forms;

namespace ABB.Robotics.Tps.Windows.Forms
{
	public class TpsForm : UserControl
	{
		public Bitmap Icon { get; set; }
	}

	public class TpsControl : UserControl
	{
	}

	public static class TpsFont
	{
		public static readonly Font Font12b = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Bold);
	}

	public enum ContentAlignmentABB
	{
		MiddleCenter = ContentAlignment.MiddleCenter
	}

	public class Button : System.Windows.Forms.Button
	{
		public new ContentAlignmentABB TextAlign
		{
			get { return (ContentAlignmentABB)base.TextAlign; }
			set { base.TextAlign = (ContentAlignment)value; }
		}
	}

	public class ComboBox : System.Windows.Forms.ComboBox
	{
	}

	public class TabControl : System.Windows.Forms.TabControl
	{
	}

	public class TabPage : System.Windows.Forms.TabPage
	{
	}

	public class CommandBar : MenuStrip
	{
		public CommandBar()
		{
			Dock = DockStyle.Bottom;
		}

		public ToolStripItemCollection MenuItems
		{
			get { return Items; }
		}
	}

	/// <summary>A command bar entry; its sub-items open from it.</summary>
	public class MenuItem : ToolStripMenuItem
	{
		public ToolStripItemCollection MenuItems
		{
			get { return DropDownItems; }
		}

		public bool DockToRight
		{
			get { return Alignment == ToolStripItemAlignment.Right; }
			set { Alignment = value ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left; }
		}

		public Image ImageSelected { get; set; }
		public int Index { get; set; }
		public new bool Pressed { get; set; }
		public bool Toggle { get; set; }
	}
}
