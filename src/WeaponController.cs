/*
 * Owns an actor's weapon list, switches which weapon is active, and forwards fire and throw
 * requests to it. Awake points each weapon's wp back at this controller. While isFire is set,
 * Update calls Fire every frame, and the weapon's own canFire paces the shots.
 */
using UnityEngine;
public class WeaponController : MonoBehaviour {
	public bool isBot;
	public Weapon[] weapons;
	public int defaultWeaponId;
	public Transform arm;
	public Transform armRotator;
	public int currentWeaponId;
	public bool isFire;
	public GameObject blood;
	public GameObject fireFlare;
	public bool isUnarmed;

	void Awake () {
		foreach(Weapon w in weapons) w.wp = this;
	}
	
	void Start () {
		// The player's slot 3 gets the back-reference again, so the array needs at least four
		// entries.
		if(!isBot)weapons[3].wp = this;
	}
	
	void Update () {

		if(isFire){
			Fire();
		}
	}
	public void SetFire(bool on){
		isFire = on;
	}
	public void Throw(){
		if(weapons[currentWeaponId].weaponType == Weapon.WeaponType.throwable){
			weapons[currentWeaponId].Fire();
		}else if(weapons[currentWeaponId].SameButThrowable!=null){
			ChangeWeaponTo(weapons[currentWeaponId].SameButThrowable);
			weapons[currentWeaponId].Fire();

		}
	}
	public void Fire(){
		weapons[currentWeaponId].Fire();
	}
	public void AimArmAt(Vector3 target){
		arm.LookAt(target); float x = arm.rotation.eulerAngles.x; float y = arm.rotation.eulerAngles.y;
		arm.rotation = Quaternion.Euler(new Vector3(x, y, 0));
	}
	public void ChangeWeaponTo(int id){
      if(!isBot && id!= currentWeaponId){
			LANRIDORFlurry.Instance.pSetEventNameKeyVal("Get weapons","Weapons", weapons[id].gameObject.name);
			LANRIDORFlurry.Instance.pSetEventNameKeyVal("Waste weapons","Weapons", weapons[currentWeaponId].gameObject.name);
      }
		for(int i = 0; i < weapons.Length; i++){
			if(i==id){
				weapons[i].SetActive(true);
				weapons[i].weaponObject.SetActive(true);
				currentWeaponId = id;
				// Selecting by index refills the magazine to full and unlocks firing. The Weapon
				// overload below does neither.
				weapons[i].bulletsInMag=weapons[i].bulletsMagSize;
				weapons[i].canFire=true;
			}else{
				weapons[i].SetActive(false);
				weapons[i].weaponObject.SetActive(false);
			}
		}
		isUnarmed = false;
	}
	public void ChangeWeaponTo(Weapon weap){
		for(int i = 0; i < weapons.Length; i++){
			// Matches by reference. A weapon that is not in the array deactivates every slot and
			// leaves currentWeaponId unchanged.
			if(weap == weapons[i]){
				weap.SetActive(true);
				weap.weaponObject.SetActive(true);
				currentWeaponId = i;
				if(isBot)GetComponent<BotController>().weaponId = i;
			}else{
				weapons[i].weaponObject.SetActive(false);
				weapons[i].SetActive(false);
			}
		}
		isUnarmed = false;
		if(!isBot)FireIconVisualizator.instance.SetSprite(weap.weaponType);
	}
	public void ChangeWeaponToFists(){
		for(int i = 0; i < weapons.Length; i++){
			weapons[i].weaponObject.SetActive(false);
			weapons[i].SetActive(false);
		}
		// Slot 20 serves as fists when the array is that long. If it is shorter, the loop matches
		// nothing and currentWeaponId is kept. isUnarmed is set afterwards because ChangeWeaponTo
		// clears it.
		ChangeWeaponTo(20);
		isUnarmed = true;
	}
}
