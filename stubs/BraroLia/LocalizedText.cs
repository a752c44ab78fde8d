// Stand-in for the publisher SDK's localized text: with no string table, the key itself is shown.
using UnityEngine;
using UnityEngine.UI;

namespace BraroLia.Localization
{
	public class LocalizedText : MonoBehaviour
	{
		string key = "";

		public string TextKey
		{
			get { return key; }
			set
			{
				key = value;
				GetComponent<Text>().text = value;
			}
		}
	}
}
