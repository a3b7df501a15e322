using System;
using System.Drawing;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

namespace DRAVEVIO.Robotics.Processes.Dispense
{
	/// <summary>
	/// Shows whether dry run is on and switches it. It can be switched only in Auto mode while no
	/// program is executing.
	/// </summary>
	public class DispenseViewTestModes : DispenseMasterDialog
	{
		#region Fields
		/// <summary>
		/// Update Controller State
		/// </summary>
		internal UpdateControllerStateDelegate UpdateControllerState;

		private TpsLabel _lblDryRunValue;
		private MenuItem _miSwitch;
		#endregion

		#region Construction
		public DispenseViewTestModes(DispenseSystem dpSys, TpsResourceManager tpsRm)
			: base(dpSys, tpsRm)
		{
			UpdateControllerState = new UpdateControllerStateDelegate(UpdateControllerStateMethod);
			InitializeComponentNoDesigner();
			DisplayDryRun();
			UpdateControllerState();
		}

		private void InitializeComponentNoDesigner()
		{
			Text = _tpsRm.GetString("OPTGLD_MAIN_GRBOX_TESTMODES");

			AddLabel(_tpsRm.GetString("OPTGLD_TESTMODES_LBL_DRYRUN"), new Point(16, 25));
			_lblDryRunValue = AddLabel(string.Empty, new Point(146, 25));

			_miSwitch = AddMenuItem("OPTGLD_TESTMODES_TXT_SWITCH", new EventHandler(_miSwitch_Click));
			CancelItemEnabled = true;
		}
		#endregion

		#region Dry run
		private void DisplayDryRun()
		{
			_lblDryRunValue.Title = _tpsRm.GetString(_dispenseSystem.GlobalState.IsDry ? "OPTGLD_STATUS_LBL_ON" : "OPTGLD_STATUS_LBL_OFF");
		}

		/// <summary>
		/// Writes the dry-run signal; the status view follows through SimulatedChanged.
		/// </summary>
		private void _miSwitch_Click(object sender, EventArgs e)
		{
			_dispenseSystem.GlobalState.IsDry = !_dispenseSystem.GlobalState.IsDry;
			DisplayDryRun();
		}

		private void UpdateControllerStateMethod()
		{
			_miSwitch.Enabled = (_dispenseSystem.GlobalState.OperatingMode == CtrlOperatingMode.Auto)
				&& !_dispenseSystem.GlobalState.IsExecuting;
		}
		#endregion
	}
}
