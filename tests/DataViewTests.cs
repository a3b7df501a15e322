/*
 * Drives the data view opened from the main view's first menu item. Its combo box picks a task,
 * and its list view shows that task's beads with their values. Edit selects one bead row, fills
 * the view's only text box and clicks Apply. The tests check three things: an edit survives
 * closing and reopening the view, a task chosen there carries over to the main view through
 * Deactivate and Activate, and a blank value leaves the row as it was.
 */
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Processes.Dispense;
using DRAVEVIO.Robotics.Tps.Taf;
using Xunit;

namespace DRAVEVIO.Robotics.Processes.Dispense.Tests
{
	public class DataViewTests : PendantTest
	{
		/// <summary>
		/// Menu item 0 is the Data item, as the menu order checked in StatusViewTests shows.
		/// </summary>
		private DispenseViewData OpenData()
		{
			View.Menu.MenuItems[0].PerformClick();
			Pump();
			return OpenForm<DispenseViewData>();
		}

		/// <summary>
		/// Writes a value to the named bead of the data view's list.
		/// </summary>
		private static void Edit(DispenseViewData data, string bead, string value)
		{
			// Single throws unless the view has exactly one list view and one text box and exactly
			// one row carries the bead text, so a misspelt bead fails the test here rather than
			// editing nothing.
			ListView list = Controls(data).OfType<ListView>().Single();
			list.Items.Cast<ListViewItem>().Single(item => item.Text == bead).Selected = true;
			Controls(data).OfType<TextBox>().Single().Text = value;
			MenuItem(data, "Apply").PerformClick();
		}

		[Fact]
		public void BeadsOfTheChosenTaskAreListedAndWritten()
		{
			Start();
			DispenseViewData data = OpenData();
			ComboBox task = Controls(data).OfType<ComboBox>().Single();
			ListView list = Controls(data).OfType<ListView>().Single();
			Assert.Equal("T_ROB1", task.SelectedItem);
			// Column 0 holds the bead names and column 1 their values, in list order; T_ROB1 has
			// two beads and T_ROB2 has one.
			Assert.Equal(new[] { "bead_door", "bead_frame" }, Rows(list, 0));
			Assert.Equal(new[] { "[2.5,30,0]", "[3,25,0]" }, Rows(list, 1));

			task.SelectedItem = "T_ROB2";
			// The choice is also kept in the static DispenseViewData.SelectedTask, not only in the
			// combo box.
			Assert.Equal("T_ROB2", DispenseViewData.SelectedTask);
			Assert.Equal(new[] { "bead_roof" }, Rows(list, 0));

			Edit(data, "bead_roof", "[5,45,1]");
			Assert.Equal(new[] { "[5,45,1]" }, Rows(list, 1));
			Close(data);

			// Choosing T_ROB2 again in a fresh view shows the edited value, so Apply wrote it
			// beyond the closed form.
			DispenseViewData reopened = OpenData();
			Controls(reopened).OfType<ComboBox>().Single().SelectedItem = "T_ROB2";
			Assert.Equal(new[] { "[5,45,1]" }, Rows(Controls(reopened).OfType<ListView>().Single(), 1));
			Close(reopened);

			// With the view closed, a change of T_ROB1's int_dp_posname still reaches the main
			// view's target label.
			Type("rapid T_ROB1 DPBASE int_dp_posname string \"p40\"");
			Assert.Equal("p40", Panel("_dispData", "_lblTargetValue").Text);
		}

		[Fact]
		public void ATaskChosenInTheDataViewIsTakenOverWhenTheViewIsDeactivated()
		{
			Start();
			DispenseViewData data = OpenData();
			Controls(data).OfType<ComboBox>().Single().SelectedItem = "T_ROB2";

			((ITpsViewActivation)View).Deactivate();
			((ITpsViewActivation)View).Activate();
			Close(data);

			// Menu 2 is the Task menu; after Activate its second item is checked, so the task
			// chosen in the data view became the main view's task.
			Assert.Equal(new[] { false, true }, View.Menu.MenuItems[2].MenuItems.Cast<System.Windows.Forms.MenuItem>().Select(item => item.Checked));
			Assert.Equal("T_ROB2", Panel("_dispProgram", "_lblTaskValue").Text);
			Type("rapid T_ROB2 DPBASE int_dp_data dpdata [2,\"bead_edge\",100,100]");
			Assert.Equal("bead_edge", Panel("_dispData", "_lblBeadDataValue").Text);
		}

		[Fact]
		public void AnEmptyValueIsNotWritten()
		{
			Start();
			DispenseViewData data = OpenData();

			// Two spaces count as empty: after Apply the row keeps its first value.
			Edit(data, "bead_door", "  ");

			Assert.Equal("[2.5,30,0]", Rows(Controls(data).OfType<ListView>().Single(), 1)[0]);
		}
	}
}
