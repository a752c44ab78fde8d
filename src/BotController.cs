using UnityEngine;

/// <summary>
/// A bot: runs at the player firing its weapon, runs for the nearest pickup after throwing its
/// weapon, and stands still while stunned.
/// </summary>
public class BotController : MonoBehaviour
{
    public enum BotState { RunToPlayer, RunToWeapon, Stunned }

    public BotState state;
    public bool isActive;
    /// <summary>
    /// Id of the held weapon; 20 means unarmed.
    /// </summary>
    public int weaponId;
    public Animator animator;
    public float speed = 2f;
    public float stopDistance = 1f;

    private float stunEnd;
    private WeaponController weaponController;

    private void Awake()
    {
        isActive = true;
        weaponController = GetComponent<WeaponController>();
    }

    public void Stun(float seconds)
    {
        state = BotState.Stunned;
        stunEnd = Time.time + seconds;
    }

    public void Death()
    {
        if (!isActive)
            return;
        isActive = false;
        LevelController.instance.BotDies(gameObject);
        Destroy(gameObject);
    }

    private void Update()
    {
        if (!isActive)
            return;

        if (state == BotState.Stunned)
        {
            if (Time.time >= stunEnd)
                state = BotState.RunToPlayer;
            return;
        }

        // With no pickup left, a bot that runs for a weapon goes for the player instead.
        GameObject pickup = state == BotState.RunToWeapon ? NearestPickup() : null;
        if (pickup != null)
        {
            if (MoveTo(pickup.transform.position, stopDistance))
                pickup.GetComponent<PickUpWeapon>().BotPickUpWeapon(weaponController);
            return;
        }

        Vector3 target = LevelController.instance.player.transform.position;
        MoveTo(target, stopDistance);
        weaponController.AimArmAt(target);
        weaponController.Fire();
    }

    /// <summary>
    /// Turns and runs along the ground toward the target; true once within the given distance.
    /// </summary>
    private bool MoveTo(Vector3 target, float distance)
    {
        target.y = transform.position.y;
        transform.LookAt(target);
        if (Vector3.Distance(transform.position, target) <= distance)
            return true;
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        return false;
    }

    private GameObject NearestPickup()
    {
        GameObject nearest = null;
        float best = float.MaxValue;
        foreach (GameObject point in LevelController.instance.WeaponSpawnPoints)
        {
            if (point == null)
                continue;
            float dist = (point.transform.position - transform.position).sqrMagnitude;
            if (dist < best)
            {
                best = dist;
                nearest = point;
            }
        }
        return nearest;
    }
}
