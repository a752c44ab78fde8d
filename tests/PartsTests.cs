/*
 * Checks smaller components one by one, mostly on bare objects made by Layout.Obj in a running
 * menu or a quiet game. The components are the gaze timers and the trigger manager, the collider
 * finder, the stun tint, the FPS counter, random sound, the scene swapper, the character animator
 * and the location spawner. Gaze tests aim the main camera at objects placed by Ahead and count
 * frames until something fires.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;
using Utils;
using VRBase;
using VRStandardAssets.Utils;
using Xunit;

public class PartsTests : GameTest
{
	/// <summary>
	/// Puts a sphere collider on the head's forward ray at the given distance, so a gaze raycast
	/// from the main camera hits it.
	/// </summary>
	static GameObject Ahead(string name, float distance)
	{
		GameObject go = Layout.Obj(name, null, true, Head.position + Head.forward * distance);
		go.AddComponent<SphereCollider>();
		return go;
	}

	[Fact]
	public void AGazeTriggerFiresOnceAfterTheHoldThenRepeatsInRealTime()
	{
		StartQuietGame();
		var trigger = Ahead("Target", 3f).AddComponent<VRTimedTrigger>();
		Layout.Set(trigger, "repeatingTime", 0.5f);
		int once = 0, repeats = 0, messages = 0;
		trigger.AddOneShotListener(() => once++);
		Layout.Get<UnityEvent>(trigger, "triggerEventReapeting").AddListener(() => repeats++);
		Action done = () => messages++;
		VRTimedTrigger.OnTrigger += done;
		// After 55 frames the hold is unfinished, and by 65 it is complete, firing the one-shot,
		// the first repeat and the static OnTrigger once each. 31 more frames pass the 0.5-second
		// repeat.
		Engine.Steps(55);
		Assert.Equal(0, once);
		Assert.True(GameObject.Find("GreenCrosschair").activeSelf);
		Engine.Steps(10);
		Assert.Equal(1, once);
		Assert.Equal(1, repeats);
		Assert.Equal(1, messages);
		Engine.Steps(31);
		Assert.Equal(2, repeats);
		// The static handler is removed so that it does not outlive this test.
		VRTimedTrigger.OnTrigger -= done;

		Head.Rotate(-90f, 0f, 0f);
		Engine.Step();
		Assert.True(GameObject.Find("MainCrosschair").activeSelf);
		// With time stopped and the trigger disabled, 70 frames of gaze fire nothing. Once it is
		// re-enabled and re-aimed, 65 frames fire it again, so the hold counts real time.
		Time.timeScale = 0f;
		trigger.enabled = false;
		Head.Rotate(90f, 0f, 0f);
		Engine.Steps(70);
		Assert.Equal(1, once);
		trigger.enabled = true;
		Head.Rotate(-90f, 0f, 0f);
		Engine.Step();
		Head.Rotate(90f, 0f, 0f);
		Engine.Steps(65);
		Assert.Equal(2, once);
	}

	[Fact]
	public void AGazeButtonCountsRealTimeAtAnyTimeScaleAndTheManagerRaisesEventsByType()
	{
		StartQuietGame();
		var button = Ahead("Button", 3f).AddComponent<VRTimedTriggerUI>();
		int once = 0;
		Layout.Get<UnityEvent>(button, "triggerEventOneShot").AddListener(() => once++);
		// Slowing and then stopping time does not halt the hold: 55 plus 10 frames still fire it.
		Time.timeScale = 0.5f;
		Engine.Steps(55);
		Assert.Equal(0, once);
		Time.timeScale = 0f;
		Engine.Steps(10);
		Assert.Equal(1, once);

		int raised = 0;
		UnityAction count = () => raised++;
		// Each type's listener counts once, and after removal nothing counts. Raising the
		// undefined value 7 must not throw, because Dispose fails the test on any logged
		// exception.
		VRTriggerManager.AddTriggerListener(VRTriggerTypeOneShot.None, count);
		VRTriggerManager.AddTriggerListener(VRTriggerTypeTimed.None, count);
		VRTriggerManager.TriggerEvent(VRTriggerTypeOneShot.None);
		VRTriggerManager.TriggerEvent(VRTriggerTypeTimed.None);
		VRTriggerManager.RemoveTriggerListener(VRTriggerTypeOneShot.None, count);
		VRTriggerManager.RemoveTriggerListener(VRTriggerTypeTimed.None, count);
		VRTriggerManager.TriggerEvent(VRTriggerTypeOneShot.None);
		VRTriggerManager.TriggerEvent((VRTriggerTypeTimed)7);
		Assert.Equal(2, raised);
	}

	[Fact]
	public void TheColliderFinderPicksTheNearestControlOrTheFirstTaggedObject()
	{
		StartQuietGame();
		var center = new Vector2(Screen.width / 2f, Screen.height / 2f);
		GameObject near = Ahead("Near", 2f), far = Ahead("Far", 4f);
		near.tag = "Finish";
		far.AddComponent<Text>();
		// For a type both objects carry, the nearest collider wins. A type only the far object
		// carries returns that object's component, and the tag lookup returns the tagged near
		// object.
		Assert.Same(near.GetComponent<SphereCollider>(), ColliderFinder.FindCollidedControl<SphereCollider>(center));
		Assert.Same(far.GetComponent<Text>(), ColliderFinder.FindCollidedControl<Text>(center));
		Assert.Same(near, ColliderFinder.FindCollidedObjectByTag(center, "Finish"));
		Assert.Null(ColliderFinder.FindCollidedControl<Slider>(center));
		Assert.Null(ColliderFinder.FindCollidedObjectByTag(center, "Respawn"));
	}

	[Fact]
	public void TheStunTintIsSolidThenFadesOverTheLastSecond()
	{
		OpenMenu();
		GameObject go = Layout.Obj("Stun");
		var image = go.AddComponent<Image>();
		var effect = go.AddComponent<StunHitVisualEffect>();
		effect.FPC = go.AddComponent<FirstPersonController>();
		effect.Solid = new Color(1f, 0f, 0f, 1f);
		effect.Transparent = new Color(1f, 0f, 0f, 0f);
		effect.FPC.Stun(2f);
		// For a 2-second stun the tint is solid after one frame, about half clear at 1.5 seconds,
		// and fully clear by 2.1.
		Engine.Step();
		Assert.Equal(1f, image.color.a);
		Wait(1.5f);
		Assert.InRange(image.color.a, 0.4f, 0.6f);
		Wait(0.6f);
		Assert.Equal(0f, image.color.a);
	}

	[Fact]
	public void TheFpsCounterShowsFramesPerSecondAndFTogglesIt()
	{
		OpenMenu();
		var text = Layout.Obj("Fps").AddComponent<Text>();
		text.gameObject.AddComponent<VRFPSCounter>();
		// 120 steps let the counter settle on 60 fps, and each F press toggles the Text's enabled
		// state.
		Engine.Steps(120);
		Assert.Equal("60 fps", text.text);
		Engine.PressKey(KeyCode.F);
		Engine.Step();
		Assert.False(text.enabled);
		Engine.PressKey(KeyCode.F);
		Engine.Step();
		Assert.True(text.enabled);
	}

	[Fact]
	public void ARandomClipPlaysAfterASecond()
	{
		OpenMenu();
		GameObject go = Layout.Obj("Sound");
		var random = go.AddComponent<RandomSound>();
		random.snd = go.AddComponent<AudioSource>();
		random.sounds = new[] { new AudioClip("A"), new AudioClip("B") };
		// The clip is picked on the first frame but plays only after a second.
		Engine.Step();
		Assert.Contains(random.snd.clip, random.sounds);
		Assert.False(random.snd.isPlaying);
		Wait(1f);
		Assert.True(random.snd.isPlaying);
	}

	[Fact]
	public void TheSceneSwapperGoesToTheNextSceneAndWrapsToTheFirst()
	{
		OpenMenu();
		PlayerPrefs.SetInt("levelCurrent", 1);
		// A new swapper is added for each call. The first takes index 0 to 1, and the second wraps
		// back to 0.
		Layout.Obj("Swapper").AddComponent<SceneSwaper>().NextScene();
		Engine.Step();
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
		Layout.Obj("Swapper").AddComponent<SceneSwaper>().NextScene();
		Engine.Step();
		Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
	}

	[Fact]
	public void TheCharacterAnimatorPlaysRunWhileTheCharacterMoves()
	{
		OpenMenu();
		var animator = Layout.Obj("Model_Hands").AddComponent<Animator>();
		GameObject character = Layout.Obj("Character");
		character.AddComponent<CharacterController>();
		character.AddComponent<characteranimator>();
		// Still frames do not play Run, while moving the transform one unit is enough for Run
		// within two frames.
		Engine.Steps(3);
		Assert.False(animator.GetCurrentAnimatorStateInfo(0).IsName("Run"));
		character.transform.position += Vector3.forward;
		Engine.Steps(2);
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Run"));
	}

	[Fact]
	public void InitiateCreatesTheStoredLevelsLocation()
	{
		StartGame(3);
		// StartGame(3) already made one Location3, so initiate adds a second.
		Layout.Obj("Initiate").AddComponent<initiate>();
		Assert.Equal(2, Count("Location3(Clone)"));
	}
}
