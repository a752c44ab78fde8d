/*
 * Checks level behaviour of the Game scene frame by frame: setup from stored preferences, bot
 * spawning, the waypoint route, gaze-fired shooting, slow motion, scoring, lives, winning,
 * survival waves and pausing. Each test seeds PlayerPrefs or shared variables, loads a level with
 * StartGame or StartQuietGame, and advances time with Engine.Step, Steps or Wait. It then asserts
 * on the controllers' public state, PlayerPrefs and Engine's log.
 */
using System.Linq;
using System.Threading.Tasks;
using BraroLia.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests : GameTest
{
	/// <summary>
	/// The 40 stored as %MONEY% before loading comes back as Score. Level 2 at difficulty 1 is
	/// expected to hold four bots and five pickups.
	/// </summary>
	[Fact]
	public void LevelStartCreatesTheLocationScoreLivesPickupsAndHiddenBots()
	{
		PlayerPrefs.SetFloat("%MONEY%", 40f);
		PlayerPrefs.SetInt("difficulty", 1);
		StartGame(2);

		Assert.Equal(1, Count("Location2(Clone)"));
		Assert.Equal(40, Game.Score);
		Assert.Equal(3, Game.Lives);
		Assert.Equal(4, Level.Bots.Count);
		Assert.Equal(5, Level.WeaponSpawnPoints.Count);
		// Compares the squared distance between every pair of pickups with
		// MinRadiusBetweenWeapons.
		foreach (GameObject a in Level.WeaponSpawnPoints)
			Assert.All(Level.WeaponSpawnPoints.Where(b => b != a), b => Assert.True((a.transform.position - b.transform.position).sqrMagnitude > Level.MinRadiusBetweenWeapons));
		Assert.All(Level.Bots, b => Assert.Contains(Level.BotSpawnPoints, p => Vector3.Distance(p.transform.position, b.transform.position) < 0.01f));
		Assert.True(Vector3.Distance(GameObject.Find("Waypoint0").transform.position, Level.player.transform.position) < 0.1f);
	}

	[Fact]
	public void BotsSpawnOnlyBehindWallsAndFarFromThePlayerArmedByChance()
	{
		StartQuietGame();
		Level.Bots.Clear();
		Level.player.transform.position = Level.BotSpawnPoints[0].transform.position;
		Level.SpawnAdditionalBots(6, 8);
		Assert.Equal(6, Level.Bots.Count);
		foreach (GameObject bot in Level.Bots)
		{
			Vector3 p = bot.transform.position;
			// A Linecast that hits something on the WallsOnly mask means a wall stands between the
			// bot at head height and the player.
			Assert.True(Physics.Linecast(p + Vector3.up, Level.player.transform.position, Level.WallsOnly));
			Assert.True((p - Level.player.transform.position).sqrMagnitude > Level.MinRadiusToBot);
			Assert.NotEqual(20, bot.GetComponent<BotController>().weaponId);
		}

		// A second argument of -2 leaves every bot added by this call unarmed.
		Level.SpawnAdditionalBots(3, -2);
		Assert.All(Level.Bots.Skip(6), b => Assert.True(b.GetComponent<WeaponController>().isUnarmed));

		// An unreachable minimum distance leaves no point that can pass, and the points with a
		// clear line to the player are dropped as well. The five-second wait shows that the search
		// ends, adds no bot (still 6 + 3 = 9) and logs its error counter.
		Level.MinRadiusToBot = float.MaxValue;
		Level.BotSpawnPoints.RemoveAll(p => !Physics.Linecast(p.transform.position + Vector3.up, Level.player.transform.position, Level.WallsOnly));
		Assert.True(Task.Run(() => Level.SpawnAdditionalBots(1, 8)).Wait(5000));
		Assert.Equal(9, Level.Bots.Count);
		Assert.True(Logged("Error counter:251"));
	}

	[Fact]
	public void ThePlayerWalksTheRouteStoppingAtEachWaypointAndLoops()
	{
		LANRIDORVariables.Instance.SaveVariable("%PLAYER_SPEED%", 8f);
		PlayerPrefs.SetFloat("%STOP_TIME%", 1f);
		StartGame();
		ClearBots();
		Transform player = Level.player.transform;
		Vector3 waypoint1 = GameObject.Find("Waypoint1").transform.position;
		// Turning the head 30 degrees each frame keeps time at full rate, because a still head
		// slows it. The loop runs until the player is within 0.5 of Waypoint1 or 600 frames pass.
		for (int i = 0; i < 600 && Vector3.Distance(player.position, waypoint1) >= 0.5f; i++)
		{
			Head.Rotate(0f, 30f, 0f);
			Engine.Step();
		}
		Vector3 stop = player.position;
		// With a stop time of 1 second the player is still after 0.8 seconds and moving again by
		// 1.3. The camera's parent moves with the player.
		Wait(0.8f);
		Assert.Equal(stop, player.position);
		Wait(0.5f);
		Assert.NotEqual(stop, player.position);
		Assert.Equal(Camera.main.transform.parent.position, player.position);
		// Four more game seconds at speed 8 bring the route back round to waypoint 0.
		Wait(4f);
		Assert.Equal(0, Layout.Get<int>(Pc, "nextWaypoint"));
	}

	[Fact]
	public void TheGazeOnABotFiresTheWeaponAndTurnsTheCrosshairRed()
	{
		StartGame();
		ClearBots();
		GameObject bot = BotAhead(5f);
		// Speed 0 keeps the bot on the gaze ray, so two frames are enough to show the red, rotated
		// crosshair.
		bot.GetComponent<BotController>().speed = 0f;
		Engine.Steps(2);
		Assert.True(GameObject.Find("RedCrosschair").activeSelf);
		Assert.NotEqual(0f, GameObject.Find("RedCrosschair").transform.localEulerAngles.z);
		// With quarter-second frames, the 0.5-second wait takes two steps, and the bot is expected
		// to be destroyed within them.
		Wait(0.5f, 0.25f);
		Assert.Equal(1, Game.Kills);
		Assert.True(bot == null);
		Engine.Step();
		Assert.True(GameObject.Find("MainCrosschair").activeSelf);
	}

	[Fact]
	public void TimeSlowsWhileTheHeadIsStillAndReturnsWhenItTurns()
	{
		StartGame();
		ClearBots();
		Engine.Steps(5);
		// Five still frames drop the time scale to 0.02, and the fixed step scales with it: 0.02 ×
		// 0.02 = 0.0004. A 3-degree turn is too small to restore it, while a 30-degree turn
		// restores 1 and 0.02.
		Assert.Equal(0.02f, Time.timeScale);
		Assert.Equal(0.0004f, Time.fixedDeltaTime, 6);
		Head.Rotate(0f, -3f, 0f);
		Engine.Steps(3);
		Assert.Equal(0.02f, Time.timeScale);
		Head.Rotate(0f, 30f, 0f);
		Engine.Steps(3);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0.02f, Time.fixedDeltaTime, 6);
	}

	[Fact]
	public void KillsCountInBothModesButScoreOnlyInSurvival()
	{
		StartQuietGame();
		Game.Kills = 0;
		// Outside survival mode a kill adds to Kills and the counter text but not to Score.
		Game.EarnScoreForKill(GameController.KillType.shot);
		Assert.Equal(0, Game.Score);
		Assert.Equal("1", Game.KillCounterText.text);

		// In survival mode a melee kill is worth 10. It goes to Score, to this run's score and to
		// the global count, and shows as +10 for less than 1.1 seconds.
		PlayerPrefs.SetInt("endlessmode", 1);
		int global = GameController.GlobalKills;
		Game.EarnScoreForKill(GameController.KillType.melee);
		Assert.Equal(10, Game.Score);
		Assert.Equal(10, Game.ScoreInThisRun);
		Assert.Equal(2, Game.Kills);
		Assert.Equal(global + 1, GameController.GlobalKills);
		Assert.Equal("10", Game.ScoreText.text);
		Assert.Equal("+10", BonusMoneyForKillVisualize.instance.bonusText.text);
		Assert.True(BonusMoneyForKillVisualize.instance.bonusText.gameObject.activeSelf);
		Wait(1.1f);
		Assert.False(BonusMoneyForKillVisualize.instance.bonusText.gameObject.activeSelf);
	}

	[Fact]
	public void AHitCostsALifeThenInvulnerabilityAndTheLastLifeLosesTheLevel()
	{
		StartQuietGame();
		Game.Score = 70;
		Pc.Die();
		Assert.Equal(2, Game.Lives);
		Assert.True(GameObject.Find("HitEffect").activeSelf);
		Assert.False(Game.LiveIcons[2].activeSelf);
		// A hit straight after the first costs nothing. Each later hit comes after the 0.35-second
		// invulnerability has passed, so four calls cost three lives.
		Pc.Die();
		Assert.Equal(2, Game.Lives);
		Wait(0.35f);
		Assert.Null(GameObject.Find("HitEffect"));
		Pc.Die();
		Wait(0.35f);
		Pc.Die();

		// Losing stops time, logs the ad and the analytics event, and saves the score of 70 as
		// money.
		Assert.Equal(0, Game.Lives);
		Assert.True(Level.LoseScreen.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Logged("Ad shown: lose"));
		Assert.True(Logged("Analytics: Lose Level 1"));
		Assert.Equal(70f, PlayerPrefs.GetFloat("%MONEY%"));
	}

	[Fact]
	public void TheLastBotWinsWithABonusAndRaisesTheDifficulty()
	{
		PlayerPrefs.SetInt("difficulty", 2);
		StartGame();
		Pc.isActive = false;
		Game.Score = 30;
		foreach (GameObject bot in Level.Bots.ToList())
			bot.GetComponent<BotController>().Death();
		Wait(0.25f);

		Assert.True(Level.WinScreen.activeSelf);
		Assert.True(Logged("Ad shown: win"));
		// Money ends at 140 from a score of 30, so this win at difficulty 2 adds 110, and the
		// stored difficulty rises to 3.
		Assert.Equal(140f, PlayerPrefs.GetFloat("%MONEY%"));
		Assert.Equal(3, PlayerPrefs.GetInt("difficulty"));
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void InSurvivalANewWaveComesWhenFewerThanTwoBotsAreLeft()
	{
		PlayerPrefs.SetInt("endlessmode", 1);
		StartGame();
		Pc.isActive = false;
		// The level starts with three bots. The second death leaves one, fewer than two, so a new
		// wave raises the count to four and sets Wave to 1.
		Level.Bots[0].GetComponent<BotController>().Death();
		Assert.Equal(2, Level.Bots.Count);
		Level.Bots[0].GetComponent<BotController>().Death();
		Assert.Equal(4, Level.Bots.Count);
		Assert.Equal(1, Game.Wave);
		Wait(0.5f);
		Assert.False(Level.WinScreen.activeSelf);
	}

	[Fact]
	public void PauseResumeReplayAndBackToTheMenu()
	{
		StartQuietGame();
		Level.OnPause(true);
		Assert.True(Level.pauseScreen.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Logged("Ad shown: pause"));
		// The log is cleared so that the next assertion proves the pause button shows its own ad.
		Engine.log.Clear();
		GameObject.Find("PauseButton").GetComponent<PauseAds>().BTN_PauseClick();
		Assert.True(Logged("Ad shown: pause"));
		Level.OnPause(false);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Logged("Tap Resume PW"));

		// Replay saves the score of 90 as money. LoadMenu(false) takes effect on the next step and
		// leaves startImmidiatly at 0.
		Game.Score = 90;
		Game.Replay();
		Assert.Equal(90f, PlayerPrefs.GetFloat("%MONEY%"));
		Level.LoadMenu(false);
		Engine.Step();
		Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
		Assert.Equal(0, PlayerPrefs.GetInt("startImmidiatly"));
	}
}
