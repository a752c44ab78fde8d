using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part: loads scene 0, waits for the cloud, presses level 1's button and then, as a
/// VR player would, turns the head toward the nearest live bot each frame until the level ends.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 60000;
		Layout.Register();
		Engine.Start();
		while (!GBNHZinit.isLoaded)
			Engine.Step();
		GameObject.Find("Level1Button").GetComponent<Button>().onClick.Invoke();

		for (int frame = 0; frame < maxFrames && !Ended(); frame++)
		{
			LookAtNearestBot();
			Engine.Step(1f / 30f);
		}

		GameController game = GameController.instance;
		string result = LevelController.instance == null ? "not started" : LevelController.instance.WinScreen.activeSelf ? "won" : LevelController.instance.LoseScreen.activeSelf ? "lost" : "time cap reached";
		Console.WriteLine("Result: " + result + ", kills " + game?.Kills + ", lives " + game?.Lives + ", money " + PlayerPrefs.GetFloat("%MONEY%") + ", frames " + Engine.frameCount);
		return Engine.exceptions == 0 ? 0 : 1;
	}

	static bool Ended()
	{
		LevelController level = LevelController.instance;
		return level != null && (level.WinScreen.activeSelf || level.LoseScreen.activeSelf);
	}

	public static void LookAtNearestBot()
	{
		Camera head = Camera.main;
		LevelController level = LevelController.instance;
		if (head == null || level == null)
			return;
		Vector3 eye = head.transform.position;
		GameObject bot = level.Bots.Where(b => b != null).OrderBy(b => (b.transform.position - eye).sqrMagnitude).FirstOrDefault();
		if (bot == null)
			return;
		// No head is ever quite still: the gaze sways a few degrees around the target.
		head.transform.LookAt(bot.transform.position + Vector3.up);
		head.transform.Rotate(0f, 8f * (float)Math.Sin(Time.realtimeSinceStartup * 5f), 0f);
	}
}
