using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Processes.Dispense
{
	/// <summary>
	/// The Data view: the bead data of a dispensing task, with their values; the selected bead's
	/// value is edited as RAPID text and written to the controller. It keeps its own task choice.
	/// </summary>
	public class DispenseViewData : DispenseMasterDialog
	{
		#region Fields
		private static string _selectedTask;
		private Controller _controller;
		private RapidData[] _beads = new RapidData[0];
		private ComboBox _cbTask;
		private ListView _lvBeads;
		private TextBox _tbValue;
		#endregion

		#region Construction, Destruction
		/// <summary>
		/// Opens on the given task.
		/// </summary>
		public DispenseViewData(DispenseSystem dpSys, TpsResourceManager tpsRm, string selectedTask)
			: base(dpSys, tpsRm)
		{
			_controller = new Controller();
			InitializeComponentNoDesigner();
			foreach (DispensingTask task in _dispenseSystem.DispensingTasks)
			{
				_cbTask.Items.Add(task.TaskName);
			}
			_selectedTask = selectedTask;
			_cbTask.SelectedItem = selectedTask;
			DisplayBeads();
		}

		private void InitializeComponentNoDesigner()
		{
			Text = _tpsRm.GetString("OPTGLD_COMMON_TXT_DATA");

			AddLabel(_tpsRm.GetString("OPTGLD_STATUS_LBL_TASK"), new Point(8, 12));

			_cbTask = new ComboBox();
			_cbTask.DropDownStyle = ComboBoxStyle.DropDownList;
			_cbTask.Font = TpsFont.Font10b;
			_cbTask.Location = new Point(146, 8);
			_cbTask.Size = new Size(222, 24);
			_cbTask.SelectedIndexChanged += new EventHandler(_cbTask_SelectedIndexChanged);
			MainPanel.Controls.Add(_cbTask);

			_lvBeads = CreateListView(new Rectangle(8, 40, 624, 220), "OPTGLD_MAIN_GRBOX_BEADDATA", "OPTGLD_SIGNALS_COL_VALUE");
			_lvBeads.SelectedIndexChanged += new EventHandler(_lvBeads_SelectedIndexChanged);

			_tbValue = new TextBox();
			_tbValue.Font = TpsFont.Font10b;
			_tbValue.Location = new Point(8, 268);
			_tbValue.Size = new Size(624, 24);
			MainPanel.Controls.Add(_tbValue);

			AddMenuItem("OPTGLD_COMMON_TXT_APPLY", new EventHandler(_miApply_Click));
			CancelItemEnabled = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _controller != null)
			{
				DisposeBeads();
				_controller.Dispose();
				_controller = null;
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Properties
		/// <summary>
		/// The task the view shows; it starts at the task the view was opened with.
		/// </summary>
		public static string SelectedTask
		{
			get { return _selectedTask; }
		}
		#endregion

		#region Beads
		private void DisposeBeads()
		{
			foreach (RapidData bead in _beads)
			{
				bead.Dispose();
			}
		}

		/// <summary>
		/// Lists the selected task's RAPID data of type beaddata.
		/// </summary>
		private void DisplayBeads()
		{
			DisposeBeads();
			_beads = _controller.Rapid.GetRapidDataOfType(_selectedTask, "beaddata");
			_lvBeads.Items.Clear();
			foreach (RapidData bead in _beads)
			{
				ListViewItem item = new ListViewItem(new string[] { bead.Name, bead.Value });
				item.Tag = bead;
				_lvBeads.Items.Add(item);
			}
			_tbValue.Text = string.Empty;
		}

		private void _cbTask_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_cbTask.SelectedItem == null || (string)_cbTask.SelectedItem == _selectedTask)
				return;
			_selectedTask = (string)_cbTask.SelectedItem;
			DisplayBeads();
		}

		private void _lvBeads_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_lvBeads.SelectedItems.Count > 0)
				_tbValue.Text = ((RapidData)_lvBeads.SelectedItems[0].Tag).Value;
		}

		/// <summary>
		/// Writes the edited value to the selected bead; an empty value is not written.
		/// </summary>
		private void _miApply_Click(object sender, EventArgs e)
		{
			if (_lvBeads.SelectedItems.Count == 0 || _tbValue.Text.Trim().Length == 0)
				return;
			ListViewItem item = _lvBeads.SelectedItems[0];
			RapidData bead = (RapidData)item.Tag;
			bead.Value = _tbValue.Text.Trim();
			item.SubItems[1].Text = bead.Value;
		}
		#endregion
	}
}
