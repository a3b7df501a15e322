using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

namespace DRAVEVIO.Robotics.Processes.Dispense
{
	/// <summary>
	/// The Signals view: every equipment's active and status signals with their live values. In
	/// Manual mode the selected signal can be switched between 0 and 1.
	/// </summary>
	public class DispenseViewProcess : DispenseMasterDialog
	{
		#region Fields
		private CtrlOperatingMode _operatingMode;
		private ListView _lvSignals;
		private MenuItem _miSwitch;
		#endregion

		#region Construction
		/// <summary>
		/// The operating mode it is opened with decides whether signals can be switched.
		/// </summary>
		public DispenseViewProcess(DispenseSystem dpSys, TpsResourceManager tpsRm, CtrlOperatingMode operatingMode)
			: base(dpSys, tpsRm)
		{
			_operatingMode = operatingMode;
			InitializeComponentNoDesigner();
		}

		private void InitializeComponentNoDesigner()
		{
			Text = _tpsRm.GetString("OPTGLD_COMMON_TXT_SIGNALS");
			_lvSignals = CreateListView(new Rectangle(8, 8, 624, 300),
				"OPTGLD_MAIN_GRBOX_EQUIPMENT", "OPTGLD_SIGNALS_COL_SIGNAL", "OPTGLD_SIGNALS_COL_VALUE");
			_miSwitch = AddMenuItem("OPTGLD_SIGNALS_TXT_SWITCH", new EventHandler(_miSwitch_Click));
			_miSwitch.Enabled = (_operatingMode == CtrlOperatingMode.Manual);
			CancelItemEnabled = true;
		}
		#endregion

		#region Signals
		/// <summary>
		/// Lists the signals with the values last read.
		/// </summary>
		internal void DisplaySignals()
		{
			_lvSignals.Items.Clear();
			foreach (Equipment equipment in _dispenseSystem.Equipments)
			{
				if (equipment.ActiveSignal != null)
					AddSignal(equipment, equipment.ActiveSignal);
				foreach (StatusSignal signal in equipment.StatusSignals)
					AddSignal(equipment, signal);
			}
		}

		private void AddSignal(Equipment equipment, EquipmentSignal signal)
		{
			ListViewItem item = new ListViewItem(new string[] {
				_dispenseSystem.GetCustomizedEquipmentName(equipment.EqNo, true), signal.Name, signal.Value.ToString() });
			item.Tag = signal;
			_lvSignals.Items.Add(item);
		}

		/// <summary>
		/// A signal change on the controller updates its row while the view is open.
		/// </summary>
		internal void ActivateEquipmentsSubscriptionsInController()
		{
			foreach (Equipment equipment in _dispenseSystem.Equipments)
			{
				if (equipment.ActiveSignal != null)
				{
					equipment.ActiveSignal.Subscribe();
					equipment.ActiveSignal.ActiveSignalChanged += new EventHandler(Signal_Changed);
				}
				foreach (StatusSignal signal in equipment.StatusSignals)
				{
					signal.Subscribe();
					signal.StatusSignalChanged += new EventHandler(Signal_Changed);
				}
			}
		}

		internal void DeActivateEquipmentsSubscriptionsInController()
		{
			foreach (Equipment equipment in _dispenseSystem.Equipments)
			{
				if (equipment.ActiveSignal != null)
				{
					equipment.ActiveSignal.ActiveSignalChanged -= new EventHandler(Signal_Changed);
					equipment.ActiveSignal.UnSubscribe();
				}
				foreach (StatusSignal signal in equipment.StatusSignals)
				{
					signal.StatusSignalChanged -= new EventHandler(Signal_Changed);
					signal.UnSubscribe();
				}
			}
		}

		/// <summary>
		/// Comes on the controller's thread; the row is updated on the view's thread.
		/// </summary>
		private void Signal_Changed(object sender, EventArgs e)
		{
			Invoke(new EventHandler(UpdateSignalRow), new object[] { sender, e });
		}

		private void UpdateSignalRow(object sender, EventArgs e)
		{
			foreach (ListViewItem item in _lvSignals.Items)
			{
				if (item.Tag == sender)
					item.SubItems[2].Text = ((EquipmentSignal)sender).Value.ToString();
			}
		}

		/// <summary>
		/// Writes the selected signal's other value, 1 for 0 and 0 otherwise.
		/// </summary>
		private void _miSwitch_Click(object sender, EventArgs e)
		{
			if (_lvSignals.SelectedItems.Count == 0)
				return;
			EquipmentSignal signal = (EquipmentSignal)_lvSignals.SelectedItems[0].Tag;
			signal.Value = (signal.Value == 0) ? 1 : 0;
			UpdateSignalRow(signal, EventArgs.Empty);
		}
		#endregion
	}
}
