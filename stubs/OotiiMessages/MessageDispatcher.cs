// Stand-in for ootii's Message Dispatcher com.ootii.Messages.MessageDispatcher (library not available):
// listeners registered by message type get each message sent with that type, at once.
using System.Collections.Generic;
using UnityEngine;

namespace com.ootii.Messages
{
	public delegate void MessageHandler(IMessage rMessage);

	public static class MessageDispatcher
	{
		private static readonly Dictionary<string, MessageHandler> listeners = new Dictionary<string, MessageHandler>();

		static MessageDispatcher()
		{
			EngineHost.OnReset += () => listeners.Clear();
		}

		public static void AddListener(string rMessageType, MessageHandler rHandler)
		{
			MessageHandler handlers;
			listeners.TryGetValue(rMessageType, out handlers);
			listeners[rMessageType] = handlers + rHandler;
		}

		public static void RemoveListener(string rMessageType, MessageHandler rHandler)
		{
			MessageHandler handlers;
			if (listeners.TryGetValue(rMessageType, out handlers))
				listeners[rMessageType] = handlers - rHandler;
		}

		public static void SendMessage(IMessage rMessage)
		{
			MessageHandler handlers;
			if (listeners.TryGetValue(rMessage.Type, out handlers) && handlers != null)
				handlers(rMessage);
		}
	}
}
