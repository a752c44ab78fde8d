using System;
using System.Linq;
using BraroLia;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a reset engine with the example's scenes registered.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		Engine.Reset();
		Layout.Register();
	}

	public void Dispose()
	{
		int exceptions = Engine.exceptions;
		string log = string.Join("\n", Engine.log.Where(l => l != null && l.StartsWith("Exception")).Take(3));
		Engine.Reset();
		Assert.True(exceptions == 0, log);
	}

	protected static LevelController Level => LevelController.instance;
	protected static GameController Game => GameController.instance;
	protected static PlayerController Pc => Level.player.GetComponent<PlayerController>();
	protected static Transform Head => Camera.main.transform;
	protected static WeaponController Wc => Head.GetComponent<WeaponController>();
	protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
	protected static bool Logged(string text) => Engine.log.Any(l => l != null && l.Contains(text));
	protected static int Count(string name) => Engine.Live<Transform>().Count(t => t.name == name);

	protected static MenuManager OpenMenu()
	{
		Engine.Start();
		return Find<MenuManager>();
	}

	/// <summary>
	/// Loads the Game scene at a level and runs its first frame.
	/// </summary>
	protected static void StartGame(int level = 1)
	{
		PlayerPrefs.SetInt("levelCurrent", level);
		SceneManager.LoadScene("Game");
		Engine.Step();
	}

	/// <summary>
	/// Starts a level with no bots left in it and the player's controller stopped, so that time
	/// runs at its normal rate.
	/// </summary>
	protected static void StartQuietGame()
	{
		StartGame();
		Pc.isActive = false;
		Time.timeScale = 1f;
		ClearBots();
	}

	protected static void ClearBots()
	{
		foreach (GameObject bot in Level.Bots)
		{
			bot.SetActive(false);
			UnityEngine.Object.Destroy(bot);
		}
		Level.Bots.Clear();
		// A stand-in entry keeps the level from being won when a test's own bot dies.
		Level.Bots.Add(new GameObject("Reserve"));
		Engine.Step();
	}

	/// <summary>
	/// Places a bot on the ground before the head, facing it, and keeps it in the level's list.
	/// </summary>
	protected static GameObject BotAhead(float distance)
	{
		Vector3 ground = Head.position + Head.forward * distance - Vector3.up;
		GameObject bot = UnityEngine.Object.Instantiate(Level.BotPrefab, ground, Quaternion.LookRotation(-Head.forward));
		bot.GetComponent<WeaponController>().ChangeWeaponToFists();
		Level.Bots.Add(bot);
		return bot;
	}

	protected static void Wait(float gameSeconds, float frame = 1f / 60f)
	{
		float end = Time.time + gameSeconds;
		for (int i = 0; i < 20000 && Time.time < end && Time.timeScale > 0f; i++)
			Engine.Step(frame);
	}
}
