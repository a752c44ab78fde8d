/*
 * Holds one weapon's ammo, timing and effects, and fires it when its WeaponController asks. Fire
 * starts the FireAction coroutine. That coroutine locks canFire, plays the flash and sound, spawns
 * the shot through FireType and waits shootDelay. It then spends a round and either unlocks the
 * weapon or swaps weapons when the magazine is empty. Because canFire stays cleared for each shot,
 * the controller's per-frame Fire calls give one shot per shootDelay. The controller assigns wp in
 * Awake.
 */
using UnityEngine;
using System;
using System.Collections;

public class Weapon : MonoBehaviour {
	public enum WeaponType{
		NA,
		Raycast,
		PhysicalBullets,
		throwable,
		melee,
		infinity
	}
	public Weapon SameButThrowable;
	public bool isBot;
	public bool hasSound;
	public bool isActive;
	public string weaponName;
	public int energy;
	public int bulletsInMag;
	public int bulletsMag;
	public int bulletsMagSize;
	public float shootDelay;
	public float rechargeDelay;
	public GameObject weaponObject;
	AudioSource sound;
	public AudioClip soundFire;
	public AudioClip soundRecharge;
	public WeaponType weaponType;
	public float weaponGranade_force;
	public float weaponGranade_forceH;
	public float weaponGranade_rotation;
	public GameObject bulletPrefab;
	public bool isFlare;
	public WeaponController wp;
	int flareTime;
	public float OFFSET;
	public bool recharging;
	public bool isMiniGun;
	public Transform MiniGun_gun;
	public float MiniGun_speed;
	private float _minigunA;
	public bool fireBall;
	public GameObject fireP;
	float _ft_max = 0.1f;
	float _ft_s;
	public Animator meleeAnimator;
	public float CurrentShootDelay;


	public bool canFire = true;
	public int bulletsPerShot = 1;
	/// <summary>
	/// Values above 1 turn each shot into a burst of that many DelayedShot calls, spaced 0.07 s
	/// apart, instead of a spread of bulletsPerShot.
	/// </summary>
	public int bulletsOchered = 1;

	void Start () {
		sound = GetComponent<AudioSource>();
		// Bots get no Update, so CurrentShootDelay counts down only for the player.
		enabled = !isBot;
	}
	public void SetActive(bool on){
		if(on)isActive=true;
		else isActive=false;
		weaponObject.SetActive(on);
	}
	public void Fire(){
		if (isActive && canFire) StartCoroutine("FireAction");
	}
	IEnumerator FireAction(){
		if(bulletsInMag>0){
			canFire = false;
			if(fireBall){
				_ft_s = _ft_max;
				// A random whole-degree roll from 0 to 179 about Z varies each flash.
				fireP.transform.Rotate(0f, 0f, UnityEngine.Random.Range(0,180));
				fireP.SetActive(true);
			}
			if(hasSound && soundFire!=null){
				if(sound.clip.name!=soundFire.name) sound.clip = soundFire;
				sound.Play();
			}
			FireType();
			CurrentShootDelay = shootDelay;
			if(!wp.isBot){
				LANRIDORFlurry.Instance.pSetEventNameKeyVal("Use weapons","Weapons", gameObject.name);
			}
			yield return new WaitForSeconds(shootDelay);
			// Melee and infinity weapons never spend rounds, so they never reach the
			// empty-magazine swap below.
			if(weaponType!=WeaponType.melee && weaponType!= WeaponType.infinity) bulletsInMag--;

			if(bulletsInMag == 0 && weaponType!=WeaponType.melee ){
				// ChangeWeaponTo(Weapon) does not refill, so the throwable variant is given one
				// round and unlocked by hand. A bot's state is then set to RunToPlayer.
				if(SameButThrowable!=null) { wp.ChangeWeaponTo(SameButThrowable); wp.weapons[wp.currentWeaponId].bulletsInMag=1; wp.weapons[wp.currentWeaponId].canFire=true; wp.weapons[wp.currentWeaponId].weaponObject.SetActive(true); if(isBot)wp.GetComponent<BotController>().state=BotController.BotState.RunToPlayer;}
				else if(isBot)wp.ChangeWeaponToFists();
				else wp.ChangeWeaponTo(0);
			}else { canFire = true;}
		}else{
			// With an empty magazine, the weapon switches to its throwable variant if it has one.
			// It then throws if the weapon one slot below the new current index has a variant.
			// Otherwise it grants itself a round and retries the shot.
			if(SameButThrowable) wp.ChangeWeaponTo(SameButThrowable);
			if(wp.weapons[wp.currentWeaponId-1].SameButThrowable) wp.Throw();
			else{bulletsInMag++; StartCoroutine(FireAction());}
		}
	}

	public void WeaponFix(){
		if(bulletsMag>0)
		{
			bulletsInMag = bulletsMagSize;
			if(this.gameObject.name == "w4") Debug.LogError("bulletsInMag");
		}
	}

	public void WeaponRechargeNow(){
		if(bulletsMag>0){
			bulletsMag--;
			canFire = true;
			bulletsInMag = bulletsMagSize;
            Debug.LogError("Recharged!!!");
        }
	}
    IEnumerator WeaponRecharge()
    {

        canFire = false;
        recharging = true;
        if (hasSound && soundRecharge != null)
        {
            if (sound.clip.name != soundRecharge.name) sound.clip = soundRecharge;
            sound.Play();
        }
        Vector3 pos = transform.localPosition;
        // Takes about five steps of rechargeDelay/20 seconds down, then five up. With
        // rechargeDelay 2, each step moves 0.05 units, so the weapon dips 0.25 and returns over
        // about 1 s. A rechargeDelay of 0 skips both loops.
        for (float i = 0; i < rechargeDelay/2; i += rechargeDelay/10)
        {
            transform.localPosition += new Vector3(0f, -0.05f * rechargeDelay / 2, 0f);
            yield return new WaitForSeconds(rechargeDelay / 20);
        }
        for (float i = 0; i < rechargeDelay/2; i += rechargeDelay/10)
        {
            transform.localPosition += new Vector3(0f, 0.05f * rechargeDelay / 2, 0f);
            yield return new WaitForSeconds(rechargeDelay / 20);
        }
        transform.localPosition = pos;
        // With no reserve magazine left, canFire stays false and recharging stays true.
        if (bulletsMag > 0)
        {
            bulletsMag--;
            canFire = true;
            bulletsInMag = bulletsMagSize;
            recharging = false;
        }
    }
	
    void Update()
    {
        if(isBot==false)
        {
            if(CurrentShootDelay>0)
            {
                CurrentShootDelay -= Time.deltaTime;
                if(CurrentShootDelay<=0) CurrentShootDelay = 0;
            }   
        }
    }

    void FireType(){
    	// NA and Raycast types match no branch, so nothing is spawned for them here.
    	if(weaponType == WeaponType.throwable){
    		GameObject gr = Instantiate(bulletPrefab, transform.position + transform.forward*2, transform.rotation);
    		// VelocityChange ignores mass: the grenade moves forward at weaponGranade_force plus
    		// upward at half of weaponGranade_forceH.
    		gr.GetComponent<Rigidbody>().AddForce(transform.forward*weaponGranade_force+ new Vector3(0f, 0.5f, 0f)*weaponGranade_forceH, ForceMode.VelocityChange);
    		gr.GetComponent<Rigidbody>().AddTorque( new Vector3(UnityEngine.Random.Range(-1f,1f), UnityEngine.Random.Range(-1f,1f), UnityEngine.Random.Range(-1f,1f))*5, ForceMode.Impulse);
    		if(weaponGranade_rotation!=0){
				float rnd1 = UnityEngine.Random.Range(-1f,1f)*weaponGranade_rotation;
				float rnd2 = UnityEngine.Random.Range(-1f,1f)*weaponGranade_rotation;
				float rnd3 = UnityEngine.Random.Range(-1f,1f)*weaponGranade_rotation;
    		}
			gr.transform.LookAt(transform.forward*5+transform.position);
    		if(isBot){ 
    			BotController bot = wp.GetComponent<BotController>();
    			bot.state = BotController.BotState.RunToWeapon;
				bot.animator.SetInteger("Param", 1);
    		}
    	}
    	else if(weaponType == WeaponType.PhysicalBullets || weaponType == WeaponType.infinity){
    		if(bulletsOchered==1){for(int i = 0; i < bulletsPerShot; i++){
	    		Vector3 rv;
				// Integer Random.Range excludes its max, so each axis is a whole number from
				// -bulletsPerShot to bulletsPerShot-1, which is -3 to 2 for 3 pellets. The offset
				// nudges the spawn point by 0.03 per unit and the aim point, 5 units ahead, by
				// 0.2.
				if(bulletsPerShot>1)rv = new Vector3(UnityEngine.Random.Range(-bulletsPerShot, bulletsPerShot),UnityEngine.Random.Range(-bulletsPerShot, bulletsPerShot),UnityEngine.Random.Range(-bulletsPerShot, bulletsPerShot));
				else rv = Vector3.zero;
	    		GameObject gr = Instantiate(bulletPrefab, transform.position + transform.forward*1+rv*0.03f, transform.rotation);
				gr.transform.LookAt(transform.forward*5 + rv*0.2f +transform.position);
	    		gr.GetComponent<Rigidbody>().AddForce(gr.transform.forward*weaponGranade_force, ForceMode.VelocityChange);
				gr.GetComponent<Projectile>().Speed = weaponGranade_force;
			}}else{
				for(int i = 0; i < bulletsOchered; i++){
					// With bulletsOchered 3, the shots leave at 0, 0.07 and 0.14 s, and each fires
					// a single bullet.
					Invoke("DelayedShot", 0.07f*i);
				}
			}

    	}else if(weaponType == WeaponType.melee && meleeAnimator!=null){
    		meleeAnimator.SetBool("Attack", true);
    	}
    }
    void DelayedShot(){
		// Unlike the pellet path, this always spreads, even when bulletsPerShot is 1, giving
		// offsets of -1 or 0.
		Vector3 rv = new Vector3(UnityEngine.Random.Range(-bulletsPerShot, bulletsPerShot),
			UnityEngine.Random.Range(-bulletsPerShot, bulletsPerShot),
			UnityEngine.Random.Range(-bulletsPerShot, bulletsPerShot));
		if(weaponName == "AK"){
			rv*=1.5f;
		}
    	GameObject gr = Instantiate(bulletPrefab, transform.position + transform.forward*1+rv*0.01f, transform.rotation);
		gr.transform.LookAt(transform.forward*5 + rv*0.2f +transform.position);
    	gr.GetComponent<Rigidbody>().AddForce(gr.transform.forward*weaponGranade_force, ForceMode.VelocityChange);
		gr.GetComponent<Projectile>().Speed = weaponGranade_force;

    }
}
