/*
 * A static registry that holds one UnityEvent per value of VRTriggerTypeOneShot and of
 * VRTriggerTypeTimed, so triggers and listeners meet without referencing each other. Timed
 * triggers call TriggerEvent. Other code subscribes with AddTriggerListener and unsubscribes with
 * RemoveTriggerListener.
 */
namespace VRBase
{
	using UnityEngine.Events;
	using System.Collections.Generic;
	
	public class VRTriggerManager
	{
		private static Dictionary<VRTriggerTypeOneShot, UnityEvent> baseEvents;
		private static Dictionary<VRTriggerTypeTimed, UnityEvent> timedEvents;
		
		/// <summary>
		/// Creating an event for every enum value up front, None included, lets a listener be added
		/// before anything triggers. Lookups then miss only for integers cast to the enum that name
		/// no member.
		/// </summary>
		static VRTriggerManager()
		{
			baseEvents = new Dictionary<VRTriggerTypeOneShot, UnityEvent>();
			timedEvents = new Dictionary<VRTriggerTypeTimed, UnityEvent>();
			
			foreach(var t in System.Enum.GetValues(typeof(VRTriggerTypeOneShot)))
				baseEvents.Add((VRTriggerTypeOneShot)t, new UnityEvent());
			
			foreach(var t in System.Enum.GetValues(typeof(VRTriggerTypeTimed)))
				timedEvents.Add((VRTriggerTypeTimed)t, new UnityEvent());
		}
		
		public static void TriggerEvent(VRTriggerTypeOneShot eventType)
		{
			// A missing key is ignored instead of throwing.
			if(baseEvents.ContainsKey(eventType))
				baseEvents[eventType].Invoke();
		}
		
		public static void TriggerEvent(VRTriggerTypeTimed eventType)
		{
			if(timedEvents.ContainsKey(eventType))
				timedEvents[eventType].Invoke();
		}
		
		public static void AddTriggerListener(VRTriggerTypeOneShot eventType, UnityAction listener)
		{
			UnityEvent uEvent = null;
			if(baseEvents.TryGetValue(eventType, out uEvent))
				uEvent.AddListener(listener);
		}
		
		public static void RemoveTriggerListener(VRTriggerTypeOneShot eventType, UnityAction listener)
		{
			UnityEvent uEvent = null;
			if(baseEvents.TryGetValue(eventType, out uEvent))
				uEvent.RemoveListener(listener);
		}

		public static void AddTriggerListener(VRTriggerTypeTimed eventType, UnityAction listener)
		{
			UnityEvent uEvent = null;
			if(timedEvents.TryGetValue(eventType, out uEvent))
				uEvent.AddListener(listener);
		}
		
		public static void RemoveTriggerListener(VRTriggerTypeTimed eventType, UnityAction listener)
		{
			UnityEvent uEvent = null;
			if(timedEvents.TryGetValue(eventType, out uEvent))
				uEvent.RemoveListener(listener);
		}
	}
}
