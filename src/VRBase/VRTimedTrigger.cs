/*
 * Fires actions after a pointer rests on the object for triggerTime seconds of real time. Start
 * hooks pointer enter and exit on the parent EventTrigger. Enter arms a countdown and shows the
 * progress bar, and exit disarms it. Update drains the countdown, then invokes the one-shot
 * actions once and the repeating actions every repeatingTime seconds until exit. The static
 * actions are shared by every instance and are raised only when sentMessages is set.
 */
namespace VRBase
{
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.Events;
	using UnityEngine.EventSystems;
	
	[RequireComponent(typeof(EventTrigger))]
	public class VRTimedTrigger : MonoBehaviour
	{
		[SerializeField] private float triggerTime = 1.0f;
		[SerializeField] private VRTriggerTypeOneShot oneShotTriggerType;
		[SerializeField] private VRTriggerTypeTimed timedTriggerType;
		[SerializeField] private bool sentMessages = true; 
		
		/// <summary>
		/// These start as empty lambdas so they can be invoked with no subscribers. Being static,
		/// one subscriber hears every instance.
		/// </summary>
		public static System.Action<bool> OnActivated = (a) => {}; 
		public static System.Action<float> OnProgress = (a) => {};
		public static System.Action OnTrigger = () => {};
		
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
			
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerEnter;
			entry.callback.AddListener((data) => { OnPointerEnter(data); } );	
			trigger.triggers.Add(entry);
			
			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerExit;
			entry.callback.AddListener((data) => { OnPointerExit(data); } );	
			trigger.triggers.Add(entry);
		}
		
		public void AddOneShotListener(UnityEngine.Events.UnityAction action)
		{
			triggerEventOneShot.AddListener(action);
		}
		
		private void OnPointerEnter(BaseEventData data)
		{
			if (enabled == false)
				return; 
			
			isPointerOn = true;
			invoked = false;
			
			// Resetting repeatingTimeTotal to 0 makes the first repeating invoke happen on the
			// first frame after the countdown ends.
			timeTotal = triggerTime;
			repeatingTimeTotal = 0.0f;
			
			if (progressBar != null)
				progressBar.gameObject.SetActive(true);
			
			if(sentMessages)
				OnActivated(true);
		}
		
		private void OnPointerExit(BaseEventData data)
		{
			isPointerOn = false;
			invoked = false;
			
			if (progressBar != null)
				progressBar.gameObject.SetActive(false);
			
			if(sentMessages)
				OnActivated(false);
		}
		
		/// <summary>
		/// Gives the real seconds since the previous Update, read after Update shifts the
		/// timestamps, so the countdown ignores Time.timeScale and keeps running at timeScale 0.
		/// </summary>
		public float deltaTime
		{
			get
			{
				return Time.realtimeSinceStartup - prevRealTime;
			}
		}
		
		public void SetTime (float time)
		{
			triggerTime = time;
		}
		
		public void SetOneShotTrigger(UnityEngine.Events.UnityAction action)
		{
			triggerEventOneShot.AddListener(action);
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
					// Fill falls from 1 toward 0. With triggerTime 2, after 0.5 s timeTotal is 1.5
					// and the fill is 0.75.
					progressBar.fillAmount = timeTotal / triggerTime;
				}
				
				if(sentMessages)
					OnProgress(timeTotal / triggerTime);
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
					
					if(sentMessages)
						OnTrigger();

					invoked = true;
				}
				
				// With repeatingTime 0.5, the repeating actions fire on the first frame after the
				// countdown and then about every half second. With 0 they fire every frame while
				// the pointer stays.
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
