using System;
using System.Collections.Generic;
using System.Xml;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;

namespace DRAVEVIO.Robotics.Processes.Dispense
{
	/// <summary>
	/// One dispensing equipment of DispenseConfig.xml: its number, customized name, active signal
	/// and status signals.
	/// </summary>
	public class Equipment : IDisposable
	{
		#region Fields
		private int _eqNo;
		private string _name;
		private ActiveSignal _activeSignal = null;
		private List<StatusSignal> _statusSignals = new List<StatusSignal>();
		#endregion

		#region Construction, Destruction
		public Equipment(Controller controller, XmlElement config)
		{
			_eqNo = int.Parse(config.GetAttribute("Number"));
			_name = config.GetAttribute("Name");
			foreach (XmlElement signal in config.SelectNodes("ActiveSignal"))
				_activeSignal = new ActiveSignal(controller, signal, _eqNo);
			foreach (XmlElement signal in config.SelectNodes("StatusSignal"))
				_statusSignals.Add(new StatusSignal(controller, signal));
		}

		public void Dispose()
		{
			if (_activeSignal != null)
				_activeSignal.Dispose();
			foreach (StatusSignal signal in _statusSignals)
				signal.Dispose();
		}
		#endregion

		#region Properties
		public int EqNo
		{
			get { return _eqNo; }
		}

		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Null when the equipment has no active signal.
		/// </summary>
		public ActiveSignal ActiveSignal
		{
			get { return _activeSignal; }
		}

		public List<StatusSignal> StatusSignals
		{
			get { return _statusSignals; }
		}
		#endregion

		#region Methods
		public void SubscribeActiveSig()
		{
			if (_activeSignal != null)
				_activeSignal.Subscribe();
		}

		public void UnSubscribeActiveSig()
		{
			if (_activeSignal != null)
				_activeSignal.UnSubscribe();
		}

		public void UpdateActiveSignalValue()
		{
			if (_activeSignal != null)
				_activeSignal.UpdateValue();
		}

		public void UpdateAllSignalValues()
		{
			UpdateActiveSignalValue();
			foreach (StatusSignal signal in _statusSignals)
				signal.UpdateValue();
		}
		#endregion
	}

	/// <summary>
	/// A controller signal of an equipment, under the default name of DispenseConfig.xml. Value
	/// follows the controller while the signal is subscribed; setting it writes the controller.
	/// </summary>
	public abstract class EquipmentSignal : IDisposable
	{
		#region Fields
		private Signal _signal;
		private string _defaultName;
		private float _value;
		#endregion

		#region Construction, Destruction
		protected EquipmentSignal(Controller controller, XmlElement config)
		{
			_defaultName = config.GetAttribute("DefaultName");
			_signal = controller.IOSystem.GetSignal(config.GetAttribute("Signal"));
			UpdateValue();
		}

		public void Dispose()
		{
			UnSubscribe();
			_signal.Dispose();
		}
		#endregion

		#region Properties
		public string DefaultName
		{
			get { return _defaultName; }
		}

		/// <summary>
		/// Name of the signal on the controller.
		/// </summary>
		public string Name
		{
			get { return _signal.Name; }
		}

		public float Value
		{
			get { return _value; }
			set
			{
				_value = value;
				_signal.Value = value;
			}
		}
		#endregion

		#region Methods
		public void Subscribe()
		{
			UnSubscribe();
			_signal.Changed += new EventHandler(Signal_Changed);
		}

		public void UnSubscribe()
		{
			_signal.Changed -= new EventHandler(Signal_Changed);
		}

		public void UpdateValue()
		{
			_value = _signal.Value;
		}

		/// <summary>
		/// Raises the signal's own change event; called on the controller's thread.
		/// </summary>
		protected abstract void OnValueChanged();

		private void Signal_Changed(object sender, EventArgs e)
		{
			UpdateValue();
			OnValueChanged();
		}
		#endregion
	}

	/// <summary>
	/// The signal that is set while the equipment dispenses.
	/// </summary>
	public class ActiveSignal : EquipmentSignal
	{
		private int _eqNumber;

		public ActiveSignal(Controller controller, XmlElement config, int eqNumber) : base(controller, config)
		{
			_eqNumber = eqNumber;
		}

		public event EventHandler ActiveSignalChanged;

		public int EqNumber
		{
			get { return _eqNumber; }
		}

		protected override void OnValueChanged()
		{
			EventHandler handler = ActiveSignalChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// A status signal of the equipment; error signals have a default name ending in Err.
	/// </summary>
	public class StatusSignal : EquipmentSignal
	{
		public StatusSignal(Controller controller, XmlElement config) : base(controller, config)
		{
		}

		public event EventHandler StatusSignalChanged;

		protected override void OnValueChanged()
		{
			EventHandler handler = StatusSignalChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Which flow corrections the view shows for an equipment.
	/// </summary>
	public class GuiConfig_Equipment
	{
		private int _eqNo;
		private bool _viewFlow1;
		private bool _viewFlow2;

		public GuiConfig_Equipment(int eqNo, bool viewFlow1, bool viewFlow2)
		{
			_eqNo = eqNo;
			_viewFlow1 = viewFlow1;
			_viewFlow2 = viewFlow2;
		}

		public int EqNo
		{
			get { return _eqNo; }
		}

		public bool ViewFlow1
		{
			get { return _viewFlow1; }
		}

		public bool ViewFlow2
		{
			get { return _viewFlow2; }
		}
	}
}
