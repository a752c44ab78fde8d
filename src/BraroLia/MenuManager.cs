/*
 * Drives the main menu. On Awake it fills in missing PlayerPrefs defaults, opens the next level
 * after any level that has stars, clones the level-select buttons from one template, and sets the
 * sound, music, sensitivity and control-type widgets from stored values. Button handlers write
 * choices back to PlayerPrefs and load the "Game" scene, where GameController reads "levelCurrent"
 * and "endlessmode". Update watches the sound and music sliders: dragging one below 0.05 mutes it
 * and dragging it above unmutes it, using the same toggle methods the buttons call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using BraroLia.Localization;


namespace BraroLia
{
    public class MenuManager : MonoBehaviour
    {
        [Header("GUI")]
        public GameObject popupMainMenu;
        public GameObject popupLevels;
        public GameObject popupOptions;
        public GameObject textLoading;
        public GameObject textLoadingLevel;
        public GameObject canvasLoading;
        public GameObject popupNoMoney;
        public GridLayoutGroup panelLevel;
        public SwipePanelLevel panelLevelSwipe;
        public Image[] controlTypeImage;
        [Header("Button Sound On/Off")]
        public Image imageSoundButton;
        public Sprite soundEnabled;
        public Sprite soundDisabled;
        public Slider soundSlider;
        public float soundValue;
        [Header("Button Music On/Off")]
        public Image imageMusicButton;
        public Sprite musicEnabled;
        public Sprite musicDisabled;
        public Slider musicSlider;
        public float musicValue;
        [Header("Sensitivity")]
        public Slider senseSlider;
        public float senseMin;
        [Header("Buttons Select Level")]
        public GameObject panelLevels;
        public GameObject levelButton;
        public LevelButton[] levelButtons;
        [Header("Main")]
        public Camera cameraMain;
        public AudioListener cameraAudioListener;
        public AudioSource soundEffects;
        public AudioSource music;
        [Header("Game Parameters")]
        public int levelMax = 6;
        public float senseMax = 1.0f;
        public float senseValue = 0.5f;
        public bool soundOn = true;
        public bool musicOn = true;
        public int controlType = 0;
        private float ftimer = 0;
        [Header("IAP")]
        public GameObject iapMessage;
		public GameObject iapMessageGold;

		public void OpenGameUrl(string sUrl)
		{
			Application.OpenURL(sUrl);
		}

        public void OnBtnQuit()
        {
            Application.Quit();
        }

        public void OnBtnStart()
        {
            // Time.timeScale carries over into the next scene, so it is reset before loading;
            // otherwise the game could start with a paused or slowed clock.
            Time.timeScale = 1.0f;
            // Reads the key that PlayerPrefsLoad wrote from levelMax. With a single level, the
            // selection popup is skipped and level 1 loads directly.
            if (PlayerPrefs.GetInt("levelMax") == 1)
            {
                PlayerPrefs.SetInt("levelCurrent", 1);
                textLoading.SetActive(true);
                SceneManager.LoadScene("Game");
            }
            else
            {
                popupMainMenu.SetActive(false);
                popupLevels.SetActive(true);
            }
        }

        public void OnBtnLevel(int n)
        {
            Debug.Log("<color=yellow><b>" + "Уровень " + n.ToString() + " загружен" + "</b></color>");
            Time.timeScale = 1.0f;
            // n is 1-based. GameController subtracts 1 when it reads "levelCurrent", so level 1
            // becomes index 0.
            PlayerPrefs.SetInt("levelCurrent", n);
            textLoadingLevel.SetActive(true);
            SceneManager.LoadScene("Game");
        }

        public void PlayerPrefsLoad()
        {
           float reward = 3000;

			if (LANRIDORVariables.Instance != null)
			{
				LANRIDORVariables.Instance.LoadVariable("%AMAZON%");

				if (LANRIDORVariables.Instance.HasVariable("%AMAZON%")) 
				{
					reward = LANRIDORVariables.Instance.GetVariable("%AMAZON%");
				}
			}
				
            // This is written before the star loop below, which compares against this key so it
            // never touches a levelStars entry past the last level.
            PlayerPrefs.SetInt("levelMax", levelMax);



            if (!PlayerPrefs.HasKey("sound"))
            {
                PlayerPrefs.SetFloat("sound", 1.0f);
            }

            if (!PlayerPrefs.HasKey("soundOnOff"))
            {
                PlayerPrefs.SetInt("soundOnOff", 1);
            }

            if (!PlayerPrefs.HasKey("music"))
            {
                PlayerPrefs.SetFloat("music", 1.0f);
            }

            if (!PlayerPrefs.HasKey("musicOnOff"))
            {
                PlayerPrefs.SetInt("musicOnOff", 1);
            }

            if (!PlayerPrefs.HasKey("sense"))
            {
                PlayerPrefs.SetFloat("sense", senseValue);
            }

            if (!PlayerPrefs.HasKey("scores"))
            {
                PlayerPrefs.SetInt("scores", 0);
            }

            if (!PlayerPrefs.HasKey("levelCurrent"))
            {
                PlayerPrefs.SetInt("levelCurrent", 0);
            }

            // Level 1 gets 0 here, before the loop, so it starts open. The loop only fills absent
            // keys, and it would otherwise set this one to -1.
            if (!PlayerPrefs.HasKey("levelStars1"))
            {
                PlayerPrefs.SetInt("levelStars1", 0);
            }

            // A value of -1 marks a level not yet reached, and a level with more than 0 stars
            // opens the next one by raising its -1 to 0. For example, with levelStars1 = 2 and
            // levelStars2 = -1, the pass at i = 1 sets levelStars2 to 0. A level opened this way
            // holds 0 stars, so it cannot open the level after it in the same pass.
            for (int i = 1; i <= levelMax; i++)
            {
                if (!PlayerPrefs.HasKey("levelStars" + i.ToString()))
                {
                    PlayerPrefs.SetInt("levelStars" + i.ToString(), -1);
                }
                else if (PlayerPrefs.GetInt("levelStars" + i.ToString()) > 0 &&
                    i != PlayerPrefs.GetInt("levelMax"))
                {
                    if (PlayerPrefs.GetInt("levelStars" + (i + 1).ToString()) == -1)
                    {
                        PlayerPrefs.SetInt("levelStars" + (i + 1).ToString(), 0);
                    }
                }
            }

            if (levelMax != 1)
            {
                // Создание кнопок выбора уровня
                levelButtons = new LevelButton[levelMax];
                // The template already in the panel serves as level 1. Only levels 2..levelMax are
                // cloned from it, so each clone inherits its settings and then gets its own
                // number, name and text key.
                levelButtons[0] = levelButton.GetComponent<LevelButton>();
                levelButtons[0].title.TextKey = "LEVEL1";
                // Проход по остальным уровням
                for (int i = 2; i <= levelMax; i++)
                {
                    GameObject button = Instantiate(levelButton);

                    button.transform.SetParent(panelLevels.transform);
                    button.name = "btnLevel" + i.ToString();
                    button.GetComponent<LevelButton>().levelNumber = i;
                    button.GetComponent<LevelButton>().textLevelNumber.text = i.ToString();
					button.GetComponent<LevelButton>().title.TextKey = "LEVEL" + i;
                    // SetParent keeps the world transform by default, which can change localScale
                    // under a scaled canvas, so the scale is reset to 1 after parenting.
                    button.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    levelButtons[i - 1] = button.GetComponent<LevelButton>();
                }

                // Загрузка сохраненных ачивок уровней
                LoadLevelButtons();
            }

            // Mute state comes from the stored flag. While muted, the slider shows 0 and the
            // stored level is kept for the next unmute.
            soundOn = (PlayerPrefs.GetInt("soundOnOff") == 1);

            // Загрузка настроек
            if (soundOn == true)
            {
                imageSoundButton.sprite = soundEnabled;
                // If the stored level is below 0.05, Update turns sound off on the first frame,
                // because the slider reads under the threshold while soundOn is true.
                soundSlider.value = PlayerPrefs.GetFloat("sound");
            }
            else
            {
                imageSoundButton.sprite = soundDisabled;
                soundSlider.value = 0.0f;
            }

            musicOn = (PlayerPrefs.GetInt("musicOnOff") == 1);

            if (musicOn == true)
            {
                imageMusicButton.sprite = musicEnabled;
                musicSlider.value = PlayerPrefs.GetFloat("music");
            }
            else
            {
                imageMusicButton.sprite = musicDisabled;
                musicSlider.value = 0.0f;
            }

            // Загрузка чувситвельности
            senseValue = Mathf.Clamp(PlayerPrefs.GetFloat("sense"), senseMin, senseMax);
            // Maps the clamped value into the slider's 0..1 range. For example, senseMin 0.1,
            // senseMax 1.0 and a stored 0.55 give (0.55 - 0.1) / 0.9 = 0.5; SaveSensitivityValue
            // applies the inverse.
            senseSlider.value = (senseValue - senseMin) / (senseMax - senseMin);

            // Позиционирование и поведение панели выбора уровня
            if (levelMax <= 4)
            {
                // Up to four levels fit in one constraint line, so the panel is centred and raised
                // by a tenth of the screen width. Screen.width is an int, so 1080 pixels gives an
                // offset of 108.
                panelLevel.transform.position += new Vector3(0.0f, Screen.width / 10, 0.0f);
                panelLevel.constraintCount = 1;
                panelLevel.childAlignment = TextAnchor.MiddleCenter;
                panelLevelSwipe.enabled = false;
            }
            else if (levelMax <= 8)
            {
                panelLevel.constraintCount = 2;
                panelLevel.childAlignment = TextAnchor.MiddleCenter;
                panelLevelSwipe.enabled = false;
            }
            else if (levelMax > 8)
            {
                // Above eight levels, swiping is enabled and the left limit moves with the level
                // count; levelMax / 2 is integer division. With levelMax = 10 on a 720-pixel-high
                // screen: 720 * 1.33 - 5 * 720 / 4.5 = 957.6 - 800 = 157.6.
                panelLevel.constraintCount = 2;
                panelLevelSwipe.enabled = true;
                panelLevelSwipe.leftBorderX = Screen.height * 1.33f -
                    (levelMax / 2) * Screen.height / 4.5f;
            }

            // Uses control type 0 when nothing is stored. The stored value must be a valid index
            // into controlTypeImage.
            SetControlType(PlayerPrefs.GetInt("controlType", 0));
        }

        /// <summary>
        /// Needs levelButtons to hold at least levelMax entries, which PlayerPrefsLoad builds only
        /// when levelMax is not 1. Each button receives its level's stored value, including -1.
        /// </summary>
        public void LoadLevelButtons()
        {
            for (int i = 0; i < levelMax; i++)
            {
                levelButtons[i].SetStars(PlayerPrefs.GetInt("levelStars" + (i + 1).ToString()));
            }
        }

        public void OnBtnSoundOnOff()
        {
            // The current state is read from PlayerPrefs rather than from soundOn; this method and
            // PlayerPrefsLoad keep the two equal.
            if (PlayerPrefs.GetInt("soundOnOff") == 0)
            {
                PlayerPrefs.SetInt("soundOnOff", 1);
                soundOn = true;
                imageSoundButton.sprite = soundEnabled;
                // When Update triggers this unmute because the slider was dragged above 0.05, the
                // stored level replaces the dragged value.
                soundSlider.value = PlayerPrefs.GetFloat("sound");
            }
            else
            {
                PlayerPrefs.SetInt("soundOnOff", 0);
                // The slider level is saved before muting so that unmuting restores it; a level
                // under the mute threshold is not saved. The slider then shows 0 while muted.
                if (soundSlider.value >= 0.05f) PlayerPrefs.SetFloat("sound", soundSlider.value);
                soundOn = false;
                imageSoundButton.sprite = soundDisabled;
                soundSlider.value = 0.0f;
            }
        }

        public void OnBtnMusicOnOff()
        {
            if (PlayerPrefs.GetInt("musicOnOff") == 0)
            {
                PlayerPrefs.SetInt("musicOnOff", 1);
                musicOn = true;
                imageMusicButton.sprite = musicEnabled;
                musicSlider.value = PlayerPrefs.GetFloat("music");
            }
            else
            {
                PlayerPrefs.SetInt("musicOnOff", 0);
                if (musicSlider.value >= 0.05f) PlayerPrefs.SetFloat("music", musicSlider.value);
                musicOn = false;
                imageMusicButton.sprite = musicDisabled;
                musicSlider.value = 0.0f;
            }
        }

        void OnCloudLoaded()
        {
            canvasLoading.SetActive(false);
        }

        void ShowPopupNoMoney()
        {
            popupNoMoney.SetActive(true);
        }

        /// <summary>
        /// Listeners are added here and removed in OnDisable with the same delegates, so a disabled
        /// menu receives neither event.
        /// </summary>
        void OnEnable()
        {
            LANRIDOREventManager.AddEventListener(LANRIDOREvent.NO_MONEY, ShowPopupNoMoney);
            LANRIDOREventManager.AddEventListener(LANRIDOREvent.CLOUD_LOADED, OnCloudLoaded);
        }

        void OnDisable()
        {
            LANRIDOREventManager.RemoveEventListener(LANRIDOREvent.NO_MONEY, ShowPopupNoMoney);
            LANRIDOREventManager.RemoveEventListener(LANRIDOREvent.CLOUD_LOADED, OnCloudLoaded);
        }

        // Use this for initialization
        void Awake()
        {
            // Runs in Awake so the defaults, level buttons and settings widgets are ready before
            // any Start method in the scene reads those keys.
            PlayerPrefsLoad();
        }

        void Start()
        {
            // While GBNHZinit reports it has not loaded, the loading canvas stays up until the
            // CLOUD_LOADED event reaches OnCloudLoaded.
            if (!GBNHZinit.isLoaded)
            {
                canvasLoading.SetActive(true);
            }
        }

        public void SaveSoundValue()
        {
            // Stores the raw slider level, so this method can store a value below 0.05, which
            // OnBtnSoundOnOff never does.
            PlayerPrefs.SetFloat("sound", soundSlider.value);
        }

        public void SaveMusicValue()
        {
            PlayerPrefs.SetFloat("music", musicSlider.value);
        }

        public void SaveSensitivityValue()
        {
            // Inverse of the mapping in PlayerPrefsLoad: a slider at 0.5 with senseMin 0.1 and
            // senseMax 1.0 stores 0.55.
            senseValue = senseMin + senseSlider.value * (senseMax - senseMin);
            PlayerPrefs.SetFloat("sense", senseValue);
        }

        public void SetControlType(int n)
        {
            controlType = n;
            // Every image is dimmed first, then the selected one is made opaque. An n outside the
            // array's bounds throws at the highlight, before the value is saved.
            foreach (Image i in controlTypeImage)
            {
                i.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
            }
            controlTypeImage[controlType].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            PlayerPrefs.SetInt("controlType", controlType);
        }

        // Update is called once per frame
        void Update()
        {
            // Muting uses < 0.05 and unmuting uses > 0.05, so a slider at exactly 0.05 changes
            // nothing. Muting sets the slider to 0, which keeps the unmute check from firing on
            // the next frame.
            if (soundOn == true && soundSlider.value < 0.05f)
            {
                OnBtnSoundOnOff();
            }

            if (soundOn == false && soundSlider.value > 0.05f)
            {
                OnBtnSoundOnOff();
            }

            if (musicOn == true && musicSlider.value < 0.05f)
            {
                OnBtnMusicOnOff();
            }

            if (musicOn == false && musicSlider.value > 0.05f)
            {
                OnBtnMusicOnOff();
            }
			
			ftimer += Time.unscaledDeltaTime;
        }

        public void GetReward()
        {
			LANRIDORVariables.Instance.SaveVariable("%MONEY%", LANRIDORVariables.Instance.GetVariable("%MONEY%") + LANRIDORVariables.Instance.GetVariable("%REWARD%"));
        }

        public void SetGameMode(bool endless)
        {
            // Stores 1 or 0 in "endlessmode", which GameController reads in Start and in
            // EarnScoreForKill.
            if (endless)
			{
				PlayerPrefs.SetInt("endlessmode", 1);
			}
			else
			{
				PlayerPrefs.SetInt("endlessmode", 0);
			}
        }

        public void GetCheatReward()
        {
            LANRIDORVariables.Instance.SaveVariable("%MONEY%", LANRIDORVariables.Instance.GetVariable("%MONEY%") + 500);
        }

        public void ClearAll()
        {
            // Deleting every key makes PlayerPrefsLoad treat the next load as a first run. Scene 0
            // is then reloaded so its Awake fills in the defaults again.
            PlayerPrefs.DeleteAll();
            LANRIDORVariables.Instance.SaveVariable("%MONEY%", 0);
            SceneManager.LoadScene(0);
        }
    }
}
