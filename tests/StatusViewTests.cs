/*
 * Tests the main dispense view: its 640 by 390 size, its six panels, its Data, Signals and Task
 * menus, and how each panel label follows the simulated controller's signals, mode, execution
 * state and the DPBASE RAPID data of the current task. Starting values such as T_ROB1, GlueDoor
 * and 110 % come from the simulation's initial data. The configuration test replaces the
 * DispenseConfig.xml beside the DispenseSystem assembly with a faulty one. It puts the good text
 * back in finally, so a failing Start still leaves the file intact for other tests.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Processes.Dispense;
using Xunit;

namespace DRAVEVIO.Robotics.Processes.Dispense.Tests
{
	public class StatusViewTests : PendantTest
	{
		[Fact]
		public void StartShowsTheFirstTaskFromTheController()
		{
			Start();

			Assert.Equal(new Size(640, 390), View.Size);
			// One control for each panel the tests address by name: _dispProgram, _dispData,
			// _dispCorrFlow, _dispProgress, _dispTestMode and _dispFault.
			Assert.Equal(6, View.MainPanel.Controls.Count);
			Assert.Equal(new[] { "Data", "Signals", "Task" }, View.Menu.MenuItems.Cast<System.Windows.Forms.MenuItem>().Select(item => item.Text));
			Assert.True(View.Menu.MenuItems[1].Enabled);
			Assert.Equal("T_ROB1", Panel("_dispProgram", "_lblTaskValue").Text);
			Assert.Equal("GlueDoor", Panel("_dispProgram", "_lblProgramValue").Text);
			Assert.Equal("p10", Panel("_dispData", "_lblTargetValue").Text);
			Assert.Equal("bead_door", Panel("_dispData", "_lblBeadDataValue").Text);
			Assert.Equal("Glue gun 1", Panel("_dispData", "_lblEquipmentValue").Text);
			// 110 % is T_ROB1's flow 1 with the global correction at 100 %; the product test below
			// shows the multiplication.
			Assert.Equal("110 %", Panel("_dispCorrFlow", "_lblFlow1CorrectionValue").Text);
			Assert.Equal("100 %", Panel("_dispCorrFlow", "_lblFlow2CorrectionValue").Text);
			Assert.Equal("OFF", Panel("_dispProgress", "_lblDispensingStatus").Text);
			Assert.Equal("Not active", Panel("_dispTestMode", "_lblTestMode").Text);
		}

		[Fact]
		public void ChoosingAnotherTaskMovesTheCheckAndRefreshesThePanels()
		{
			Start();
			System.Windows.Forms.MenuItem taskMenu = View.Menu.MenuItems[2];
			Assert.Equal(new[] { true, false }, taskMenu.MenuItems.Cast<System.Windows.Forms.MenuItem>().Select(item => item.Checked));

			// Clicking the second task item moves the check to it and refreshes every panel from
			// T_ROB2's data.
			taskMenu.MenuItems[1].PerformClick();

			Assert.Equal(new[] { false, true }, taskMenu.MenuItems.Cast<System.Windows.Forms.MenuItem>().Select(item => item.Checked));
			Assert.Equal("T_ROB2", Panel("_dispProgram", "_lblTaskValue").Text);
			Assert.Equal("SealRoof", Panel("_dispProgram", "_lblProgramValue").Text);
			Assert.Equal("bead_roof", Panel("_dispData", "_lblBeadDataValue").Text);
			Assert.Equal("Sealer 2", Panel("_dispData", "_lblEquipmentValue").Text);
			Assert.Equal("p200", Panel("_dispData", "_lblTargetValue").Text);
			// The target label now follows T_ROB2's int_dp_posname.
			Type("rapid T_ROB2 DPBASE int_dp_posname string \"p777\"");
			Assert.Equal("p777", Panel("_dispData", "_lblTargetValue").Text);
			// Equipment 2 shows flow 1 only.
			Assert.Equal("100 %", Panel("_dispCorrFlow", "_lblFlow1CorrectionValue").Text);
			Assert.Equal("", Panel("_dispCorrFlow", "_lblFlow2CorrectionValue").Text);
		}

		[Fact]
		public void PanelsFollowTheController()
		{
			Start();

			Type("signal doDp1Active 1");
			Assert.Equal("ON", Panel("_dispProgress", "_lblDispensingStatus").Text);
			Type("signal doDp1Active 0");
			Assert.Equal("OFF", Panel("_dispProgress", "_lblDispensingStatus").Text);

			// The dry run signal sets both the progress label and the test mode label to DRY;
			// clearing it restores Not active.
			Type("signal doDpDryRun 1");
			Assert.Equal("DRY", Panel("_dispProgress", "_lblDispensingStatus").Text);
			Assert.Equal("DRY", Panel("_dispTestMode", "_lblTestMode").Text);
			Type("signal doDpDryRun 0");
			Assert.Equal("Not active", Panel("_dispTestMode", "_lblTestMode").Text);

			// In dpdata the first number picks the equipment (2 gives Sealer 2), the string is the
			// bead and the next number is flow 1, shown as 90 % with the global correction at 100
			// %.
			Type("rapid T_ROB1 DPBASE int_dp_data dpdata [2,\"bead_seam\",90,100]", "rapid T_ROB1 DPBASE int_dp_posname string \"p30\"");
			Assert.Equal("Sealer 2", Panel("_dispData", "_lblEquipmentValue").Text);
			Assert.Equal("bead_seam", Panel("_dispData", "_lblBeadDataValue").Text);
			Assert.Equal("p30", Panel("_dispData", "_lblTargetValue").Text);
			Assert.Equal("90 %", Panel("_dispCorrFlow", "_lblFlow1CorrectionValue").Text);

			Type("rapid T_ROB1 DPBASE int_dp_data dpdata [2,\"bead_edge\",90,100]");
			Assert.Equal("bead_edge", Panel("_dispData", "_lblBeadDataValue").Text);
			// Changing only the flow, with the bead unchanged, still refreshes the flow label.
			Type("rapid T_ROB1 DPBASE int_dp_data dpdata [2,\"bead_edge\",80,100]");
			Assert.Equal("80 %", Panel("_dispCorrFlow", "_lblFlow1CorrectionValue").Text);

			// Flow corrections are enabled in Manual and test modes in Auto; a running execution
			// disables test modes as well.
			Assert.True(Panel("_dispCorrFlow", "_btnFlowCorrections").Enabled);
			Assert.False(Panel("_dispTestMode", "_btnTestModes").Enabled);
			Type("mode Auto");
			Assert.False(Panel("_dispCorrFlow", "_btnFlowCorrections").Enabled);
			Assert.True(Panel("_dispTestMode", "_btnTestModes").Enabled);
			Type("execution Running");
			Assert.False(Panel("_dispTestMode", "_btnTestModes").Enabled);
		}

		/// <summary>
		/// The first configuration is not well-formed XML, since the Task element is never closed;
		/// the second is well-formed but names no task. Each case expects its own message key.
		/// </summary>
		[Theory]
		[InlineData("<DispenseConfig><Task Name=\"T_ROB1\"></DispenseConfig>", "OPTGLD_MSGBOX_TXT_STARTUPCONFIGFILE")]
		[InlineData("<DispenseConfig />", "OPTGLD_MSGBOX_TXT_STARTUPNOK")]
		public void AFaultyConfigurationIsReportedAndCoversTheView(string config, string messageKey)
		{
			string path = Path.Combine(Path.GetDirectoryName(typeof(DispenseSystem).Assembly.Location), "DispenseConfig.xml");
			string goodConfig = File.ReadAllText(path);
			try
			{
				File.WriteAllText(path, config);
				Start();
			}
			finally
			{
				File.WriteAllText(path, goodConfig);
			}

			// The message box is the only open form besides the DispenseView.
			Form box = Application.OpenForms.Cast<Form>().Single(form => !(form is DispenseView));
			// Only the part of the resource text before its first '{' is compared, so StartsWith
			// matches whatever is filled into the placeholder.
			string expected = Field<DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager>(View, "_tpsRm").GetString(messageKey).Split('{')[0];
			Assert.StartsWith(expected, Controls(box).OfType<Label>().Single().Text);
			Controls(box).OfType<Button>().Single().PerformClick();
			Pump();

			// After the box is closed, _pnlError covers the whole 640 by 390 view and is its first
			// control.
			Panel error = Field<Panel>(View, "_pnlError");
			Assert.Equal(new Rectangle(0, 0, 640, 390), error.Bounds);
			Assert.Same(error, View.Controls[0]);
		}

		[Fact]
		public void FlowCorrectionIsTheProductOfTaskAndGlobalCorrection()
		{
			Start();
			Control flow1 = Panel("_dispCorrFlow", "_lblFlow1CorrectionValue");
			// Flow 1 is red at 110 % here, and black at exactly 100 % further down.
			Assert.Equal(Color.Red, flow1.ForeColor);

			// 110 % of 90 % is 99 %, shown in red.
			Type("signal aoDpGlobFl1Corr 90");
			((DRAVEVIO.Robotics.Tps.Taf.ITpsViewActivation)View).Activate();
			Assert.Equal("99 %", flow1.Text);
			Assert.Equal(Color.Red, flow1.ForeColor);

			// Exactly 100 % in both flows: the not-active text replaces the values.
			Type("signal aoDpGlobFl1Corr 100", "rapid T_ROB1 DPBASE int_dp_data dpdata [1,\"bead_door\",100,100]");
			((DRAVEVIO.Robotics.Tps.Taf.ITpsViewActivation)View).Activate();
			Assert.Equal("100 %", flow1.Text);
			Assert.Equal(Color.Black, flow1.ForeColor);
			Assert.False(flow1.Visible);
			Assert.True(Panel("_dispCorrFlow", "_lblState").Visible);
		}

		[Fact]
		public void DryRunOutranksNoEquipmentWhichOutranksTheActiveSignal()
		{
			Start();
			Control status = Panel("_dispProgress", "_lblDispensingStatus");
			Type("signal doDp1Active 1", "signal doDpDryRun 1");
			Assert.Equal("DRY", status.Text);

			// Equipment 0 with an empty bead gives OFF although doDp1Active is still 1, so no
			// equipment outranks the active signal.
			Type("rapid T_ROB1 DPBASE int_dp_data dpdata [0,\"\",100,100]", "signal doDpDryRun 0");
			Assert.Equal("OFF", status.Text);

			// With equipment 1 back and dry run switched on and off again, the still set
			// doDp1Active gives ON.
			Type("rapid T_ROB1 DPBASE int_dp_data dpdata [1,\"bead_door\",110,100]", "signal doDpDryRun 1", "signal doDpDryRun 0");
			Assert.Equal("ON", status.Text);
		}

		[Fact]
		public void WithTwoTasksOnlyTheCurrentEquipmentsActiveSignalCounts()
		{
			Start();
			Control status = Panel("_dispProgress", "_lblDispensingStatus");

			// T_ROB1 uses equipment 1, so doDp2Active alone leaves the status OFF.
			Type("signal doDp2Active 1");
			Assert.Equal("OFF", status.Text);
			Type("signal doDp1Active 1");
			Assert.Equal("ON", status.Text);
		}
	}
}
