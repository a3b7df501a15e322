/*
 * Checks the main view's fault panel against error signals and category 11 event log messages.
 * While an Err signal is 1, the status shows the number and title of the newest category 11
 * message in red, with the message type picture visible. Otherwise it shows "No error". The fault
 * view opened from the panel's button lists messages with type in column 0 and number in column 1,
 * newest first.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Processes.Dispense;
using Xunit;

namespace DRAVEVIO.Robotics.Processes.Dispense.Tests
{
	public class FaultStatusTests : PendantTest
	{
		[Fact]
		public void ErrorSignalShowsTheNewestDispenseFaultAndTheFaultView()
		{
			Start();
			Control status = Panel("_dispFault", "_lblFaultStatus");
			Assert.Equal("No error", status.Text);

			Type("signal diDp1PumpErr 1");
			// 850 and 801 are messages the simulation already holds before the test writes any.
			Assert.Equal("850 Glue temperature too high", status.Text);
			Assert.Equal(Color.Red, status.ForeColor);
			Assert.True(Panel("_dispFault", "_picBoxMessageType").Visible);

			Type("message 11 900 Warning Nozzle clogged");
			Assert.Equal("900 Nozzle clogged", status.Text);
			// Neither message replaces 900, and neither appears in the fault list checked below.
			Type("message 11 1200 Failure Out of range", "message 12 901 Failure Other category");
			Assert.Equal("900 Nozzle clogged", status.Text);

			// Clearing the only set Err signal brings back "No error" even though messages remain.
			Type("signal diDp1PumpErr 0");
			Assert.Equal("No error", status.Text);

			((Button)Panel("_dispFault", "_btnFaultStatus")).PerformClick();
			Pump();
			DispenseViewEventLog faults = OpenForm<DispenseViewEventLog>();
			ListView list = Controls(faults).OfType<ListView>().Single();
			Assert.Equal(new[] { "900", "850", "801" }, Rows(list, 1).Take(3));
			Assert.Equal(new[] { "Warning", "Failure", "Warning" }, Rows(list, 0).Take(3));
			Assert.DoesNotContain("1200", Rows(list, 1));
			Assert.DoesNotContain("901", Rows(list, 1));
			Assert.DoesNotContain("120", Rows(list, 1));

			Close(faults);
			Assert.True(faults.IsDisposed);
		}

		[Fact]
		public void OnlyErrSignalsCountAndTheLastWrittenFaultIsTheNewest()
		{
			// These messages are written before Start and still count; 810, written last, is taken
			// as newest although 950 has the larger number.
			Type("message 11 950 Failure Hose burst", "message 11 810 Warning Level low");
			Start();
			Control status = Panel("_dispFault", "_lblFaultStatus");

			// The ready signals are 1, but they are no error signals.
			Assert.Equal("No error", status.Text);

			Type("signal diDp2PumpErr 1");
			Assert.Equal("810 Level low", status.Text);
		}
	}
}
