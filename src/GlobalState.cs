using System;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace DRAVEVIO.Robotics.Processes.Dispense
{
	/// <summary>
	/// Operating mode of the controller.
	/// </summary>
	public enum CtrlOperatingMode
	{
		Manual,
		Auto
	}

	/// <summary>
	/// The state of the controller that all dispensing tasks share: operating mode, program
	/// execution, dry run and the global flow corrections. Its events come on the controller's
	/// thread, after the new value has been read.
	/// </summary>
	public class GlobalState : IDisposable
	{
		#region Fields
		private Controller _controller;
		private Signal _dryRunSignal;
		private Signal _fl1CorrSignal;
		private Signal _fl2CorrSignal;
		private CtrlOperatingMode _operatingMode;
		private bool _isExecuting;
		private bool _isDry;
		private int _globalFl1Corr;
		private int _globalFl2Corr;
		private string _selectedTask;
		#endregion

		#region Construction, Destruction
		public GlobalState(Controller controller)
		{
			_controller = controller;
			_dryRunSignal = _controller.IOSystem.GetSignal("doDpDryRun");
			_fl1CorrSignal = _controller.IOSystem.GetSignal("aoDpGlobFl1Corr");
			_fl2CorrSignal = _controller.IOSystem.GetSignal("aoDpGlobFl2Corr");
			UpdateGlobalData();

			_controller.OperatingModeChanged += new EventHandler(Controller_OperatingModeChanged);
			_controller.Rapid.ExecutionStatusChanged += new EventHandler(Rapid_ExecutionStatusChanged);
			_dryRunSignal.Changed += new EventHandler(DryRunSignal_Changed);
		}

		public void Dispose()
		{
			_controller.OperatingModeChanged -= new EventHandler(Controller_OperatingModeChanged);
			_controller.Rapid.ExecutionStatusChanged -= new EventHandler(Rapid_ExecutionStatusChanged);
			_dryRunSignal.Changed -= new EventHandler(DryRunSignal_Changed);
			_dryRunSignal.Dispose();
			_fl1CorrSignal.Dispose();
			_fl2CorrSignal.Dispose();
		}
		#endregion

		#region Properties
		public event EventHandler OperatingModeChanged;
		public event EventHandler ExecutionStatusChanged;
		/// <summary>
		/// Raised when dry run is switched on or off.
		/// </summary>
		public event EventHandler SimulatedChanged;

		public CtrlOperatingMode OperatingMode
		{
			get { return _operatingMode; }
		}

		public bool IsExecuting
		{
			get { return _isExecuting; }
		}

		/// <summary>
		/// Dry run: the program runs without dispensing. Setting it writes the dry-run signal.
		/// </summary>
		public bool IsDry
		{
			get { return _isDry; }
			set { _dryRunSignal.Value = value ? 1 : 0; }
		}

		/// <summary>
		/// Global correction of flow 1 in %; setting it writes the controller's signal.
		/// </summary>
		public int GlobalFl1Corr
		{
			get { return _globalFl1Corr; }
			set
			{
				_fl1CorrSignal.Value = value;
				_globalFl1Corr = value;
			}
		}

		/// <summary>
		/// Global correction of flow 2 in %; setting it writes the controller's signal.
		/// </summary>
		public int GlobalFl2Corr
		{
			get { return _globalFl2Corr; }
			set
			{
				_fl2CorrSignal.Value = value;
				_globalFl2Corr = value;
			}
		}

		/// <summary>
		/// Name of the task the view shows.
		/// </summary>
		public string SelectedTask
		{
			get { return _selectedTask; }
			set { _selectedTask = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Reads every value from the controller again.
		/// </summary>
		public void UpdateGlobalData()
		{
			ReadOperatingMode();
			ReadExecutionStatus();
			ReadDryRun();
			_globalFl1Corr = (int)_fl1CorrSignal.Value;
			_globalFl2Corr = (int)_fl2CorrSignal.Value;
		}

		private void ReadOperatingMode()
		{
			_operatingMode = (_controller.OperatingMode == ControllerOperatingMode.Auto) ? CtrlOperatingMode.Auto : CtrlOperatingMode.Manual;
		}

		private void ReadExecutionStatus()
		{
			_isExecuting = _controller.Rapid.ExecutionStatus == ExecutionStatus.Running;
		}

		private void ReadDryRun()
		{
			_isDry = _dryRunSignal.Value != 0;
		}

		private void Raise(EventHandler handler)
		{
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		private void Controller_OperatingModeChanged(object sender, EventArgs e)
		{
			ReadOperatingMode();
			Raise(OperatingModeChanged);
		}

		private void Rapid_ExecutionStatusChanged(object sender, EventArgs e)
		{
			ReadExecutionStatus();
			Raise(ExecutionStatusChanged);
		}

		private void DryRunSignal_Changed(object sender, EventArgs e)
		{
			ReadDryRun();
			Raise(SimulatedChanged);
		}
		#endregion
	}
}
