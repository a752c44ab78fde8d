using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows "+n" for showTime real seconds when a survival kill earns money.
/// </summary>
public class BonusMoneyForKillVisualize : MonoBehaviour
{
	public static BonusMoneyForKillVisualize instance;
	public Text bonusText;
	public float showTime = 1f;

	float hideAt;

	void Awake()
	{
		instance = this;
		bonusText.gameObject.SetActive(false);
	}

	public void AddScore(int amount)
	{
		bonusText.text = "+" + amount;
		bonusText.gameObject.SetActive(true);
		hideAt = Time.realtimeSinceStartup + showTime;
	}

	void Update()
	{
		if (bonusText.gameObject.activeSelf && Time.realtimeSinceStartup >= hideAt)
		{
			bonusText.gameObject.SetActive(false);
		}
	}
}
