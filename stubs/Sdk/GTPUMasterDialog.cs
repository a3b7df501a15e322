// Stand-in for the pendant SDK's master dialog: the 640 x 390 view area with its command bar.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
	/// <summary>
	/// A form of the pendant's view size. MainPanel is its client area. With CancelItemEnabled
	/// its menu gets a Close item, which raises the dialog's own Closing event; the form's own
	/// closing does not raise it, so a handler may call CloseMe and Dispose.
	/// </summary>
	public class GTPUMasterDialog : Form
	{
		private Panel _mainPanel;

		public GTPUMasterDialog()
		{
			_mainPanel = new Panel();
			_mainPanel.Dock = DockStyle.Fill;
			Controls.Add(_mainPanel);
			// The pendant's view area has no window frame.
			FormBorderStyle = FormBorderStyle.None;
			Size = new Size(640, 390);
		}

		public new event CancelEventHandler Closing;

		public Panel MainPanel
		{
			get { return _mainPanel; }
		}

		public bool CancelItemEnabled { get; set; }

		/// <summary>
		/// Shows the dialog over the parent's view, not modal.
		/// </summary>
		public void ShowMe(Control parent)
		{
			Form owner = (parent != null) ? parent.FindForm() : null;
			if (owner != null)
			{
				Owner = owner;
				StartPosition = FormStartPosition.Manual;
				Location = owner.Location;
			}
			Show();
		}

		public void CloseMe()
		{
			Close();
		}

		protected override void OnLoad(EventArgs e)
		{
			if (CancelItemEnabled)
			{
				if (Menu == null)
					Menu = new MainMenu();
				MenuItem closeItem = new MenuItem();
				closeItem.Text = "Close";
				closeItem.Click += new EventHandler(CloseItem_Click);
				Menu.MenuItems.Add(closeItem);
			}
			base.OnLoad(e);
		}

		private void CloseItem_Click(object sender, EventArgs e)
		{
			CancelEventArgs args = new CancelEventArgs();
			CancelEventHandler handler = Closing;
			if (handler != null)
				handler(this, args);
			// Nobody closed the dialog in its Closing handler: the Close item closes it.
			if (!args.Cancel && !IsDisposed)
				CloseMe();
		}
	}
}
