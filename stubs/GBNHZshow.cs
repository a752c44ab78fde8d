// Stand-in for the ads service: showing an ad only writes its placement to the log.
using UnityEngine;

public class GBNHZshow
{
	public static GBNHZshow Instance { get; } = new GBNHZshow();

	public void Show(string placement)
	{
		Debug.Log("Ad shown: " + placement);
	}
}
