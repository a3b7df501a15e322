using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.Processes.Dispense
{
	/// <summary>
	/// The fault view: the dispense category's messages numbered 800 to 1000, newest first, each
	/// with its type, number and title.
	/// </summary>
	public class DispenseViewEventLog : DispenseMasterDialog
	{
		#region Fields
		/// <summary>
		/// Event log category of the dispensing messages.
		/// </summary>
		public const int DispenseCategory = 11;

		private ListView _lvMessages;
		#endregion

		#region Construction
		public DispenseViewEventLog(DispenseSystem dpSys, TpsResourceManager tpsRm)
			: base(dpSys, tpsRm)
		{
			InitializeComponentNoDesigner();
			DisplayMessages();
		}

		private void InitializeComponentNoDesigner()
		{
			Text = _tpsRm.GetString("OPTGLD_MAIN_GRBOX_FAULTSTATUS");
			_lvMessages = CreateListView(new Rectangle(8, 8, 624, 300),
				"OPTGLD_EVENTLOG_COL_TYPE", "OPTGLD_EVENTLOG_COL_NUMBER", "OPTGLD_EVENTLOG_COL_TITLE");
			CancelItemEnabled = true;
		}
		#endregion

		#region Messages
		private void DisplayMessages()
		{
			List<EventLogMessage> messages = new List<EventLogMessage>();
			using (Controller controller = new Controller())
			using (EventLogCategory category = controller.EventLog.GetCategory(DispenseCategory))
			{
				foreach (EventLogMessage message in category.Messages)
				{
					if (message.Number >= 800 && message.Number <= 1000)
						messages.Add(message);
				}
			}
			// Newest first: the highest sequence number is the message written last.
			messages.Sort(delegate(EventLogMessage a, EventLogMessage b) { return b.SequenceNumber.CompareTo(a.SequenceNumber); });

			foreach (EventLogMessage message in messages)
			{
				_lvMessages.Items.Add(new ListViewItem(new string[] {
					_tpsRm.GetString("OPTGLD_EVENTLOG_TXT_" + message.Type.ToString().ToUpperInvariant()),
					message.Number.ToString(), message.Title }));
			}
		}
		#endregion
	}
}
