// Stand-in for a robot controller: one simulated controller per process, whose state is set by text
// commands, one a line. Every handle of the controller SDK stand-in reads this one state and is
// told of each change at once, on the thread that applied the command.
using System;
using System.Collections.Generic;
using System.Globalization;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;

namespace DRAVEVIO.Robotics.Controllers
{
	/// <summary>
	/// The state of the simulated controller. Commands:
	/// mode Manual|Auto; execution Stopped|Running; program &lt;task&gt; &lt;program name&gt;;
	/// rapid &lt;task&gt; &lt;module&gt; &lt;name&gt; &lt;type&gt; &lt;value as RAPID writes it&gt;;
	/// signal &lt;name&gt; &lt;value&gt;; message &lt;category id&gt; &lt;number&gt; Information|Warning|Failure &lt;title&gt;.
	/// A line starting with # is a comment.
	/// </summary>
	public static class ControllerSimulation
	{
		private static readonly object _lock = new object();
		private static readonly Dictionary<string, string> _values = new Dictionary<string, string>();
		private static readonly Dictionary<string, string> _rapidTypes = new Dictionary<string, string>();
		private static readonly List<EventLogMessage> _messages = new List<EventLogMessage>();
		private static readonly List<KeyValuePair<string, Action<object>>> _watchers = new List<KeyValuePair<string, Action<object>>>();
		private static int _sequenceNumber;

		static ControllerSimulation()
		{
			_values["mode"] = ControllerOperatingMode.Manual.ToString();
			_values["execution"] = RapidDomain.ExecutionStatus.Stopped.ToString();
		}

		/// <summary>
		/// Applies one command line; a malformed line throws and changes nothing.
		/// </summary>
		public static void Apply(string line)
		{
			string text = line.Trim();
			if (text.Length == 0 || text.StartsWith("#"))
				return;
			string[] words = text.Split(new char[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
			int count = ArgumentCount(words[0]);
			string[] args = (words.Length > 1) ? words[1].Split(new char[] { ' ', '\t' }, count, StringSplitOptions.RemoveEmptyEntries) : new string[0];
			if (args.Length < count)
				throw new ArgumentException("Too few words in: " + line);

			switch (words[0])
			{
				case "mode":
					Set("mode", Parse<ControllerOperatingMode>(args[0]).ToString(), null);
					break;
				case "execution":
					Set("execution", Parse<RapidDomain.ExecutionStatus>(args[0]).ToString(), null);
					break;
				case "program":
					Set("program/" + args[0], args[1], null);
					break;
				case "rapid":
					Set(RapidKey(args[0], args[1], args[2]), args[4], args[3]);
					break;
				case "signal":
					Set("signal/" + args[0], float.Parse(args[1], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture), null);
					break;
				case "message":
					AddMessage(int.Parse(args[0]), int.Parse(args[1]), Parse<EventLogEntryType>(args[2]), args[3]);
					break;
			}
		}

		private static int ArgumentCount(string command)
		{
			switch (command)
			{
				case "program": return 2;
				case "rapid": return 5;
				case "signal": return 2;
				case "message": return 4;
				case "mode": return 1;
				case "execution": return 1;
				default: throw new ArgumentException("Unknown command: " + command);
			}
		}

		private static T Parse<T>(string word)
		{
			if (!Enum.IsDefined(typeof(T), word))
				throw new ArgumentException("Unknown value: " + word);
			return (T)Enum.Parse(typeof(T), word);
		}

		internal static string RapidKey(string task, string module, string name)
		{
			return "rapid/" + task + "/" + module + "/" + name;
		}

		internal static string Get(string key)
		{
			lock (_lock)
			{
				string value;
				return _values.TryGetValue(key, out value) ? value : null;
			}
		}

		/// <summary>
		/// Sets a value (and the RAPID type of a data, when given) and tells its watchers.
		/// </summary>
		internal static void Set(string key, string value, string rapidType)
		{
			lock (_lock)
			{
				_values[key] = value;
				if (rapidType != null)
					_rapidTypes[key] = rapidType;
			}
			Notify(key, value);
		}

		/// <summary>
		/// The keys of the RAPID data of one type in a task, in name order.
		/// </summary>
		internal static List<string> RapidKeysOfType(string task, string rapidType)
		{
			List<string> keys = new List<string>();
			lock (_lock)
			{
				foreach (KeyValuePair<string, string> pair in _rapidTypes)
				{
					if (pair.Key.StartsWith("rapid/" + task + "/") && pair.Value == rapidType)
						keys.Add(pair.Key);
				}
			}
			keys.Sort(delegate(string a, string b) { return string.CompareOrdinal(a.Substring(a.LastIndexOf('/')), b.Substring(b.LastIndexOf('/'))); });
			return keys;
		}

		private static void AddMessage(int categoryId, int number, EventLogEntryType type, string title)
		{
			EventLogMessage message;
			lock (_lock)
			{
				message = new EventLogMessage(categoryId, number, ++_sequenceNumber, title, type);
				_messages.Add(message);
			}
			Notify("message", message);
		}

		internal static List<EventLogMessage> Messages(int categoryId)
		{
			lock (_lock)
			{
				return _messages.FindAll(delegate(EventLogMessage m) { return m.CategoryId == categoryId; });
			}
		}

		/// <summary>
		/// Tells the watcher of every change of the key until the returned handle is disposed.
		/// </summary>
		internal static IDisposable Watch(string key, Action<object> watcher)
		{
			KeyValuePair<string, Action<object>> pair = new KeyValuePair<string, Action<object>>(key, watcher);
			lock (_lock)
			{
				_watchers.Add(pair);
			}
			return new Watcher(pair);
		}

		private class Watcher : IDisposable
		{
			private KeyValuePair<string, Action<object>> _pair;

			internal Watcher(KeyValuePair<string, Action<object>> pair)
			{
				_pair = pair;
			}

			public void Dispose()
			{
				lock (_lock)
				{
					_watchers.Remove(_pair);
				}
			}
		}

		/// <summary>
		/// Runs the watchers of a key outside the lock, so a watcher may wait for another thread
		/// that reads the controller.
		/// </summary>
		private static void Notify(string key, object value)
		{
			List<Action<object>> watchers = new List<Action<object>>();
			lock (_lock)
			{
				foreach (KeyValuePair<string, Action<object>> pair in _watchers)
				{
					if (pair.Key == key)
						watchers.Add(pair.Value);
				}
			}
			foreach (Action<object> watcher in watchers)
				watcher(value);
		}
	}
}
