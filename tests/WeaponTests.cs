/*
 * Tests weapon firing, switching, reloading, projectiles, melee hits and throwables, with each
 * test starting its own quiet game. Tests fire or throw with a weapon, wait or step the engine,
 * and then check counts of cloned bullets and throwables, magazine rounds, the held weapon id, bot
 * states and the game's kill and life counters. Still sets a bot's speed to zero so distances to
 * it stay fixed while shots travel.
 */
using System.Linq;
using BraroLia.Localization;
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;
using Xunit;

public class WeaponTests : GameTest
{
	static Weapon Held => Wc.weapons[Wc.currentWeaponId];

	static GameObject Still(GameObject bot)
	{
		bot.GetComponent<BotController>().speed = 0f;
		return bot;
	}

	[Fact]
	public void EachShotUsesARoundAndEachFireTypeSpawnsItsBullets()
	{
		StartQuietGame();
		Wc.ChangeWeaponTo(0);
		Wc.Fire();
		Wc.Fire();
		// The second Fire in the same frame spawns nothing, and after the wait weapon 0 shows 11
		// rounds.
		Assert.Equal(1, Count("Bullet(Clone)"));
		Wait(0.45f);
		Assert.Equal(11, Held.bulletsInMag);

		Wc.ChangeWeaponTo(4);
		Wc.Fire();
		// One shot of weapon 4 adds five bullets, taking the count from 1 to 6.
		Assert.Equal(6, Count("Bullet(Clone)"));
		Wc.ChangeWeaponTo(6);
		Wc.Fire();
		Wait(0.2f);
		// Weapon 6 adds three bullets, and the count is only checked after 0.2 seconds of waiting.
		Assert.Equal(9, Count("Bullet(Clone)"));

		foreach (int id in new[] { 16, 7 })
		{
			Wc.ChangeWeaponTo(id);
			int rounds = Held.bulletsInMag;
			Wc.Fire();
			Wait(0.45f);
			Assert.Equal(rounds, Held.bulletsInMag);
		}
		// Neither weapon 16 nor 7 changes its magazine when fired, and between them the bullet
		// count rises only from 9 to 10.
		Assert.Equal(10, Count("Bullet(Clone)"));
	}

	[Fact]
	public void AnEmptyWeaponBecomesItsThrowableCopyThenThePistolOrTheFists()
	{
		StartQuietGame();
		Wc.ChangeWeaponTo(1);
		Held.bulletsInMag = 0;
		Wc.Fire();
		// Firing with an empty magazine still leaves one bullet in the scene.
		Assert.Equal(1, Count("Bullet(Clone)"));
		Wait(0.45f);
		// After the wait the empty weapon 1 has become weapon 9 with one round and the throwable
		// icon; throwing it leads to weapon 0.
		Assert.Equal(9, Wc.currentWeaponId);
		Assert.Equal(1, Held.bulletsInMag);
		Assert.True(Held.canFire);
		Assert.Equal("throwable", FireIconVisualizator.instance.icon.sprite.name);
		Wc.Fire();
		Assert.Equal(1, Count("Throwable(Clone)"));
		Wait(0.45f);
		Assert.Equal(0, Wc.currentWeaponId);

		WeaponController bot = Still(BotAhead(-6f)).GetComponent<WeaponController>();
		bot.ChangeWeaponTo(9);
		Engine.Step();
		// A bot handed weapon 9 switches to RunToWeapon with animator Param 1 and ends unarmed on
		// weapon 20.
		Assert.Equal(BotController.BotState.RunToWeapon, bot.GetComponent<BotController>().state);
		Assert.Equal(1, bot.GetComponent<BotController>().animator.GetInteger("Param"));
		Wait(0.45f);
		Assert.True(bot.isUnarmed);
		Assert.Equal(20, bot.currentWeaponId);
	}

	[Fact]
	public void SwitchingByIdRefillsAndByReferenceKeepsRoundsAndWeaponsThrowHoldFireAimAndReload()
	{
		StartQuietGame();
		Wc.weapons[2].bulletsInMag = 3;
		Wc.ChangeWeaponTo(2);
		// Switching by id refills the magazine to 12 even though 3 rounds were set; switching by
		// reference keeps the 3.
		Assert.Equal(12, Held.bulletsInMag);
		Wc.weapons[4].bulletsInMag = 3;
		Wc.ChangeWeaponTo(Wc.weapons[4]);
		Assert.Equal(4, Wc.currentWeaponId);
		Assert.Equal(3, Held.bulletsInMag);
		Assert.True(Held.weaponObject.activeSelf);

		Wc.ChangeWeaponTo(0);
		Wc.Throw();
		// Throwing weapon 0 spawns one throwable and leaves weapon 8 held.
		Assert.Equal(8, Wc.currentWeaponId);
		Assert.Equal(1, Count("Throwable(Clone)"));
		Wait(0.45f);

		Wc.SetFire(true);
		Wait(1f);
		Wc.SetFire(false);
		// Holding fire for one second spawns three bullets.
		Assert.Equal(3, Count("Bullet(Clone)"));

		WeaponController bot = Still(BotAhead(6f)).GetComponent<WeaponController>();
		bot.AimArmAt(bot.arm.position + new Vector3(0f, -1f, 1f));
		// The target is 1 down and 1 forward of the arm, so the pitch is atan(1/1), which is 45
		// degrees, with no roll.
		Assert.Equal(45f, bot.arm.eulerAngles.x, 1);
		Assert.Equal(0f, bot.arm.eulerAngles.z, 1);

		Weapon w = Wc.weapons[1];
		w.bulletsInMag = 0;
		w.bulletsMag = 0;
		w.WeaponFix();
		w.WeaponRechargeNow();
		// With no spare magazines, neither a fix nor a reload adds rounds.
		Assert.Equal(0, w.bulletsInMag);
		w.bulletsMag = 2;
		w.WeaponFix();
		Assert.Equal(12, w.bulletsInMag);
		w.bulletsInMag = 0;
		w.WeaponRechargeNow();
		Assert.Equal(12, w.bulletsInMag);
		// With two spare magazines the fix fills the magazine to 12, a later reload refills it to
		// 12, and one spare is left.
		Assert.Equal(1, w.bulletsMag);
	}

	[Fact]
	public void BulletsKeepTheirSpeedKillBotsAndHitThePlayer()
	{
		StartQuietGame();
		GameObject bot = Still(BotAhead(5f));
		Wc.ChangeWeaponTo(0);
		Wc.Fire();
		Engine.Steps(3);
		Assert.Equal(15f, Find<Projectile>().GetComponent<Rigidbody>().velocity.magnitude, 3);
		Wait(0.5f);
		Assert.True(bot == null);
		Assert.Equal(1, Game.Kills);

		Still(BotAhead(5f)).GetComponent<WeaponController>().ChangeWeaponTo(0);
		Wait(0.5f);
		// A still bot holding weapon 0 five units away costs the player one life, taking Lives to
		// 2.
		Assert.Equal(2, Game.Lives);
	}

	[Fact]
	public void ABulletIsStoppedOnItsThirdWallBounce()
	{
		StartQuietGame();
		for (int side = -1; side <= 1; side += 2)
			Layout.Obj("TestWall", null, true, new Vector3(1.5f * side, 20f, 0f)).AddComponent<BoxCollider>().tag = "Wall";
		GameObject bullet = Object.Instantiate(Wc.weapons[0].bulletPrefab, new Vector3(0f, 20f, 0f), Quaternion.identity);
		bullet.GetComponent<Projectile>().Speed = 15f;
		bullet.GetComponent<Rigidbody>().AddForce(new Vector3(15f, 0f, 0f), ForceMode.VelocityChange);
		Wait(0.3f);
		Assert.True(bullet.GetComponent<Renderer>().enabled);
		Wait(0.2f);
		// By 0.5 seconds the third bounce has hidden the bullet, made it kinematic and cut
		// emission to zero; it is destroyed within 3 more seconds.
		Assert.False(bullet.GetComponent<Renderer>().enabled);
		Assert.True(bullet.GetComponent<Rigidbody>().isKinematic);
		Assert.Equal(0f, bullet.GetComponent<ParticleSystem>().emission.rate.constant);
		Wait(3f);
		Assert.True(bullet == null);
	}

	[Fact]
	public void OnlyAPenetratingBulletPassesThroughABodyAndBulletsExpireAfter30Seconds()
	{
		StartQuietGame();
		GameObject near = Still(BotAhead(3f)), far = Still(BotAhead(8f));
		Wc.ChangeWeaponTo(0);
		Wc.Fire();
		Wait(0.6f);
		Assert.True(near == null);
		// A normal bullet stops in the near bot, so the far bot behind it lives.
		Assert.False(far == null);

		near = Still(BotAhead(3f));
		Wc.ChangeWeaponTo(3);
		Wc.Fire();
		Collider bolt = Engine.Live<Projectile>().Single(p => p.Penetrate).GetComponent<Collider>();
		// Steps at most 60 frames until the penetrating bolt has killed the near bot.
		for (int i = 0; i < 60 && near != null; i++)
			Engine.Step();
		Wait(0.2f);
		Assert.False(bolt.enabled);
		Wait(0.6f);
		Assert.True(near == null && far == null);
		// The kill counter is 3, which also counts the far bot.
		Assert.Equal(3, Game.Kills);

		Object.Instantiate(Wc.weapons[0].bulletPrefab, new Vector3(0f, 20f, 0f), Quaternion.identity);
		Wait(29f, 1f);
		Assert.Equal(1, Count("Bullet(Clone)"));
		Wait(1.5f, 1f);
		// A lone bullet is still there after 29 seconds and gone after 30.5.
		Assert.Equal(0, Count("Bullet(Clone)"));
	}

	[Fact]
	public void MeleeKillsOrStunsWearsTheWeaponAndFistsHitThePlayer()
	{
		StartQuietGame();
		Wc.ChangeWeaponTo(7);
		var trigger = Held.weaponObject.GetComponent<MeleeWeaponTrigger>();
		Pc.isActive = true;
		GameObject bot = Still(BotAhead(1.2f));
		Engine.Steps(2);
		Assert.True(bot == null);
		Assert.Equal(1, Game.Kills);
		Assert.Equal(4, Held.bulletsInMag);
		// The melee hit kills the bot, takes the weapon to 4 rounds and leaves the player with 2
		// lives.
		Assert.Equal(2, Game.Lives);

		trigger.Damage = 0;
		bot = Still(BotAhead(1.2f));
		Engine.Steps(2);
		// With Damage 0 the hit stuns the bot and does not lower the rounds.
		Assert.Equal(BotController.BotState.Stunned, bot.GetComponent<BotController>().state);
		Assert.Equal(4, Held.bulletsInMag);

		trigger.Damage = 500;
		trigger.HitAnything = false;
		Held.bulletsInMag = 1;
		Still(BotAhead(1.2f));
		Engine.Steps(2);
		Assert.Equal(1, Count("Throwable(Clone)"));
		// With HitAnything false and one round left, the hit spawns a throwable and leaves weapon
		// 20 held.
		Assert.Equal(20, Wc.currentWeaponId);
	}

	[Fact]
	public void ThrowablesStunThenKillBotsAndStunDisarmAndKillAFirstPersonPlayer()
	{
		LANRIDORVariables.Instance.SaveVariable("%BOT_REACTION%", 1.5f);
		StartQuietGame();
		GameObject throwable = Wc.weapons[8].bulletPrefab;
		GameObject bot = Still(BotAhead(4f));
		GameObject first = Object.Instantiate(throwable, bot.transform.position + Vector3.up, Quaternion.identity);
		Engine.Steps(2);
		// The first throwable stuns the bot and stays non-kinematic; a second one kills it, and
		// the first is destroyed within 3 seconds.
		Assert.Equal(BotController.BotState.Stunned, bot.GetComponent<BotController>().state);
		Assert.False(first.GetComponent<Rigidbody>().isKinematic);
		Object.Instantiate(throwable, bot.transform.position + Vector3.up, Quaternion.identity);
		Engine.Steps(2);
		Assert.True(bot == null);
		Assert.Equal(1, Game.Kills);
		Wait(3f);
		Assert.True(first == null);

		GameObject player = Level.player;
		var fp = player.AddComponent<FirstPersonController>();
		var wc = player.AddComponent<WeaponController>();
		wc.weapons = Wc.weapons;
		wc.ChangeWeaponTo(2);
		int pickups = Level.WeaponSpawnPoints.Count;
		Object.Instantiate(throwable, player.transform.position, Quaternion.identity);
		Engine.Step();
		// The expected stun of 1.5 seconds is the same value saved for %BOT_REACTION% before the
		// game starts.
		Assert.Equal(Time.time + 1.5f, fp.StunTimer, 1);
		Assert.True(wc.isUnarmed);
		Assert.Equal(pickups + 1, Level.WeaponSpawnPoints.Count);
		// The hit disarms the player and adds one pickup to WeaponSpawnPoints, but Lives stays at
		// 3 until the next throwable, which lowers it to 2.
		Assert.Equal(3, Game.Lives);

		Pc.isActive = true;
		Object.Instantiate(throwable, player.transform.position, Quaternion.identity);
		Engine.Step();
		Assert.Equal(2, Game.Lives);
	}
}
