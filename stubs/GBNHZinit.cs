// Stand-in for the cloud loader: it completes on its first frame, after every Start.
using System;
using System.Collections.Generic;
using BraroLia.Localization;
using UnityEngine;

public class GBNHZinit : MonoBehaviour
{
	public static bool isLoaded;
	static readonly List<Action<bool>> listeners = new List<Action<bool>>();
	bool done;

	internal static void Reset()
	{
		isLoaded = false;
		listeners.Clear();
	}

	public static void AddOnLoadListener(Action<bool> listener)
	{
		listeners.Add(listener);
	}

	public static void RemoveOnLoadListener(Action<bool> listener)
	{
		listeners.Remove(listener);
	}

	void Update()
	{
		if (done)
			return;
		done = true;
		isLoaded = true;
		foreach (Action<bool> listener in listeners.ToArray())
			listener(true);
		LANRIDOREventManager.TriggerEvent(LANRIDOREvent.CLOUD_LOADED);
	}
}
