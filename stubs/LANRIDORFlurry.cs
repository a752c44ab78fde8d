// Stand-in for the analytics service: each event is written to the log.
using UnityEngine;

public class LANRIDORFlurry
{
	public static LANRIDORFlurry Instance { get; } = new LANRIDORFlurry();

	public void pSetEventStr(string eventName)
	{
		Debug.Log("Analytics: " + eventName);
	}

	public void pSetEventNameKeyVal(string eventName, string key, string value)
	{
		Debug.Log("Analytics: " + eventName + " " + key + "=" + value);
	}
}
