/*
 * Runs a menu inside a single scene. Start plays menu music, shows the loading panel until
 * GBNHZinit reports its load, subscribes to money and level-start events and sets up the level
 * buttons. Starting a level, either from a LevelButton or automatically after the load, switches
 * to game music, hides the menu panels and instantiates the game prefab. OnDestroy removes every
 * subscription made in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BraroLia;
using BraroLia.Localization;
using UnityEngine.UI;

public class GlobalManager : MonoBehaviour 
{
	[SerializeField] private GameObject loadingPanel;
	[SerializeField] private GameObject urlPanel;
	[SerializeField] private GameObject mainMenuPanel;
	[SerializeField] private GameObject shopPanel;
	[SerializeField] private GameObject startPanel;
	[SerializeField] private GameObject locationView;
	[SerializeField] private GameObject noMoneyWindow;
	[SerializeField] private GameObject gamePrefab;

	[Header("Audio")]
	[SerializeField] private AudioSource source;
	[SerializeField] private AudioClip musicMenu;
	[SerializeField] private AudioClip musicGame;

	[Header("Levels")]
	[SerializeField] private LevelButton[] levelButtons;
	[SerializeField] private Text moneyText;

	private int levelMax = 3;


	private void Start()
	{
		source.clip = musicMenu;
		source.Play();
		loadingPanel.SetActive(true);
		LANRIDOREventManager.AddEventListener(LANRIDOREvent.UPDATE_GUI, UpdateMoney);
		LANRIDOREventManager.AddEventListener(LANRIDOREvent.NO_MONEY, NoMoney);
		GBNHZinit.AddOnLoadListener(OnCloudLoaded);
		// OnStartLevel is accessed through the type, so it is static and keeps this object
		// referenced unless OnDestroy removes the handler.
		LevelButton.OnStartLevel += OnStartGame;
		UpdateMoney();
		ProcessLevels();
	}

	private void OnDestroy()
	{
		LANRIDOREventManager.RemoveEventListener(LANRIDOREvent.UPDATE_GUI, UpdateMoney);
		LANRIDOREventManager.RemoveEventListener(LANRIDOREvent.NO_MONEY, NoMoney);
		GBNHZinit.RemoveOnLoadListener(OnCloudLoaded);
		LevelButton.OnStartLevel -= OnStartGame;
	}

	void OnCloudLoaded(bool success)
	{
		loadingPanel.SetActive(false);

		// The flag is cleared before the delayed start so the game starts only once. Invoke finds
		// StartGame by its name, so the method must keep that name.
		if (PlayerPrefs.GetInt("startImmidiatly", 0) == 1)
		{
			PlayerPrefs.SetInt("startImmidiatly", 0);
			Invoke("StartGame", 0.1f);
		}
	}

	void ProcessLevels()
	{
		// Applies the same unlocking rule as MenuManager.PlayerPrefsLoad to the first three
		// levels. The "levelMax" key is not written here; when it is absent, GetInt returns 0, so
		// the i = 3 pass reads levelStars4, gets 0 rather than -1, and writes nothing.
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
			for (int i = 0; i < levelMax; i++)
			{
				// levelButtons must hold at least levelMax entries.
				levelButtons[i].title.TextKey = "LEVEL" + (i + 1);
			}
		}
	}

	void StartGame()
	{
		OnStartGame();
	}

	public void OnStartGame()
	{
		source.Stop();
		source.clip = musicGame;
		source.Play();
		urlPanel.SetActive(false);
		mainMenuPanel.SetActive(false);
		locationView.SetActive(false);
		StartCoroutine(CreateGame());
	}

	IEnumerator CreateGame()
	{
		loadingPanel.SetActive(true);
		// Waits run in scaled time: 0.2 s before instantiating and 0.1 s after, so the loading
		// panel covers the prefab's creation.
		yield return new WaitForSeconds(0.2f);
		Instantiate(gamePrefab);
		yield return new WaitForSeconds(0.1f);
		loadingPanel.SetActive(false);
	}

	public void OnSelectMode(bool endless)
	{
		if (endless)
		{
			// The mode is stored for GameController to read in Start and is reported through
			// LANRIDORFlurry.
			PlayerPrefs.SetInt("endlessmode", 1);
			LANRIDORFlurry.Instance.pSetEventStr("Start Mode Survival");
		}
		else
		{
			PlayerPrefs.SetInt("endlessmode", 0);
			LANRIDORFlurry.Instance.pSetEventStr("Start Mode Missions");
		}
		
		shopPanel.SetActive(true);
		urlPanel.SetActive(false);
		startPanel.SetActive(false);
	}

	void UpdateMoney()
	{
		moneyText.text = PlayerPrefs.GetFloat("%MONEY%").ToString();
	}

	void NoMoney()
	{
		noMoneyWindow.SetActive(true);
	}

	public void GetReward()
	{
		LANRIDORVariables.Instance.LoadVariable("%MONEY%");
		// Raising UPDATE_GUI makes UpdateMoney redraw the money text with the new total.
		LANRIDORVariables.Instance.SaveVariable("%MONEY%", LANRIDORVariables.Instance.GetVariable("%MONEY%") + LANRIDORVariables.Instance.GetVariable("%REWARD%"));
		LANRIDOREventManager.TriggerEvent(LANRIDOREvent.UPDATE_GUI);
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}
}
