/*
 * Builds and shows a simple modal dialog whose buttons are defined by the caller, and returns the
 * string value of the chosen button. The manager only hands out new MessageBoxEx instances. The
 * caller sets the caption, text and icon, adds buttons in order, then calls Show, which builds a
 * fresh form on every call.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Se.AlteTec.Windows.Forms
{
	/// <summary>
	/// Creates message boxes.
	/// </summary>
	public class MessageBoxExManager
	{
		private MessageBoxExManager()
		{
		}

		/// <summary>
		/// A new message box; nothing looks a box up by its name.
		/// </summary>
		public static MessageBoxEx CreateMessageBox(string name)
		{
			return new MessageBoxEx();
		}
	}

	/// <summary>
	/// A message box with the buttons that are added to it.
	/// </summary>
	public class MessageBoxEx
	{
		private readonly ArrayList _buttons = new ArrayList();
		private string _caption;
		private string _text;
		private MessageBoxExIcon _icon = MessageBoxExIcon.None;

		public string Caption
		{
			get { return _caption; }
			set { _caption = value; }
		}

		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}

		public MessageBoxExIcon Icon
		{
			get { return _icon; }
			set { _icon = value; }
		}

		public void AddButton(MessageBoxExButton button)
		{
			_buttons.Add(button);
		}

		/// <summary>
		/// Shows the box and returns the Value of the button that was chosen; closing the box
		/// chooses the cancel button, if there is one.
		/// </summary>
		public string Show(IWin32Window owner)
		{
			string result = null;
			using (Form form = new Form())
			{
				form.Text = Caption;
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterParent;
				form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
				form.AutoSize = true;
				form.AutoSizeMode = AutoSizeMode.GrowAndShrink;

				FlowLayoutPanel buttons = new FlowLayoutPanel();
				buttons.Dock = DockStyle.Bottom;
				buttons.AutoSize = true;
				buttons.FlowDirection = FlowDirection.RightToLeft;
				// Buttons are added in reverse order into a panel that flows right to left, so
				// they appear left to right in the order they were added. With several cancel
				// buttons, the one added first sets the result, because it is visited last.
				for (int i = _buttons.Count - 1; i >= 0; i--)
				{
					MessageBoxExButton exButton = (MessageBoxExButton) _buttons[i];
					Button button = new Button();
					button.Text = exButton.Text;
					button.Tag = exButton.Value;
					button.Click += delegate(object sender, System.EventArgs e)
					{
						// Tag holds the button's Value, which is read back here when the button is
						// clicked.
						result = (string) ((Button) sender).Tag;
						form.Close();
					};
					if (exButton.IsCancelButton)
						result = exButton.Value;
					buttons.Controls.Add(button);
				}

				Label label = new Label();
				label.Text = Text;
				label.AutoSize = true;
				// A maximum width of 400 with height 0 makes the label wrap at 400 pixels and grow
				// downward without limit.
				label.MaximumSize = new Size(400, 0);
				label.Dock = DockStyle.Fill;
				label.Padding = new Padding(10);
				form.Controls.Add(label);

				Icon icon = GetSystemIcon(Icon);
				if (icon != null)
				{
					PictureBox picture = new PictureBox();
					picture.Image = icon.ToBitmap();
					picture.SizeMode = PictureBoxSizeMode.AutoSize;
					picture.Dock = DockStyle.Left;
					picture.Padding = new Padding(10);
					form.Controls.Add(picture);
				}
				form.Controls.Add(buttons);
				form.ShowDialog(owner);
			}
			return result;
		}

		/// <summary>
		/// None, or any value not listed, returns null, and then no picture is added.
		/// </summary>
		private static Icon GetSystemIcon(MessageBoxExIcon icon)
		{
			switch (icon)
			{
				case MessageBoxExIcon.Asterisk:
				case MessageBoxExIcon.Information:
					return SystemIcons.Information;
				case MessageBoxExIcon.Error:
				case MessageBoxExIcon.Hand:
				case MessageBoxExIcon.Stop:
					return SystemIcons.Error;
				case MessageBoxExIcon.Exclamation:
				case MessageBoxExIcon.Warning:
					return SystemIcons.Warning;
				case MessageBoxExIcon.Question:
					return SystemIcons.Question;
			}
			return null;
		}
	}
}
