/*
 * Breakable thrown object that shatters on its first trigger contact and stuns whatever bot or
 * first-person player it touches. A second hit on a target that is already stunned kills it: bots
 * earn melee score, and players drop their weapon and switch to fists. The stun length defaults to
 * 2 s and can be replaced by the "%BOT_REACTION%" variable when the variable store exists and
 * holds it.
 */
using UnityEngine;

using UnityStandardAssets.Characters.FirstPerson;
using BraroLia.Localization;

public class ThrowableObject : MonoBehaviour
{
    public Rigidbody[] Parts;
    private bool Cracked = false;

    private AudioSource audioSource;
    public AudioClip WhenBroken;
    private float stunTime = 2;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();

        // Without the variable store instance, the default stun length is kept.
        if (LANRIDORVariables.Instance != null)
        {
            LANRIDORVariables.Instance.LoadVariable("%BOT_REACTION%");
            if (LANRIDORVariables.Instance.HasVariable("%BOT_REACTION%"))
            {
                stunTime = LANRIDORVariables.Instance.GetVariable("%BOT_REACTION%");
            }
        }
    }

    void Update()
    {
		
	}

    void Crack()
    {
        if (audioSource != null)
        {
            audioSource.PlayOneShot(WhenBroken);
        }
        // Releases the root and every part to physics and enables the part colliders, so the
        // pieces scatter; the object is removed 3 s later.
        GetComponent<Rigidbody>().isKinematic = false;
        for (int i = 0; i < Parts.Length; i++)
        {
            Parts[i].isKinematic = false;
            Parts[i].GetComponent<Collider>().enabled = true;
        }
        Cracked = true;
        Destroy(gameObject, 3f);
    }

    void OnTriggerEnter(Collider other)
    {
        // Cracks on any contact, target or not; the flag keeps Crack from running twice, while
        // later contacts can still stun.
        if (!Cracked)
            Crack();

        BotController BC = other.GetComponent<BotController>();
        if (BC != null) {
            // The kill check runs before Stun, so the hit that first stuns a bot never kills it.
            if (other.GetComponent<BotController>().state == BotController.BotState.Stunned)
            {
                other.GetComponent<Player>().Kill();
                GameController.instance.EarnScoreForKill(GameController.KillType.melee);
            }

            BC.Stun(stunTime);
        }

        FirstPersonController FPS = other.GetComponent<FirstPersonController>();
        if (FPS != null) {

            // A player dies only if already stunned with more than 1 s of stun remaining.
            if (FPS.isStunned && FPS.StunTimer > Time.time + 1)
            {
                other.GetComponent<Player>().Kill();
            }
            FPS.Stun(stunTime);

            WeaponController wc = other.GetComponent<WeaponController>();
            if (!wc.isUnarmed) {
                // Drops the current weapon with its remaining magazine 3 units in front of the
                // player.
                LevelController.instance.SpawnNewWeapon(wc.currentWeaponId, wc.weapons[wc.currentWeaponId].bulletsInMag, other.transform.position + (other.transform.forward * 3f));
            }
            wc.ChangeWeaponToFists();
        }
    }
}
