using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

namespace DRAVEVIO.Robotics.Processes.Dispense
{
	/// <summary>
	/// Shows the two global flow corrections and writes them to the controller. They can be
	/// changed only in Manual mode while no program is executing.
	/// </summary>
	public class DispenseViewFlowCorrection : DispenseMasterDialog
	{
		#region Fields
		/// <summary>
		/// Update Controller State
		/// </summary>
		internal UpdateControllerStateDelegate UpdateControllerState;

		private TextBox _tbFlow1;
		private TextBox _tbFlow2;
		private MenuItem _miApply;
		#endregion

		#region Construction
		public DispenseViewFlowCorrection(DispenseSystem dpSys, TpsResourceManager tpsRm)
			: base(dpSys, tpsRm)
		{
			UpdateControllerState = new UpdateControllerStateDelegate(UpdateControllerStateMethod);
			InitializeComponentNoDesigner();
			DisplayCorrections();
			UpdateControllerState();
		}

		private void InitializeComponentNoDesigner()
		{
			Text = _tpsRm.GetString("OPTGLD_STATUS_GRBOX_CORR");
			_tbFlow1 = CreateCorrectionBox("OPTGLD_FLOWCORR_LBL_FLOW1", 25);
			_tbFlow2 = CreateCorrectionBox("OPTGLD_FLOWCORR_LBL_FLOW2", 60);
			_miApply = AddMenuItem("OPTGLD_COMMON_TXT_APPLY", new EventHandler(_miApply_Click));
			CancelItemEnabled = true;
		}

		private TextBox CreateCorrectionBox(string labelKey, int y)
		{
			AddLabel(_tpsRm.GetString(labelKey), new Point(16, y));

			TextBox box = new TextBox();
			box.Font = TpsFont.Font10b;
			box.Location = new Point(146, y - 3);
			box.Size = new Size(90, 24);
			MainPanel.Controls.Add(box);
			return box;
		}
		#endregion

		#region Corrections
		private void DisplayCorrections()
		{
			_tbFlow1.Text = _dispenseSystem.GlobalState.GlobalFl1Corr.ToString();
			_tbFlow2.Text = _dispenseSystem.GlobalState.GlobalFl2Corr.ToString();
		}

		/// <summary>
		/// Writes each correction that is a whole number; the boxes then show the corrections in
		/// force.
		/// </summary>
		private void _miApply_Click(object sender, EventArgs e)
		{
			int value;
			if (int.TryParse(_tbFlow1.Text, out value))
				_dispenseSystem.GlobalState.GlobalFl1Corr = value;
			if (int.TryParse(_tbFlow2.Text, out value))
				_dispenseSystem.GlobalState.GlobalFl2Corr = value;
			DisplayCorrections();
		}

		private void UpdateControllerStateMethod()
		{
			bool enabled = (_dispenseSystem.GlobalState.OperatingMode == CtrlOperatingMode.Manual)
				&& !_dispenseSystem.GlobalState.IsExecuting;
			_tbFlow1.Enabled = enabled;
			_tbFlow2.Enabled = enabled;
			_miApply.Enabled = enabled;
		}
		#endregion
	}
}
