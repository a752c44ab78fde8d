// Stand-in for the publisher SDK's variable store: values kept in memory and stored as floats in PlayerPrefs.
using System.Collections.Generic;
using UnityEngine;

namespace BraroLia.Localization
{
	public class LANRIDORVariables
	{
		static LANRIDORVariables instance = new LANRIDORVariables();
		readonly Dictionary<string, float> loaded = new Dictionary<string, float>();

		public static LANRIDORVariables Instance => instance;

		internal static void Reset()
		{
			instance = new LANRIDORVariables();
		}

		public void SaveVariable(string key, float value)
		{
			loaded[key] = value;
			PlayerPrefs.SetFloat(key, value);
		}

		public void LoadVariable(string key)
		{
			if (PlayerPrefs.HasKey(key))
				loaded[key] = PlayerPrefs.GetFloat(key);
		}

		public bool HasVariable(string key)
		{
			return loaded.ContainsKey(key);
		}

		public float GetVariable(string key)
		{
			return loaded.TryGetValue(key, out float value) ? value : PlayerPrefs.GetFloat(key, 0f);
		}
	}
}
