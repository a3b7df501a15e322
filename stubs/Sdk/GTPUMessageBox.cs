// Stand-in for the pendant SDK's message box: not modal, answered through a callback.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
	public delegate void MessageBoxEventHandler(object sender, MessageBoxEventArgs e);

	/// <summary>
	/// Passed to the callback when the user has answered.
	/// </summary>
	public class MessageBoxEventArgs : EventArgs
	{
	}

	/// <summary>
	/// Shows a message on top of the screen and returns at once; the callback, when given, gets
	/// the answer. The stand-in shows every message with one OK button and no icon, which is all
	/// the view asks for.
	/// </summary>
	public static class GTPUMessageBox
	{
		public static void Show(Control owner, MessageBoxEventHandler callback, string text, string caption,
			MessageBoxIcon icon, MessageBoxButtons buttons)
		{
			Form box = new Form();
			box.Text = caption;
			box.Size = new Size(480, 260);
			box.StartPosition = FormStartPosition.CenterScreen;
			box.TopMost = true;

			Label label = new Label();
			label.Text = text;
			label.Location = new Point(12, 12);
			label.Size = new Size(440, 150);
			box.Controls.Add(label);

			System.Windows.Forms.Button ok = new System.Windows.Forms.Button();
			ok.Text = DialogResult.OK.ToString();
			ok.Location = new Point(372, 175);
			ok.Click += delegate
			{
				box.Close();
				box.Dispose();
				if (callback != null)
					callback(owner, new MessageBoxEventArgs());
			};
			box.Controls.Add(ok);

			// Shown over its owner's view; an owner that is not on the screen yet gets it once shown.
			Form ownerForm = (owner != null) ? owner.FindForm() : null;
			if (ownerForm == null)
				box.Show();
			else if (ownerForm.Visible)
				box.Show(ownerForm);
			else
				ownerForm.Shown += delegate { box.Show(ownerForm); };
		}
	}
}
