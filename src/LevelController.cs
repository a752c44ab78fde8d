/*
 * Loads the stored level's location prefab, then fills the chosen level with weapon pickups and
 * bots and moves the player to a random bot point. Pickups are kept in WeaponSpawnPoints and
 * announced through the static OnSpawnWeapon and OnRemoveWeapon actions, and Update tops them up
 * whenever fewer than five remain. BotDies either starts another wave or schedules Win once Bots
 * is empty. Win, Lose and OnPause stop play by setting Time.timeScale to 0, and LoadMenu sets it
 * back to 1 before leaving.
 */
using System.Collections.Generic;
using BraroLia.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelController : MonoBehaviour
{
    private static LevelController _instance;

    /// <summary>
    /// Found with FindObjectOfType on first use and cached; the search runs again whenever the
    /// cached object compares equal to null, as after it is destroyed.
    /// </summary>
    public static LevelController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<LevelController>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Starts as an empty lambda so it can be raised with no subscribers; being static,
    /// subscriptions outlive the scene, so listeners must remove themselves.
    /// </summary>
    public static System.Action<PickUpWeapon> OnSpawnWeapon = (a) => { };

    public GameObject player;

    public LevelInfo[] levelInfos;

    private LevelInfo levelInfo;

    [Header("Weapons")]
    public GameObject WeaponSpawnPrefab;

    /// <summary>
    /// Holds the spawned pickup objects, not the positions in WeaponsCanSpawnHere; closeness checks
    /// and the refill in Update read it.
    /// </summary>
    public List<GameObject> WeaponSpawnPoints;

    public List<GameObject> WeaponsCanSpawnHere;
    public List<int> SpawnableWeapons = new List<int>();
    /// <summary>
    /// Compared with squared distances, so it acts as a squared radius: 25 keeps pickups more than
    /// 5 units apart.
    /// </summary>
    public float MinRadiusBetweenWeapons;

    [Header("Bots")]
    public GameObject BotPrefab;
    public List<GameObject> Bots;
    public List<GameObject> BotSpawnPoints;
    /// <summary>
    /// Also compared with a squared distance, so 100 means more than 10 units from the player.
    /// </summary>
    public float MinRadiusToBot;
    public LayerMask WallsOnly;

    [Header("Other")]
    public GameObject WinScreen;
    public GameObject LoseScreen;
    public GameObject pauseScreen;
    private bool isEndlessMode;
    public static System.Action<PickUpWeapon> OnRemoveWeapon = (a) => { };

    #region Level Info And Location Loading
    /// <summary>
    /// The location is instantiated first; then SpawnableWeapons gets every index whose canSpawn
    /// flag is set on the prefab, so flags {true, false, true} give [0, 2].
    /// </summary>
    private void Awake()
    {
        LoadLocation();

        PickUpWeapon temp = WeaponSpawnPrefab.GetComponent<PickUpWeapon>();
        for (int i = 0; i < temp.canSpawn.Length; i++)
        {
            if (temp.canSpawn[i])
                SpawnableWeapons.Add(i);
        }
    }

    public void RemoveSpawnPoint(GameObject weap)
    {
        WeaponSpawnPoints.Remove(weap);
        OnRemoveWeapon(weap.GetComponent<PickUpWeapon>());
        Destroy(weap);
    }

    private void Start()
    {
        PlayerPrefs.SetInt("shopstart", 1);
        LANRIDORFlurry.Instance.pSetEventStr("Start Level " + PlayerPrefs.GetInt("levelCurrent"));

    }

    private void Update()
    {
        // While fewer than five pickups exist, each frame tries two more, each with up to 11
        // placement attempts.
        if (WeaponSpawnPoints.Count < 5)
            SetWeaponSpawnPoints(2);
    }

    /// <summary>
    /// Time.timeScale is global and survives scene loads, so it is reset here after Win, Lose or
    /// pause left it at 0.
    /// </summary>
    public void LoadMenu(bool startImmidiatly)
    {
        PlayerPrefs.SetInt("startImmidiatly", startImmidiatly ? 1 : 0);
        Time.timeScale = 1;
        SceneManager.LoadScene(0);
    }

    public void OnPause(bool pause)
    {
        if (!pause)
            LANRIDORFlurry.Instance.pSetEventStr("Tap Resume PW");
        else
            GBNHZshow.Instance.Show("pause");
        pauseScreen.SetActive(pause);
        Time.timeScale = pause ? 0 : 1;
    }

    /// <summary>
    /// Reached only through Invoke by name in BotDies, so renaming it breaks winning. The bonus is
    /// 100 plus 5 per difficulty step: at difficulty 3 it is 115, saved on top of Score and added
    /// to ScoreInThisRun. Difficulty is raised afterwards, so the next win pays 5 more.
    /// </summary>
    private void Win()
    {
        player.GetComponent<PlayerController>().isActive = false;
        LANRIDORFlurry.Instance.pSetEventStr("Win Level " + PlayerPrefs.GetInt("levelCurrent"));
        GBNHZshow.Instance.Show("win");
        Time.timeScale = 0;

        int bonus = 100 + (5 * PlayerPrefs.GetInt("difficulty"));
        LANRIDORVariables.Instance.SaveVariable("%MONEY%", GameController.instance.Score + bonus);
        GameController.instance.ScoreInThisRun += bonus;

        PlayerPrefs.SetInt("difficulty", PlayerPrefs.GetInt("difficulty") + 1);
        WinScreen.SetActive(true);
    }

    public void Lose()
    {
        LANRIDORFlurry.Instance.pSetEventStr("Lose Level " + PlayerPrefs.GetInt("levelCurrent"));
        LANRIDORFlurry.Instance.pSetEventNameKeyVal("Lose", "Enemy killed", GameController.instance.Kills.ToString());
        if (PlayerPrefs.GetInt("endlessmode", 0) == 0)
        {
            // With Difficulty 7, nine kills give 9 / 10 = 0.9, which counts as almost passed.
            float percent2pass = (float)GameController.instance.Kills / (GameController.instance.Difficulty + 3);
            if (percent2pass >= 0.9f)
                LANRIDORFlurry.Instance.pSetEventStr("Almost passed");
        }
        GBNHZshow.Instance.Show("lose" + (PlayerPrefs.GetInt("endlessmode", 0) == 1 ? "1" : string.Empty));
        LoseScreen.SetActive(true);
        Time.timeScale = 0;
        LANRIDORVariables.Instance.SaveVariable("%MONEY%", GameController.instance.Score);
    }

    public void LoadLocation()
    {
        // levelCurrent is 1-based and defaults to 1, so level 1 loads levelInfos[0].
        Instantiate(levelInfos[PlayerPrefs.GetInt("levelCurrent", 1) - 1].levelPrefab);
    }

    /// <summary>
    /// Level is used here as a zero-based index. The player takes a random bot point before
    /// SpawnBots, whose hiding and distance checks measure from that new position. Armed chance
    /// grows 0.03 per difficulty and is capped at 0.8: difficulty 10 gives 0.5, and 20 or more
    /// gives 0.8.
    /// </summary>
    public void SetNewLevel(int Level, int AmountOfBots, int Difficulty, bool EndlessMode)
    {
        isEndlessMode = EndlessMode;
        levelInfo = levelInfos[Level];

        WeaponsCanSpawnHere = levelInfo.weaponsCanSpawnHere;
        BotSpawnPoints = levelInfo.botsSpawnPoints;

        SetWeaponSpawnPoints(5);

        int tempPointPlayer = Random.Range(0, BotSpawnPoints.Count);
        player.transform.position = BotSpawnPoints[tempPointPlayer].transform.position;
        player.transform.rotation = BotSpawnPoints[tempPointPlayer].transform.rotation;

        SpawnBots(AmountOfBots, Mathf.Min(0.2f + (Difficulty * 0.03f), 0.8f));
    }

    [System.Serializable]
    public class LevelInfo
    {
        public GameObject levelPrefab;
        public List<GameObject> weaponsCanSpawnHere;
        public List<GameObject> botsSpawnPoints;
    }
    #endregion

    #region Weapon Spawn
    /// <summary>
    /// Each weapon is retried at random candidates until one lies far enough from existing pickups,
    /// giving up after 11 attempts, so fewer than amount can appear.
    /// </summary>
    public void SetWeaponSpawnPoints(int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            bool spawned = false;
            int counter = 0;
            while (!spawned)
            {
                counter++;
                SpawnNewWeapon(WeaponsCanSpawnHere[Random.Range(0, WeaponsCanSpawnHere.Count)].transform.position, true, out spawned);
                if (counter > 10)
                    spawned = true;
            }
        }
    }

    public void SetWeaponSpawnPoints()
    {
        for (int i = 0; i < WeaponsCanSpawnHere.Count; i++)
        {
            SpawnNewWeapon(WeaponsCanSpawnHere[Random.Range(0, WeaponsCanSpawnHere.Count)].transform.position, true);
        }
    }

    #endregion

    #region Bot Spawn
    /// <summary>
    /// Unlike SetNewLevel the chance is uncapped: difficulty 3 gives 0.5, and from 8 on it is 1.0
    /// or more.
    /// </summary>
    public void SpawnAdditionalBots(int amount, int Difficulty)
    {
        SpawnBots(amount, 0.2f + (Difficulty * 0.1f));
    }

    private void SpawnBots(int amount, float ArmedProbability)
    {
        int temp;

        // The counter is shared across all bots and never reset. Every draw that places no bot
        // increases it, so after 250 such misses in total, each later bot can be skipped on its
        // first miss.
        bool spawned = false;
        int counter = 0;

        for (int i = 0; i < amount; i++)
        {
            spawned = false;
            while (!spawned)
            {
                temp = Random.Range(0, BotSpawnPoints.Count);
                // The line starts one unit above the point and must hit a WallsOnly collider, so
                // bots appear only where a wall blocks the direct line to the player.
                if (Physics.Linecast(BotSpawnPoints[temp].transform.position + Vector3.up * 1, player.transform.position, WallsOnly))
                {
                    if ((BotSpawnPoints[temp].transform.position - player.transform.position).sqrMagnitude > MinRadiusToBot)
                    {
                        if (Random.Range(0f, 1f) < ArmedProbability)
                            SpawnNewBot(BotSpawnPoints[temp].transform.position, true);
                        else
                            SpawnNewBot(BotSpawnPoints[temp].transform.position, false);
                        spawned = true;
                    }
                }
                if (!spawned)
                {
                    counter++;
                    if (counter > 250)
                    {
                        Debug.Log("Error counter:" + counter);
                        spawned = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Armed bots get a random id from SpawnableWeapons in both BotController and WeaponController
    /// so the two agree; unarmed bots get id 20 with fists, the id PickUpWeapon also treats as
    /// fists.
    /// </summary>
    private void SpawnNewBot(Vector3 posit, bool Armed)
    {
        GameObject newBot = Instantiate(BotPrefab, posit, Quaternion.identity);
        newBot.SetActive(true);
        if (Armed)
        {
            int random = SpawnableWeapons[Random.Range(0, SpawnableWeapons.Count)];
            newBot.GetComponent<BotController>().weaponId = random;
            newBot.GetComponent<WeaponController>().ChangeWeaponTo(random);
        }
        else
        {
            newBot.GetComponent<BotController>().weaponId = 20;
            newBot.GetComponent<WeaponController>().ChangeWeaponToFists();
        }
        Bots.Add(newBot);
    }

    /// <summary>
    /// A new wave starts once fewer than two bots remain; when it adds any bot, Count stays above 0
    /// and Win is not scheduled. Win follows after 0.2 seconds of scaled time.
    /// </summary>
    public void BotDies(GameObject botDies)
    {
        if (Bots.Contains(botDies))
            Bots.Remove(botDies);

        if (Bots.Count < 2)
        {
            if (isEndlessMode)
            {
                if (GameController.instance.Wave < GameController.instance.TotalWaves || GameController.instance.EndlessMode)
                {
                    SpawnAdditionalBots(GameController.instance.BotsPerWave, GameController.instance.Wave);
                    GameController.instance.Wave++;
                }
            }

            if (Bots.Count == 0)
            {
                Invoke("Win", 0.2f);
            }
        }
    }

    #endregion


    public void SpawnWeaponAtRandomPoint()
    {

        int count = WeaponSpawnPoints.Count;
        int random = Random.Range(0, count);

        SpawnNewWeapon(WeaponSpawnPoints[random].transform.position, true);
    }

    /// <summary>
    /// No closeness check here, and FullyLoaded false makes picking it up give exactly
    /// bulletsAmount rounds instead of a full magazine.
    /// </summary>
    public void SpawnNewWeapon(int weaponID, int bulletsAmount, Vector3 posit)
    {
        GameObject newWeapon = Instantiate(WeaponSpawnPrefab, posit, Quaternion.identity);
        newWeapon.SetActive(true);
        WeaponSpawnPoints.Add(newWeapon);

        PickUpWeapon temp = newWeapon.GetComponent<PickUpWeapon>();
        temp.SetWeapon(weaponID);
        temp.FullyLoaded = false;
        temp.Ammo = bulletsAmount;

        OnSpawnWeapon(temp);
    }

    public void SpawnNewWeapon(Vector3 posit, bool checkForTooClose)
    {
        if (!checkForTooClose || DistanceToNearestWeaponSpawn(posit) > MinRadiusBetweenWeapons)
        {
            GameObject newWeapon = Instantiate(WeaponSpawnPrefab, posit, Quaternion.identity);
            newWeapon.SetActive(true);
            WeaponSpawnPoints.Add(newWeapon);

            PickUpWeapon temp = newWeapon.GetComponent<PickUpWeapon>();
            temp.SetWeapon(SpawnableWeapons[Random.Range(0, SpawnableWeapons.Count)]);
            temp.FullyLoaded = true;

            OnSpawnWeapon(temp);
        }
    }

    public void SpawnNewWeapon(Vector3 posit, bool checkForTooClose, out bool spawned)
    {
        if (!checkForTooClose || DistanceToNearestWeaponSpawn(posit) > MinRadiusBetweenWeapons)
        {
            GameObject newWeapon = Instantiate(WeaponSpawnPrefab, posit, Quaternion.identity);
            newWeapon.SetActive(true);
            WeaponSpawnPoints.Add(newWeapon);

            PickUpWeapon temp = newWeapon.GetComponent<PickUpWeapon>();
            temp.SetWeapon(SpawnableWeapons[Random.Range(0, SpawnableWeapons.Count)]);
            temp.FullyLoaded = true;
            spawned = true;

            OnSpawnWeapon(temp);
        }
        else
            spawned = false;
    }

    /// <summary>
    /// Returns a squared distance; with no pickups tracked it returns 100000000, so the first
    /// pickup passes any smaller MinRadiusBetweenWeapons.
    /// </summary>
    private float DistanceToNearestWeaponSpawn(Vector3 posit)
    {
        float shortestDist = 100000000;
        float tempDist;

        for (int i = 0; i < WeaponSpawnPoints.Count; i++)
        {
            tempDist = (posit - WeaponSpawnPoints[i].transform.position).sqrMagnitude;
            if (tempDist < shortestDist)
                shortestDist = tempDist;
        }
        return shortestDist;
    }




}
