/*
 * Tests the test modes view opened by the main view's test mode button. In Auto mode with
 * execution stopped, its Switch dry run item toggles dry run. The view shows this as ON or OFF,
 * and the main view's progress and test mode labels show DRY.
 */
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Processes.Dispense;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;

namespace DRAVEVIO.Robotics.Processes.Dispense.Tests
{
	public class TestModesTests : PendantTest
	{
		private DispenseViewTestModes OpenTestModes()
		{
			((System.Windows.Forms.Button)Panel("_dispTestMode", "_btnTestModes")).PerformClick();
			Pump();
			return OpenForm<DispenseViewTestModes>();
		}

		[Fact]
		public void DryRunIsSwitchedInAutoMode()
		{
			// Auto is set before Start, since in Manual the test mode button is disabled, as
			// StatusViewTests checks.
			Type("mode Auto");
			Start();
			DispenseViewTestModes view = OpenTestModes();
			TpsLabel dryRun = Field<TpsLabel>(view, "_lblDryRunValue");
			Assert.Equal("OFF", dryRun.Text);

			MenuItem(view, "Switch dry run").PerformClick();
			Assert.Equal("ON", dryRun.Text);
			Close(view);
			Assert.Equal("DRY", Panel("_dispProgress", "_lblDispensingStatus").Text);
			Assert.Equal("DRY", Panel("_dispTestMode", "_lblTestMode").Text);

			view = OpenTestModes();
			MenuItem(view, "Switch dry run").PerformClick();
			// Dry run is switched back off before Manual disables the item; after closing, the
			// labels return to OFF and Not active and the button is disabled again.
			Type("mode Manual");
			Assert.False(MenuItem(view, "Switch dry run").Enabled);
			Close(view);
			Assert.Equal("OFF", Panel("_dispProgress", "_lblDispensingStatus").Text);
			Assert.Equal("Not active", Panel("_dispTestMode", "_lblTestMode").Text);
			Assert.False(Panel("_dispTestMode", "_btnTestModes").Enabled);
		}

		[Fact]
		public void SwitchingNeedsAutoModeAndNoExecution()
		{
			Type("mode Auto");
			Start();
			DispenseViewTestModes view = OpenTestModes();

			// Even in Auto, a running execution disables the item, and stopping enables it again.
			Type("execution Running");
			Assert.False(MenuItem(view, "Switch dry run").Enabled);
			Type("execution Stopped");
			Assert.True(MenuItem(view, "Switch dry run").Enabled);
		}
	}
}
