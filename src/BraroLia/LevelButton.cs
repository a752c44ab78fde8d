using System;
using BraroLia.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace BraroLia
{
    /// <summary>
    /// A level's button: shows its number, title and stars, and starts its level when pressed
    /// while the level is unlocked.
    /// </summary>
    public class LevelButton : MonoBehaviour
    {
        public static event Action OnStartLevel;

        public int levelNumber = 1;
        public Text textLevelNumber;
        public LocalizedText title;
        public GameObject lockIcon;
        public GameObject[] stars;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        /// <summary>
        /// -1 shows the level locked; otherwise the first n stars are shown.
        /// </summary>
        public void SetStars(int n)
        {
            lockIcon.SetActive(n == -1);
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i].SetActive(i < n);
            }
        }

        private void OnClick()
        {
            // A stored -1 marks the level locked, as in the unlock rule of both menus.
            if (PlayerPrefs.GetInt("levelStars" + levelNumber) == -1)
                return;
            PlayerPrefs.SetInt("levelCurrent", levelNumber);
            if (OnStartLevel != null)
                OnStartLevel();
        }
    }
}
