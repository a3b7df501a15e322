// Stand-in for the controller SDK's event log: the messages written to the simulated controller
// (ControllerSimulation), by category.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DRAVEVIO.Robotics.Controllers.EventLogDomain
{
	public enum EventLogEntryType
	{
		Information,
		Warning,
		Failure
	}

	public delegate void MessageWrittenEventHandler(object sender, MessageWrittenEventArgs e);

	public class MessageWrittenEventArgs : EventArgs
	{
		private EventLogMessage _message;

		internal MessageWrittenEventArgs(EventLogMessage message)
		{
			_message = message;
		}

		public EventLogMessage Message
		{
			get { return _message; }
		}
	}

	public class EventLog : IDisposable
	{
		private IDisposable _messageWatch;

		internal EventLog()
		{
			_messageWatch = ControllerSimulation.Watch("message", delegate(object message)
			{
				MessageWrittenEventHandler handler = MessageWritten;
				if (handler != null)
					handler(this, new MessageWrittenEventArgs((EventLogMessage)message));
			});
		}

		/// <summary>
		/// Raised for every message written, of any category.
		/// </summary>
		public event MessageWrittenEventHandler MessageWritten;

		public EventLogCategory GetCategory(int categoryId)
		{
			return new EventLogCategory(ControllerSimulation.Messages(categoryId));
		}

		public void Dispose()
		{
			_messageWatch.Dispose();
		}
	}

	/// <summary>
	/// The messages of one category as they were when it was asked for, oldest first.
	/// </summary>
	public class EventLogCategory : IDisposable
	{
		private EventLogMessageCollection _messages;

		internal EventLogCategory(IList<EventLogMessage> messages)
		{
			_messages = new EventLogMessageCollection(messages);
		}

		public EventLogMessageCollection Messages
		{
			get { return _messages; }
		}

		public void Dispose()
		{
		}
	}

	public class EventLogMessageCollection : ReadOnlyCollection<EventLogMessage>
	{
		internal EventLogMessageCollection(IList<EventLogMessage> messages) : base(messages)
		{
		}
	}

	public class EventLogMessage : IDisposable
	{
		private int _categoryId;
		private int _number;
		private int _sequenceNumber;
		private string _title;
		private EventLogEntryType _type;

		internal EventLogMessage(int categoryId, int number, int sequenceNumber, string title, EventLogEntryType type)
		{
			_categoryId = categoryId;
			_number = number;
			_sequenceNumber = sequenceNumber;
			_title = title;
			_type = type;
		}

		public int CategoryId { get { return _categoryId; } }
		public int Number { get { return _number; } }
		public int SequenceNumber { get { return _sequenceNumber; } }
		public string Title { get { return _title; } }
		public EventLogEntryType Type { get { return _type; } }

		public void Dispose()
		{
		}
	}
}
