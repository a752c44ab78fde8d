/*
 * Holds the state of one level run. On Start it reads the current level, difficulty, stored money
 * and endless-mode flag from PlayerPrefs and passes them to LevelController; after that it tracks
 * kills, score and lives and redraws their texts and icons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using BraroLia;
using BraroLia.Localization;

public class GameController : MonoBehaviour
{
	public int Level;
	public int Difficulty;
	public bool EndlessMode;

	public int Score;
	public int ScoreInThisRun;
	public int Kills;
	static public int GlobalKills;
	public int Wave;
	public int TotalWaves;
    public int BotsPerWave;
	public int Lives;
	public Text ScoreText;
	public Text KillCounterText;
	public GameObject[] LiveIcons;
    public List<GameObject> items = new List<GameObject>();

	public int currentLevel;
	public int location;

	bool delay;
	float delayTime;
	int i;
	public enum KillType { melee, shot }
	static GameController _instance;
    public GameObject BloodPrefab;

	public void OpenGameURL(string sURL)
	{
		Application.OpenURL(sURL);
	}

	/// <summary>
	/// Found with FindObjectOfType on first access and then cached. If no GameController is in the
	/// scene, the value stays null and is searched for again on the next access.
	/// </summary>
	public static GameController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<GameController>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Score rises only in endless mode, by 10 per kill whatever the kill type. Kills counts for
	/// this instance, while the static GlobalKills keeps counting across instances.
	/// </summary>
	public void EarnScoreForKill(KillType killType)
	{
		if (PlayerPrefs.GetInt("endlessmode", 0) == 1)
		{
			Score += 10;
				ScoreInThisRun += 10;
				BonusMoneyForKillVisualize.instance.AddScore(10);
		}
		Kills += 1;
		GlobalKills += 1;
		UpdateKillsAndScoreTexts();
	}

	public void UpdateKillsAndScoreTexts()
	{
		ScoreText.text = Score.ToString();
		KillCounterText.text = Kills.ToString();
		// Icons whose index is below Lives are shown: Lives = 2 with three icons leaves the first
		// two on.
		for (i = 0; i < LiveIcons.Length; i++)
		{
			if (i < Lives)
			{
				LiveIcons[i].SetActive(true);
			}
			else
			{
				LiveIcons[i].SetActive(false);
			}
		}
	}

	// Use this for initialization
	void Start()
	{
		// Score starts from the stored "%MONEY%" float, truncated toward zero.
		Score = (int)PlayerPrefs.GetFloat("%MONEY%", 0);
		// The stored level number is 1-based, so the default of 1 becomes index 0.
		Level = PlayerPrefs.GetInt("levelCurrent", 1) - 1;
		Difficulty = PlayerPrefs.GetInt("difficulty", 0);

		Debug.Log("Loaded level: " + Level + "   Difficulty: " + Difficulty);

		if (Difficulty == 0)
		{
			Lives = 3;
		}
		else if (Difficulty == 1)
		{
			Lives = 2;
		}
		else 
		{
			Lives = 1;
		}
        Lives = 3;

        UpdateKillsAndScoreTexts();

        BotsPerWave = 3 + Difficulty * 2;
        TotalWaves = 2 + Difficulty;
        
        BotsPerWave = 3 + Difficulty;
        TotalWaves = 1;
        
        

        if (PlayerPrefs.GetInt("endlessmode", 0) == 1)
        {
            EndlessMode = true;
        }
        else
        {
            EndlessMode = false;
        }

		LevelController.instance.SetNewLevel(Level, BotsPerWave, Difficulty, EndlessMode);
        CheckIfCanPickUpSomething(0, null);
	}

	public void Replay()
	{
		LANRIDORVariables.Instance.SaveVariable("%MONEY%", instance.Score);
	}

	void Update()
	{
		if (delay)
		{
			// Unscaled time keeps the countdown running while Time.timeScale is 0. The lose screen
			// is shown once, and then delay is cleared.
			delayTime -= Time.unscaledDeltaTime;
			if (delayTime < 0)
			{
				GBNHZshow.Instance.Show("lose");
				delay = false;
			}
		}
	}

    public void CheckIfCanPickUpSomething(int change, GameObject weaponPoint)
    {
        
		// A positive change adds the object if it is not already listed, a negative change removes
		// it, and 0 leaves the list unchanged.
		if (change > 0 && !items.Contains(weaponPoint))
        {
            items.Add(weaponPoint);
        }

        if (change < 0 && items.Contains(weaponPoint))
        {
            items.Remove(weaponPoint);
        }
    }
}
