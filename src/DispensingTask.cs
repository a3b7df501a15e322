using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace DRAVEVIO.Robotics.Processes.Dispense
{
	/// <summary>
	/// One dispensing task of the controller. Module DPBASE of the task holds int_dp_data, the
	/// record [equipment number,"bead name",flow 1 correction %,flow 2 correction %], and
	/// int_dp_posname, the name of the current target. Equipment number 0 means no active
	/// equipment.
	/// </summary>
	public class DispensingTask : IDisposable
	{
		#region Fields
		private Controller _controller;
		private RapidData _dpData;
		private RapidData _dpPosName;
		private string _taskName;
		private string _programName = string.Empty;
		private string _currentEq = "0";
		private string _currentBead = string.Empty;
		private string _currentCorrF1 = "100";
		private string _currentCorrF2 = "100";
		#endregion

		#region Construction, Destruction
		public DispensingTask(Controller controller, string taskName)
		{
			_controller = controller;
			_taskName = taskName;
			_dpData = _controller.Rapid.GetRapidData(taskName, "DPBASE", "int_dp_data");
			_dpPosName = _controller.Rapid.GetRapidData(taskName, "DPBASE", "int_dp_posname");
			UpdateTaskData();
		}

		public void Dispose()
		{
			UnSubscribe();
			_dpData.Dispose();
			_dpPosName.Dispose();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Raised on the controller's thread when int_dp_posname changes.
		/// </summary>
		public event EventHandler TargetChanged;
		/// <summary>
		/// Raised on the controller's thread when the equipment number or a flow correction in
		/// int_dp_data changes.
		/// </summary>
		public event EventHandler EquipmentChanged;
		/// <summary>
		/// Raised on the controller's thread when the bead name in int_dp_data changes.
		/// </summary>
		public event EventHandler BeadChanged;

		public string TaskName
		{
			get { return _taskName; }
		}

		public string ProgramName
		{
			get { return _programName; }
		}

		public string CurrentEq
		{
			get { return _currentEq; }
		}

		public string CurrentBead
		{
			get { return _currentBead; }
		}

		public string CurrentCorrF1
		{
			get { return _currentCorrF1; }
		}

		public string CurrentCorrF2
		{
			get { return _currentCorrF2; }
		}
		#endregion

		#region Methods
		public void Subscribe()
		{
			UnSubscribe();
			_dpData.ValueChanged += new DataValueChangedEventHandler(DpData_ValueChanged);
			_dpPosName.ValueChanged += new DataValueChangedEventHandler(DpPosName_ValueChanged);
		}

		public void UnSubscribe()
		{
			_dpData.ValueChanged -= new DataValueChangedEventHandler(DpData_ValueChanged);
			_dpPosName.ValueChanged -= new DataValueChangedEventHandler(DpPosName_ValueChanged);
		}

		/// <summary>
		/// Reads the program name and int_dp_data again.
		/// </summary>
		public void UpdateTaskData()
		{
			_programName = _controller.Rapid.GetProgramName(_taskName);
			GetCurrentEqValue();
		}

		/// <summary>
		/// Reads int_dp_data again: equipment, bead and flow corrections.
		/// </summary>
		public void GetCurrentEqValue()
		{
			string[] fields = SplitRecord(_dpData.Value);
			_currentEq = fields[0];
			_currentBead = fields[1].Trim('"');
			_currentCorrF1 = fields[2];
			_currentCorrF2 = fields[3];
		}

		/// <summary>
		/// The fields of a RAPID record such as [1,"bead, a",110,100], split at the commas that
		/// are not in a string.
		/// </summary>
		private static string[] SplitRecord(string record)
		{
			List<string> fields = new List<string>();
			string text = record.Trim().TrimStart('[').TrimEnd(']');
			bool inString = false;
			int start = 0;
			for (int i = 0; i <= text.Length; i++)
			{
				if (i == text.Length || (text[i] == ',' && !inString))
				{
					fields.Add(text.Substring(start, i - start).Trim());
					start = i + 1;
				}
				else if (text[i] == '"')
				{
					inString = !inString;
				}
			}
			return fields.ToArray();
		}

		private void DpData_ValueChanged(object sender, DataValueChangedEventArgs e)
		{
			string oldEq = _currentEq;
			string oldBead = _currentBead;
			string oldCorrF1 = _currentCorrF1;
			string oldCorrF2 = _currentCorrF2;
			GetCurrentEqValue();
			if (_currentEq != oldEq || _currentCorrF1 != oldCorrF1 || _currentCorrF2 != oldCorrF2)
				Raise(EquipmentChanged);
			if (_currentBead != oldBead)
				Raise(BeadChanged);
		}

		private void DpPosName_ValueChanged(object sender, DataValueChangedEventArgs e)
		{
			Raise(TargetChanged);
		}

		private void Raise(EventHandler handler)
		{
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
		#endregion
	}
}
