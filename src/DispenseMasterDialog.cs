using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
using MainMenu = DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu;

namespace DRAVEVIO.Robotics.Processes.Dispense
{
	/// <summary>
	/// Base of the dispense view and of its dialogs: they share one dispense system and one
	/// resource manager, which the view creates when it passes null.
	/// </summary>
	public class DispenseMasterDialog : GTPUMasterDialog
	{
		#region Fields
		protected DispenseSystem _dispenseSystem;
		protected TpsResourceManager _tpsRm;
		#endregion

		#region Construction
		public DispenseMasterDialog(DispenseSystem dispenseSystem, TpsResourceManager tpsRm)
		{
			_dispenseSystem = (dispenseSystem != null) ? dispenseSystem : new DispenseSystem();
			_tpsRm = (tpsRm != null) ? tpsRm : new TpsResourceManager("DRAVEVIO.Robotics.Processes.Dispense.Resources.Strings", typeof(DispenseMasterDialog).Assembly);
		}
		#endregion

		#region Layout helpers
		/// <summary>
		/// Adds a list to the main panel with one column for each text key; the columns share the
		/// width.
		/// </summary>
		protected ListView CreateListView(Rectangle bounds, params string[] columnKeys)
		{
			ListView list = new ListView();
			list.View = View.Details;
			list.FullRowSelect = true;
			list.MultiSelect = false;
			list.HideSelection = false;
			list.Font = TpsFont.Font10b;
			list.Bounds = bounds;
			foreach (string key in columnKeys)
			{
				list.Columns.Add(_tpsRm.GetString(key), (bounds.Width - 4) / columnKeys.Length);
			}
			MainPanel.Controls.Add(list);
			return list;
		}

		/// <summary>
		/// Adds a label to the main panel, in the font and size of the status panels' labels.
		/// </summary>
		protected TpsLabel AddLabel(string text, Point location)
		{
			TpsLabel label = new TpsLabel();
			label.Font = TpsFont.Font10b;
			label.Location = location;
			label.Size = new Size(130, 20);
			label.Title = text;
			MainPanel.Controls.Add(label);
			return label;
		}

		/// <summary>
		/// Adds an item to the dialog's menu, before the Close item.
		/// </summary>
		protected MenuItem AddMenuItem(string textKey, EventHandler click)
		{
			if (Menu == null)
				Menu = new MainMenu();
			MenuItem item = new MenuItem();
			item.Text = _tpsRm.GetString(textKey);
			item.Click += click;
			Menu.MenuItems.Add(item);
			return item;
		}
		#endregion
	}
}
