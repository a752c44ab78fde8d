/*
 * Tests how weapon pickups and bots behave by driving the game frame by frame. Each test starts a
 * quiet game, spawns pickups and bots, steps the engine or waits, and then asserts on weapon ids,
 * magazine rounds, bot states and the level's lists. The Pickup helper is used by every test
 * except the tracking one to get a handle on a pickup it has just spawned.
 */
using BraroLia.Localization;
using UnityEngine;
using Xunit;

public class PickupAndBotTests : GameTest
{
	static PickUpWeapon Pickup(int id, int ammo, Vector3 position)
	{
		Level.SpawnNewWeapon(id, ammo, position);
		// Takes the last spawn point, which is the new pickup only if SpawnNewWeapon appends to
		// WeaponSpawnPoints.
		return Level.WeaponSpawnPoints[Level.WeaponSpawnPoints.Count - 1].GetComponent<PickUpWeapon>();
	}

	[Fact]
	public void HoldingTheGazeOnANearPickupTakesItWithItsAmmo()
	{
		StartQuietGame();
		Pc.isActive = true;
		PickUpWeapon pickup = Pickup(3, 4, Head.position + Head.forward * 3f);
		Engine.Step();
		Assert.True(pickup.WeaponModels[3].activeSelf);
		Assert.False(pickup.WeaponModels[0].activeSelf);
		float yaw = pickup.transform.eulerAngles.y;
		Head.Rotate(0f, 90f, 0f);
		Engine.Step();
		// Turning the head must change the pickup's yaw, so it turns to follow the view.
		Assert.NotEqual(yaw, pickup.transform.eulerAngles.y);

		Head.LookAt(pickup.transform.position);
		// Sixty frames of gaze show the crosshair and progress ring but do not yet swap the
		// weapon; the swap has happened by 125 frames in total.
		Engine.Steps(60);
		Assert.True(GameObject.Find("GreenCrosschair").activeSelf);
		Assert.True(GameObject.Find("ProgressRing").activeSelf);
		Assert.Equal(0, Wc.currentWeaponId);
		Engine.Steps(65);
		Assert.Equal(3, Wc.currentWeaponId);
		Assert.Equal(4, Wc.weapons[3].bulletsInMag);
		Assert.True(pickup == null);
		Assert.DoesNotContain(pickup.gameObject, Level.WeaponSpawnPoints);
	}

	[Fact]
	public void AFarPickupIgnoresTheGazeAndOnlyUnarmedBotsPickUp()
	{
		// The pick distance of 2 is shorter than the 3 units between head and pickup, so gazing
		// must not take it.
		PlayerPrefs.SetFloat("%PICK_DIST%", 2f);
		StartQuietGame();
		Pc.isActive = true;
		PickUpWeapon pickup = Pickup(5, 2, Head.position + Head.forward * 3f);
		Engine.Step();
		Head.Rotate(-90f, 0f, 0f);
		Engine.Step();
		Head.LookAt(pickup.transform.position);
		Engine.Steps(150);
		Assert.Equal(0, Wc.currentWeaponId);

		var armed = BotAhead(8f).GetComponent<WeaponController>();
		armed.ChangeWeaponTo(1);
		// A bot that already holds weapon 1 keeps it; only the unarmed bot below takes weapon 5
		// with its 2 rounds.
		pickup.BotPickUpWeapon(armed);
		Assert.Equal(1, armed.currentWeaponId);
		var unarmed = BotAhead(8f).GetComponent<WeaponController>();
		pickup.BotPickUpWeapon(unarmed);
		Assert.Equal(5, unarmed.currentWeaponId);
		Assert.Equal(2, unarmed.weapons[5].bulletsInMag);
		Assert.Equal(5, unarmed.GetComponent<BotController>().weaponId);
		Assert.DoesNotContain(pickup.gameObject, Level.WeaponSpawnPoints);
	}

	[Fact]
	public void PickupsThePlayerStandsAtAreTracked()
	{
		StartQuietGame();
		PickUpWeapon pickup = Pickup(2, 5, Head.position);
		Engine.Step();
		Assert.Contains(pickup.gameObject, Game.items);
		// Lifting the pickup 5 units above the player must drop it from Game.items on the next
		// frame.
		pickup.transform.position += Vector3.up * 5f;
		Engine.Step();
		Assert.DoesNotContain(pickup.gameObject, Game.items);
	}

	[Fact]
	public void BotsRunAtThePlayerRunForAWeaponAfterThrowingAndStandWhileStunned()
	{
		StartQuietGame();
		GameObject bot = BotAhead(8f);
		var controller = bot.GetComponent<BotController>();
		float Distance() => Vector3.Distance(bot.transform.position, Level.player.transform.position);
		float start = Distance();
		Wait(1f);
		// The bot closes between 1.9 and 2.1 units in one second of running at the player.
		Assert.InRange(Distance(), start - 2.1f, start - 1.9f);

		controller.Stun(0.5f);
		Vector3 stunned = bot.transform.position;
		Wait(0.4f);
		Assert.Equal(stunned, bot.transform.position);
		Wait(0.2f);
		Assert.Equal(BotController.BotState.RunToPlayer, controller.state);

		// The pickup is placed one unit to the side so a second of RunToWeapon is enough to reach
		// and take it.
		PickUpWeapon pickup = Pickup(6, 30, bot.transform.position + new Vector3(1f, 0.5f, 0f));
		controller.state = BotController.BotState.RunToWeapon;
		Wait(1f);
		Assert.Equal(6, bot.GetComponent<WeaponController>().currentWeaponId);
		Assert.Equal(BotController.BotState.RunToPlayer, controller.state);
		Assert.True(pickup == null);

		controller.Death();
		// Death removes the bot from Level.Bots at once, but the object is gone only after the
		// next frame.
		Assert.DoesNotContain(bot, Level.Bots);
		Engine.Step();
		Assert.True(bot == null);
	}
}
