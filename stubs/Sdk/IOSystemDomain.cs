// Stand-in for the controller SDK's IO system: the signals of the simulated controller
// (ControllerSimulation).
using System;
using System.Globalization;

namespace DRAVEVIO.Robotics.Controllers.IOSystemDomain
{
	public class IOSystem
	{
		/// <summary>
		/// A handle of the named signal; null when the controller has no such signal.
		/// </summary>
		public Signal GetSignal(string name)
		{
			if (ControllerSimulation.Get("signal/" + name) == null)
				return null;
			return new Signal(name);
		}
	}

	public class Signal : IDisposable
	{
		private string _name;
		private IDisposable _valueWatch;

		internal Signal(string name)
		{
			_name = name;
			_valueWatch = ControllerSimulation.Watch("signal/" + name, delegate(object value)
			{
				EventHandler handler = Changed;
				if (handler != null)
					handler(this, EventArgs.Empty);
			});
		}

		public event EventHandler Changed;

		public string Name
		{
			get { return _name; }
		}

		public float Value
		{
			get { return float.Parse(ControllerSimulation.Get("signal/" + _name), CultureInfo.InvariantCulture); }
			set { ControllerSimulation.Set("signal/" + _name, value.ToString(CultureInfo.InvariantCulture), null); }
		}

		public void Dispose()
		{
			_valueWatch.Dispose();
		}
	}

	/// <summary>
	/// A signal of values 0 and 1; the view names the type but reads every signal as a Signal.
	/// </summary>
	public class DigitalSignal : Signal
	{
		internal DigitalSignal(string name) : base(name)
		{
		}
	}
}
