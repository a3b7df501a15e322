/*
 * Tests the process signals view opened from the Signals menu item. Its list shows seven dispense
 * signals, with the name in column 1 and the value in column 2, and follows changes of the
 * simulated signals. Its Switch 0/1 item flips the selected signal, but only in Manual mode.
 */
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Processes.Dispense;
using Xunit;

namespace DRAVEVIO.Robotics.Processes.Dispense.Tests
{
	public class SignalsViewTests : PendantTest
	{
		private DispenseViewProcess OpenSignals()
		{
			View.Menu.MenuItems[1].PerformClick();
			Pump();
			return OpenForm<DispenseViewProcess>();
		}

		[Fact]
		public void SignalsListFollowsAndSwitchesTheControllerInManualMode()
		{
			Start();
			DispenseViewProcess signals = OpenSignals();
			ListView list = Controls(signals).OfType<ListView>().Single();
			Assert.Equal(new[] { "doDp1Active", "diDp1Ready", "diDp1PumpErr", "diDp1PressureErr", "doDp2Active", "diDp2Ready", "diDp2PumpErr" }, Rows(list, 1));
			Assert.Equal(new[] { "0", "1", "0", "0", "0", "1", "0" }, Rows(list, 2));

			Type("signal diDp1PumpErr 1");
			// Row 2 is diDp1PumpErr; the list updated while open, without reopening.
			Assert.Equal("1", Rows(list, 2)[2]);

			list.Items[0].Selected = true;
			MenuItem(signals, "Switch 0/1").PerformClick();
			Assert.Equal("1", Rows(list, 2)[0]);
			// The switch reached the controller itself: a fresh Controller reads 1 for
			// doDp1Active.
			Assert.Equal(1, new Controller().IOSystem.GetSignal("doDp1Active").Value);

			Close(signals);
			Assert.True(signals.IsDisposed);
			// After closing, the main view shows ON for the doDp1Active just switched on, and
			// follows it back to OFF.
			Assert.Equal("ON", Panel("_dispProgress", "_lblDispensingStatus").Text);
			Type("signal doDp1Active 0");
			Assert.Equal("OFF", Panel("_dispProgress", "_lblDispensingStatus").Text);
		}

		[Fact]
		public void SignalsCannotBeSwitchedInAuto()
		{
			Start();
			Type("mode Auto");
			DispenseViewProcess signals = OpenSignals();

			Assert.False(MenuItem(signals, "Switch 0/1").Enabled);
		}
	}
}
