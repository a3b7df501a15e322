/*
 * Exercises the flow correction view opened by the main view's flow correction button. Its two
 * text boxes start at 100, the global corrections. Apply writes the first box to the
 * aoDpGlobFl1Corr signal, and it is enabled only in Manual mode with execution stopped.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Processes.Dispense;
using Xunit;

namespace DRAVEVIO.Robotics.Processes.Dispense.Tests
{
	public class FlowCorrectionTests : PendantTest
	{
		private DispenseViewFlowCorrection OpenFlowCorrection()
		{
			((Button)Panel("_dispCorrFlow", "_btnFlowCorrections")).PerformClick();
			Pump();
			return OpenForm<DispenseViewFlowCorrection>();
		}

		[Fact]
		public void GlobalFlowCorrectionIsChangedInManualMode()
		{
			Start();
			DispenseViewFlowCorrection view = OpenFlowCorrection();
			TextBox[] boxes = Controls(view).OfType<TextBox>().ToArray();
			Assert.Equal(new[] { "100", "100" }, boxes.Select(box => box.Text));

			boxes[0].Text = "90";
			MenuItem(view, "Apply").PerformClick();
			// A value that is not a number is not written, and the box goes back to the last
			// applied value, 90.
			boxes[0].Text = "9x";
			MenuItem(view, "Apply").PerformClick();
			Assert.Equal("90", boxes[0].Text);
			// A fresh Controller reads the same simulated signal, so the value reached the
			// controller and not only the form.
			Assert.Equal(90, new Controller().IOSystem.GetSignal("aoDpGlobFl1Corr").Value);

			Type("mode Auto");
			Assert.False(MenuItem(view, "Apply").Enabled);
			Assert.False(boxes[0].Enabled);

			Close(view);
			// 99 % is T_ROB1's 110 % times the global 90 %; in Auto the button that opens this
			// view is disabled.
			Assert.Equal("99 %", Panel("_dispCorrFlow", "_lblFlow1CorrectionValue").Text);
			Assert.Equal(Color.Red, Panel("_dispCorrFlow", "_lblFlow1CorrectionValue").ForeColor);
			Assert.False(Panel("_dispCorrFlow", "_btnFlowCorrections").Enabled);
		}

		[Fact]
		public void ChangingNeedsManualModeAndNoExecution()
		{
			Start();
			DispenseViewFlowCorrection view = OpenFlowCorrection();

			// Mode stays Manual here, so only the running execution disables Apply, and stopping
			// enables it again.
			Type("execution Running");
			Assert.False(MenuItem(view, "Apply").Enabled);
			Type("execution Stopped");
			Assert.True(MenuItem(view, "Apply").Enabled);
		}
	}
}
