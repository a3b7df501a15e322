// Stand-in for the controller SDK's Controller: every instance is a handle of the one simulated
// controller of the process (ControllerSimulation).
using System;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace DRAVEVIO.Robotics.Controllers
{
	public enum ControllerOperatingMode
	{
		Manual,
		Auto
	}

	public class Controller : IDisposable
	{
		private Rapid _rapid = new Rapid();
		private IOSystem _ioSystem = new IOSystem();
		private EventLog _eventLog = new EventLog();
		private IDisposable _modeWatch;

		public Controller()
		{
			_modeWatch = ControllerSimulation.Watch("mode", delegate(object value)
			{
				EventHandler handler = OperatingModeChanged;
				if (handler != null)
					handler(this, EventArgs.Empty);
			});
		}

		public event EventHandler OperatingModeChanged;

		public ControllerOperatingMode OperatingMode
		{
			get { return (ControllerOperatingMode)Enum.Parse(typeof(ControllerOperatingMode), ControllerSimulation.Get("mode")); }
		}

		public Rapid Rapid
		{
			get { return _rapid; }
		}

		public IOSystem IOSystem
		{
			get { return _ioSystem; }
		}

		public EventLog EventLog
		{
			get { return _eventLog; }
		}

		public void Dispose()
		{
			_modeWatch.Dispose();
			_rapid.Dispose();
			_eventLog.Dispose();
		}
	}
}
