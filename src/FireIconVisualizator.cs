using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the icon of the held weapon's fire type; sprites is indexed by Weapon.WeaponType.
/// </summary>
public class FireIconVisualizator : MonoBehaviour
{
	public static FireIconVisualizator instance;
	public Image icon;
	public Sprite[] sprites;

	void Awake()
	{
		instance = this;
	}

	public void SetSprite(Weapon.WeaponType type)
	{
		icon.sprite = sprites[(int)type];
	}
}
