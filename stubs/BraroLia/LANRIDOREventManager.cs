// Stand-in for the publisher SDK's event hub: listeners kept per event and called when it is triggered.
using System;
using System.Collections.Generic;

namespace BraroLia.Localization
{
	public enum LANRIDOREvent
	{
		NO_MONEY,
		CLOUD_LOADED,
		UPDATE_GUI
	}

	public static class LANRIDOREventManager
	{
		static readonly Dictionary<LANRIDOREvent, Action> listeners = new Dictionary<LANRIDOREvent, Action>();

		internal static void Reset()
		{
			listeners.Clear();
		}

		public static void AddEventListener(LANRIDOREvent evt, Action listener)
		{
			listeners.TryGetValue(evt, out Action current);
			listeners[evt] = current + listener;
		}

		public static void RemoveEventListener(LANRIDOREvent evt, Action listener)
		{
			if (listeners.TryGetValue(evt, out Action current))
				listeners[evt] = current - listener;
		}

		public static void TriggerEvent(LANRIDOREvent evt)
		{
			if (listeners.TryGetValue(evt, out Action current) && current != null)
				current();
		}
	}
}
