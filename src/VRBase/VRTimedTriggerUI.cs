/*
 * Runs the same pointer-dwell countdown as VRTimedTrigger, but raises no static messages. Start
 * wipes every existing entry on the parent EventTrigger before hooking pointer enter and exit, so
 * those two become its only entries. Enter arms the countdown and shows the bar. Update drains it,
 * then fires the one-shot actions once and the repeating actions every repeatingTime seconds, and
 * exit disarms everything.
 */
namespace VRBase
{
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	[RequireComponent(typeof(Button))]
	[RequireComponent(typeof(EventTrigger))]
	[RequireComponent(typeof(GraphicRaycaster))]
	public class VRTimedTriggerUI : MonoBehaviour
	{
		[SerializeField] private float triggerTime = 1.0f;
		[SerializeField] private VRTriggerTypeOneShot oneShotTriggerType;
		[SerializeField] private VRTriggerTypeTimed timedTriggerType;
		
		[SerializeField] private Image progressBar;
		
		[SerializeField] private float repeatingTime;
		[SerializeField] private UnityEvent triggerEventReapeting;
		[SerializeField] private UnityEvent triggerEventOneShot;

		private bool isPointerOn;
		private bool invoked;

		private float timeTotal;
		private float repeatingTimeTotal;
		
		private float prevRealTime = 0.0f;
		private float thisRealTime = 0.0f;
		
		private void Start()
		{
			if (progressBar != null)
				progressBar.gameObject.SetActive(false);

			var trigger = GetComponentInParent<EventTrigger>();

			// Removes all entries already on the EventTrigger, including any set up in the
			// Inspector.
			trigger.triggers.Clear(); 


			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerEnter;
			entry.callback.AddListener((data) => { OnPointerEnter(data); } );	
			trigger.triggers.Add(entry);

			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerExit;
			entry.callback.AddListener((data) => { OnPointerExit(data); } );	
			trigger.triggers.Add(entry);
		}

		private void OnPointerEnter(BaseEventData data)
		{
			// There is no enabled check here, so a disabled component still records the pointer,
			// though its Update will not run to count down.
			isPointerOn = true;
			invoked = false;
			
			timeTotal = triggerTime;
			repeatingTimeTotal = 0.0f;
			
			if (progressBar != null)
				progressBar.gameObject.SetActive(true);
		}
		
		private void OnPointerExit(BaseEventData data)
		{
			isPointerOn = false;
			invoked = false;
			
			if (progressBar != null)
				progressBar.gameObject.SetActive(false);
		}

		/// <summary>
		/// Returns unscaled frame time. With timeScale 0.5 and a scaled Time.deltaTime of 0.01, it
		/// returns 0.02. At timeScale 0 the division is impossible, so it falls back to real
		/// seconds since the previous Update.
		/// </summary>
		public float deltaTime
		{
			get
			{
				if (Time.timeScale > 0)
				{
					return Time.deltaTime / Time.timeScale;
				}
				else
				{
					return Time.realtimeSinceStartup - prevRealTime;
				}
			}
		}
		
		private void Update()
		{
			prevRealTime = thisRealTime;
			thisRealTime = Time.realtimeSinceStartup;
			
			if (isPointerOn == false)
				return; 
			
			if (timeTotal > 0)
			{
				timeTotal -= deltaTime;
				
				if (progressBar != null)
				{
					// Fill goes from 1 toward 0 as timeTotal drains.
					progressBar.fillAmount = timeTotal / triggerTime;
				}
			}
			else
			{
				if (progressBar != null && progressBar.gameObject.activeSelf)
				{
					progressBar.gameObject.SetActive(false);
				}

				if (invoked == false)
				{
					if(triggerEventOneShot != null)
						triggerEventOneShot.Invoke();
					
					if(oneShotTriggerType != VRTriggerTypeOneShot.None)
						VRTriggerManager.TriggerEvent(oneShotTriggerType);
					
					invoked = true;
				}
				
				// repeatingTimeTotal starts at 0 on enter, so the first repeating invoke comes on
				// the same frame as the one-shot.
				repeatingTimeTotal -= deltaTime;

				if (repeatingTimeTotal < 0)
				{
					repeatingTimeTotal = repeatingTime;
					
					if(triggerEventReapeting != null)
						triggerEventReapeting.Invoke();
					
					if(timedTriggerType != VRTriggerTypeTimed.None)
						VRTriggerManager.TriggerEvent(timedTriggerType);
				}
			}
		}
	}
}
