/*
 * A weapon pickup that shows one model from WeaponModels for WeaponId, spins when canRotate
 * allows, and carries FullyLoaded and Ammo for whoever takes it. Non-bot WeaponControllers
 * entering or leaving the trigger report +1 or -1 to GameController.CheckIfCanPickUpSomething,
 * while bots take it through BotPickUpWeapon.
 */
using UnityEngine;

public class PickUpWeapon : MonoBehaviour
{
    public int WeaponId;
    public bool FullyLoaded;
    public int Ammo;
    public GameObject[] WeaponModels;
    private Transform tr;

    public bool[] canRotate;
    public bool[] canSpawn;

    void Start()
    {
        tr = transform;
        SetWeapon(WeaponId);
    }

    /// <summary>
    /// Turns 160 degrees per second of scaled time around the vertical axis.
    /// </summary>
    void Update()
    {
        if (canRotate[WeaponId])
            tr.Rotate(Vector3.up * Time.deltaTime * 160);
    }

    /// <summary>
    /// Hides every model and then shows one, so weaponID must index WeaponModels.
    /// </summary>
    public void SetWeapon(int weaponID)
    {
        for (int i = 0; i < WeaponModels.Length; i++)
        {
            WeaponModels[i].SetActive(false);
        }
        WeaponModels[weaponID].SetActive(true);
        WeaponId = weaponID;
        if (weaponID == 20)
            Debug.Log("<color=red> Fists spawned in PickUpWeapon</color>");
    }

    /// <summary>
    /// Only a bot holding nothing or fists (id 20) takes it; the magazine is filled or set to Ammo,
    /// the bot switches to RunToPlayer, and the pickup is removed through LevelController.
    /// </summary>
    public void BotPickUpWeapon(WeaponController wp)
    {
        if (wp.isUnarmed || wp.currentWeaponId == 20)
        {
            wp.ChangeWeaponTo(WeaponId);
            if (FullyLoaded)
                wp.weapons[WeaponId].bulletsInMag = wp.weapons[WeaponId].bulletsMagSize;
            else
                wp.weapons[WeaponId].bulletsInMag = Ammo;

            wp.weapons[WeaponId].canFire = true;
            wp.GetComponent<BotController>().weaponId = WeaponId;
            wp.GetComponent<BotController>().state = BotController.BotState.RunToPlayer;
            LevelController.instance.RemoveSpawnPoint(this.gameObject);
            GameController.instance.CheckIfCanPickUpSomething(-1, this.gameObject);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        WeaponController wc = other.GetComponent<WeaponController>();
        if (wc != null)
        {
            if (wc.isBot)
                return;
            GameController.instance.CheckIfCanPickUpSomething(1, this.gameObject);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        WeaponController wc = other.GetComponent<WeaponController>();
        if (wc != null)
        {
            if (wc.isBot)
                return;
            GameController.instance.CheckIfCanPickUpSomething(-1, this.gameObject);
        }
    }
}
