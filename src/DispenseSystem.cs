using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Processes.Dispense
{
	/// <summary>
	/// The dispensing system of the controller as DispenseConfig.xml describes it: its tasks, its
	/// equipment and the global state. The configuration is read on first use, so that a faulty
	/// file is reported by whoever uses the system first.
	/// </summary>
	public class DispenseSystem : IDisposable
	{
		#region Fields
		/// <summary>
		/// Set when the view is uninstalled, so that a late ReadyChanged does not start it again.
		/// </summary>
		public static bool AbortInit = false;

		private SynchronizationContext _syncContext;
		private Controller _controller;
		private bool _loaded = false;
		private bool _ready = false;
		private GlobalState _globalState;
		private ArrayList _dispensingTasks = new ArrayList();
		private List<Equipment> _equipments = new List<Equipment>();
		private List<GuiConfig_Equipment> _guiConfigs = new List<GuiConfig_Equipment>();
		#endregion

		#region Construction, Destruction
		public DispenseSystem()
		{
			_syncContext = SynchronizationContext.Current;
		}

		/// <summary>
		/// Releases the controller handles of the system, its tasks and its equipment.
		/// </summary>
		public void Dispose()
		{
			foreach (DispensingTask task in _dispensingTasks)
				task.Dispose();
			foreach (Equipment equipment in _equipments)
				equipment.Dispose();
			if (_globalState != null)
				_globalState.Dispose();
			if (_controller != null)
				_controller.Dispose();
			_dispensingTasks.Clear();
			_equipments.Clear();
			_controller = null;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Raised on the thread that created the system, once it is loaded and has read the
		/// controller.
		/// </summary>
		public event EventHandler ReadyChanged;

		public bool Ready
		{
			get { return _ready; }
		}

		public GlobalState GlobalState
		{
			get { Load(); return _globalState; }
		}

		/// <summary>
		/// The dispensing tasks in configuration order; the first is the default task.
		/// </summary>
		public ArrayList DispensingTasks
		{
			get { Load(); return _dispensingTasks; }
		}

		public int NoOfDpTasks
		{
			get { return DispensingTasks.Count; }
		}

		public List<Equipment> Equipments
		{
			get { Load(); return _equipments; }
		}

		public List<GuiConfig_Equipment> GuiConfigs
		{
			get { Load(); return _guiConfigs; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// The configured name of the equipment, after its number when withNumber is set; empty
		/// for an equipment that is not configured.
		/// </summary>
		public string GetCustomizedEquipmentName(int eqNo, bool withNumber)
		{
			foreach (Equipment equipment in Equipments)
			{
				if (equipment.EqNo == eqNo)
					return withNumber ? eqNo + " " + equipment.Name : equipment.Name;
			}
			return string.Empty;
		}

		/// <summary>
		/// Reads the configuration once, connects the controller handles and reads their values.
		/// A system without a dispensing task does not become ready.
		/// </summary>
		private void Load()
		{
			if (_loaded)
				return;
			_loaded = true;

			XmlDocument config = new XmlDocument();
			config.Load(Path.Combine(Path.GetDirectoryName(typeof(DispenseSystem).Assembly.Location), "DispenseConfig.xml"));

			_controller = new Controller();
			_globalState = new GlobalState(_controller);
			foreach (XmlElement task in config.DocumentElement.SelectNodes("Task"))
			{
				_dispensingTasks.Add(new DispensingTask(_controller, task.GetAttribute("Name")));
			}
			foreach (XmlElement equipment in config.DocumentElement.SelectNodes("Equipment"))
			{
				Equipment eq = new Equipment(_controller, equipment);
				_equipments.Add(eq);
				_guiConfigs.Add(new GuiConfig_Equipment(eq.EqNo, bool.Parse(equipment.GetAttribute("ViewFlow1")), bool.Parse(equipment.GetAttribute("ViewFlow2"))));
			}

			if (_dispensingTasks.Count == 0)
				return;
			_ready = true;
			_syncContext.Post(new SendOrPostCallback(OnReadyChanged), null);
		}

		private void OnReadyChanged(object state)
		{
			EventHandler handler = ReadyChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
		#endregion
	}
}
