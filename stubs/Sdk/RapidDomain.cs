// Stand-in for the controller SDK's RAPID domain: program execution, program names and RAPID data
// of the simulated controller (ControllerSimulation), values read and written as RAPID text.
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
	public enum ExecutionStatus
	{
		Stopped,
		Running
	}

	public delegate void DataValueChangedEventHandler(object sender, DataValueChangedEventArgs e);

	public class DataValueChangedEventArgs : EventArgs
	{
	}

	public class Rapid
	{
		private IDisposable _executionWatch;

		internal Rapid()
		{
			_executionWatch = ControllerSimulation.Watch("execution", delegate(object value)
			{
				EventHandler handler = ExecutionStatusChanged;
				if (handler != null)
					handler(this, EventArgs.Empty);
			});
		}

		public event EventHandler ExecutionStatusChanged;

		public ExecutionStatus ExecutionStatus
		{
			get { return (ExecutionStatus)Enum.Parse(typeof(ExecutionStatus), ControllerSimulation.Get("execution")); }
		}

		/// <summary>
		/// The name of the program loaded in the task; null when it has none.
		/// </summary>
		public string GetProgramName(string task)
		{
			return ControllerSimulation.Get("program/" + task);
		}

		public RapidData GetRapidData(string task, string module, string name)
		{
			return new RapidData(name, ControllerSimulation.RapidKey(task, module, name));
		}

		/// <summary>
		/// The task's RAPID data of one type, in name order.
		/// </summary>
		public RapidData[] GetRapidDataOfType(string task, string type)
		{
			List<RapidData> data = new List<RapidData>();
			foreach (string key in ControllerSimulation.RapidKeysOfType(task, type))
				data.Add(new RapidData(key.Substring(key.LastIndexOf('/') + 1), key));
			return data.ToArray();
		}

		internal void Dispose()
		{
			_executionWatch.Dispose();
		}
	}

	/// <summary>
	/// A handle of one RAPID data; its value is null while the controller has no such data.
	/// </summary>
	public class RapidData : IDisposable
	{
		private string _name;
		private string _key;
		private IDisposable _valueWatch;

		internal RapidData(string name, string key)
		{
			_name = name;
			_key = key;
			_valueWatch = ControllerSimulation.Watch(key, delegate(object value)
			{
				DataValueChangedEventHandler handler = ValueChanged;
				if (handler != null)
					handler(this, new DataValueChangedEventArgs());
			});
		}

		public event DataValueChangedEventHandler ValueChanged;

		public string Name
		{
			get { return _name; }
		}

		public string Value
		{
			get { return ControllerSimulation.Get(_key); }
			set { ControllerSimulation.Set(_key, value, null); }
		}

		public void Dispose()
		{
			_valueWatch.Dispose();
		}
	}
}
