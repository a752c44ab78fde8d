/*
 * Handles hits from a melee trigger: each entering object is recorded in whatIhit and handled at
 * most once for this component's life, and the wielder's own root and triggers marked BotsMainMWT
 * are ignored. Bots are killed and scored, or stunned when Damage is not positive; the player is
 * killed and disarmed. The first handled hit uses one unit of the weapon's magazine, and an empty
 * magazine drops the throwable version and switches to fists.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeleeWeaponTrigger : MonoBehaviour
{
    public bool isBot;
    public Collider[] coll;
    private Animator animator;
    public Weapon weapon;
    public bool BotsMainMWT;
    public MeleeWeaponTrigger[] MWT;
    public int Damage = 500;
    public bool HitAnything;
    private List<GameObject> whatIhit = new List<GameObject>();

    void Start()
    {
        // With no colliders assigned in the inspector, falls back to every collider on this
        // object.
        if (coll.Length == 0)
            coll = GetComponents<Collider>();
        animator = GetComponent<Animator>();
    }

    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (!whatIhit.Contains(other.gameObject))
        {
            // Recorded before the checks below, so an object skipped once is skipped for good.
            whatIhit.Add(other.gameObject);
            if (other.transform != transform.parent.root && !BotsMainMWT)
            {
                Vector3 posit = Vector3.Lerp(transform.position, other.transform.position, 0.5f);


                if (other.CompareTag("bot"))
                {

                    if (Damage > 0)
                    {
                        GameController.instance.EarnScoreForKill(GameController.KillType.melee);
                        other.GetComponent<BotController>().Death();
                    }
                    else
                    {
                        other.GetComponent<BotController>().Stun(1.5f);
                    }


                }
                else if (other.CompareTag("Player"))
                {

                    other.GetComponent<Player>().Kill();
                    WeaponController res = other.GetComponent<WeaponController>();
                    if (res != null)
                        res.ChangeWeaponToFists();

                }


                // HitAnything is never reset in this class, so later hits cost nothing.
                if (!HitAnything)
                {
                    weapon.bulletsInMag--;
                    HitAnything = true;
                    if (weapon.bulletsInMag <= 0)
                    {
                        Instantiate(weapon.SameButThrowable.bulletPrefab, transform.position, transform.rotation);
                        weapon.wp.ChangeWeaponToFists();
                    }
                }
            }
        }
    }

    void ActivateColl(bool act)
    {
        for (int i = 0; i < coll.Length; i++)
        {
        }
    }

    public void ActivateTrigger()
    {
    }

    public void DeactivateTrigger()
    {
    }
}
