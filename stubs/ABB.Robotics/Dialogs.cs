// Stand-in for the pendant SDK's message box and folder browser. Each is shown on top of its parent, in
// the parent's Controls, and does not block; pressing a button closes it and tells the caller.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ABB.Robotics.Tps.Windows.Forms
{
	public delegate void MessageBoxEventHandler(object sender, MessageBoxEventArgs e);

	public class MessageBoxEventArgs : EventArgs
	{
		public MessageBoxEventArgs(string buttonText, DialogResult dialogResult)
		{
			ButtonText = buttonText;
			DialogResult = dialogResult;
		}

		public string ButtonText { get; private set; }
		public DialogResult DialogResult { get; private set; }
	}

	public class GTPUMessageBox : Panel
	{
		private readonly MessageBoxEventHandler handler;

		private GTPUMessageBox(Control parent, MessageBoxEventHandler handler, string text, string caption, Image image, string[] buttonTexts, DialogResult[] results)
		{
			this.handler = handler;
			BorderStyle = BorderStyle.FixedSingle;
			BackColor = Color.WhiteSmoke;
			Bounds = new Rectangle(40, 20, parent.Width - 80, parent.Height - 60);
			Label body = new Label();
			body.Text = text;
			body.Dock = DockStyle.Fill;
			body.Padding = new Padding(8);
			Label title = new Label();
			title.Text = caption;
			title.Image = image;
			title.ImageAlign = ContentAlignment.MiddleLeft;
			title.TextAlign = ContentAlignment.MiddleCenter;
			title.Font = TpsFont.Font12b;
			title.Dock = DockStyle.Top;
			title.Height = 40;
			Controls.Add(body);
			Controls.Add(ButtonRow(buttonTexts, i => Close(buttonTexts[i], results[i])));
			Controls.Add(title);
			parent.Controls.Add(this);
			BringToFront();
		}

		/// <summary>A row of buttons along the bottom, from the left in the given order; a press passes on its index.</summary>
		internal static FlowLayoutPanel ButtonRow(string[] texts, Action<int> pressed)
		{
			FlowLayoutPanel row = new FlowLayoutPanel();
			row.Dock = DockStyle.Bottom;
			row.Height = 44;
			row.FlowDirection = FlowDirection.RightToLeft;
			for (int i = texts.Length - 1; i >= 0; i--)
			{
				int index = i;
				System.Windows.Forms.Button button = new System.Windows.Forms.Button();
				button.Text = texts[i];
				button.Size = new Size(110, 34);
				button.Click += delegate { pressed(index); };
				row.Controls.Add(button);
			}
			return row;
		}

		private void Close(string buttonText, DialogResult result)
		{
			Parent.Controls.Remove(this);
			Dispose();
			if (handler != null)
				handler(this, new MessageBoxEventArgs(buttonText, result));
		}

		public static void Show(Control parent, MessageBoxEventHandler handler, string text, MessageBoxIcon icon, MessageBoxButtons buttons)
		{
			Show(parent, handler, text, "", icon, buttons);
		}

		public static void Show(Control parent, MessageBoxEventHandler handler, string text, string caption, MessageBoxIcon icon, MessageBoxButtons buttons)
		{
			// The icon is dropped, and every button set other than OKCancel becomes a single OK
			// button, whereas the pendant's message box shows the icon and the buttons asked for,
			// such as Yes and No.
			if (buttons == MessageBoxButtons.OKCancel)
				new GTPUMessageBox(parent, handler, text, caption, null, new[] { "OK", "Cancel" }, new[] { DialogResult.OK, DialogResult.Cancel });
			else
				new GTPUMessageBox(parent, handler, text, caption, null, new[] { "OK" }, new[] { DialogResult.OK });
		}

		public static void Show(Control parent, MessageBoxEventHandler handler, string text, string caption, Image image, string[] buttonTexts)
		{
			new GTPUMessageBox(parent, handler, text, caption, image, buttonTexts, new DialogResult[buttonTexts.Length]);
		}
	}

	/// <summary>Asks for a folder on the controller: a path box with OK and Cancel.</summary>
	public class GTPUFolderBrowserDialog : UserControl
	{
		private readonly Label titleLabel = new Label();
		private readonly TextBox pathBox = new TextBox();

		public GTPUFolderBrowserDialog()
		{
			titleLabel.Dock = DockStyle.Top;
			titleLabel.Height = 40;
			titleLabel.Font = TpsFont.Font12b;
			pathBox.Dock = DockStyle.Top;
			Controls.Add(GTPUMessageBox.ButtonRow(new[] { "OK", "Cancel" }, i => Close(i == 0 ? DialogResult.OK : DialogResult.Cancel)));
			Controls.Add(pathBox);
			Controls.Add(titleLabel);
		}

		private void Close(DialogResult result)
		{
			DialogResult = result;
			Parent.Controls.Remove(this);
			if (Closed != null)
				Closed(this, EventArgs.Empty);
		}

		public event EventHandler Closed;

		public DialogResult DialogResult { get; private set; }
		public Bitmap Icon { get; set; }

		public string Title
		{
			get { return titleLabel.Text; }
			set { titleLabel.Text = value; }
		}

		public string SelectedPath
		{
			get { return pathBox.Text; }
			set { pathBox.Text = value; }
		}

		public BorderStyle ControlBorderStyle
		{
			get { return pathBox.BorderStyle; }
			set { pathBox.BorderStyle = value; }
		}

		public void ShowMe(Control parent)
		{
			DialogResult = DialogResult.None;
			parent.Controls.Add(this);
			BringToFront();
		}
	}
}
