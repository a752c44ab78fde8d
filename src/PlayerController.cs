/*
 * Moves the player around a closed loop of waypoints, calls Fire while the camera's forward ray
 * hits a bot, and enables the timed pickup trigger of each registered weapon within
 * pickUpDistance. Weapons are registered and dropped through LevelController's static actions,
 * subscribed in Awake and removed in OnDestroy. FixedUpdate turns the body toward the head and
 * runs time at full speed only while the head moves, otherwise at 0.02. Die takes a life with a
 * short invulnerability window.
 */
using System.Collections;
using System.Collections.Generic;
using BraroLia.Localization;
using UnityEngine;
using UnityEngine.Events;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Raised with true on each frame the gaze ray hits a bot, and with false on misses once any
    /// bot has been hit.
    /// </summary>
    public static System.Action<bool> OnBotOver = (a) => { };
    public static System.Action<float> OnCooldown = (a) => { };

    public bool isActive;

    #region Movement Fields
    [Header("Movement")]
    [SerializeField]
    private float moveSpeed = 1.0f;
    private float moveSupression = 1f;
    [SerializeField]
    private float destDiff = 0.5f;
    private List<Transform> waypoints = new List<Transform>();
    [SerializeField]
    private float rotatingSpeed = 3.0f;
    [SerializeField]
    private float rotatingLimitAngle = 5.0f;
    [SerializeField]
    private float updateTime = 0.5f;
    private float invulnerabilityTimer;
    private float invulnerabilityDuration = 0.3f;
    private bool canMove = true;

    private int nextWaypoint;

    [HeaderAttribute("Rotation angle limits")]
    [SerializeField]
    private Vector3 minLimAngles;
    [SerializeField]
    private Vector3 maxLimAngles;

    private float headXPrev;
    private float headYPrev;
    private float headZPrev;

    private float time;
    #endregion

    [SerializeField]
    private float pickUpDistance = 10f;
    private float pickTime = 2f;
    private float waypointStopTime;
    private float waypointCurrTime;
    private List<PickUpWeapon> weapons = new List<PickUpWeapon>();

    [HeaderAttribute("Weapon")]
    [SerializeField]
    private WeaponController weaponController;


    [HeaderAttribute("Effects")]
    [SerializeField]
    private GameObject hitEffect;

    private Transform head;
    private Transform gvrTransform;

    /// <summary>
    /// Time.timeScale persists across scene loads, so it is set back to 1 here.
    /// </summary>
    private void Awake()
    {
        isActive = true;
        LevelController.OnSpawnWeapon += OnSpawnWeapon;
        LevelController.OnRemoveWeapon += OnRemoveWeapon;
        Time.timeScale = 1;
    }

    /// <summary>
    /// The actions are static, so without removing these handlers a later spawn would still call
    /// into this destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(weaponController);
        LevelController.OnSpawnWeapon -= OnSpawnWeapon;
        LevelController.OnRemoveWeapon -= OnRemoveWeapon;
    }

    private void Start()
    {
        time = updateTime;

        head = Camera.main.transform;
        gvrTransform = head.parent;
        // The WeaponController is looked up under the camera, including inactive children, and
        // activated; the head's parent is moved with the body in Update.
        weaponController = head.gameObject.GetComponentInChildren<WeaponController>(true);
        weaponController.gameObject.SetActive(true);

        // The loop is every child, in sibling order, of the parent of the object tagged Waypoint;
        // the player starts on child 0 and heads for child 1, so at least two children are needed.
        Transform firstWaypoint = GameObject.FindGameObjectWithTag("Waypoint").transform;

        for (int i = 0; i < firstWaypoint.parent.childCount; i++)
        {
            waypoints.Add(firstWaypoint.parent.GetChild(i));
        }

        transform.position = waypoints[0].position;
        transform.rotation = head.rotation;
        nextWaypoint = 1;

        weaponController.ChangeWeaponTo(0);

        // Weapon id is the index in weaponNames: a saved selectedItem of "Shotgun" selects id 4,
        // and an unknown name keeps id 0.
        string currentWeaponName = PlayerPrefs.GetString("selectedItem", "Pistol");
        for (int i = 0; i < weaponNames.Count; i++)
        {
            if (weaponNames[i] == currentWeaponName)
            {
                weaponController.ChangeWeaponTo(i);
                break;
            }
        }

        if (LANRIDORVariables.Instance != null)
        {
            LANRIDORVariables.Instance.LoadVariable("%PLAYER_SPEED%");
            if (LANRIDORVariables.Instance.HasVariable("%PLAYER_SPEED%"))
                moveSpeed = LANRIDORVariables.Instance.GetVariable("%PLAYER_SPEED%");
            LANRIDORVariables.Instance.LoadVariable("%PICK_TIME%");
            if (LANRIDORVariables.Instance.HasVariable("%PICK_TIME%"))
                pickTime = LANRIDORVariables.Instance.GetVariable("%PICK_TIME%");
            LANRIDORVariables.Instance.LoadVariable("%PICK_DIST%");
            if (LANRIDORVariables.Instance.HasVariable("%PICK_DIST%"))
                pickUpDistance = LANRIDORVariables.Instance.GetVariable("%PICK_DIST%");
            LANRIDORVariables.Instance.LoadVariable("%STOP_TIME%");
            if (LANRIDORVariables.Instance.HasVariable("%STOP_TIME%"))
                waypointStopTime = LANRIDORVariables.Instance.GetVariable("%STOP_TIME%");
        }
        hitEffect.SetActive(false);
    }

    /// <summary>
    /// Each weapon is registered once; its trigger fires after pickTime and starts disabled until
    /// Update finds the player close enough.
    /// </summary>
    private void OnSpawnWeapon(PickUpWeapon weapon)
    {
        if (weapons.Contains(weapon))
        {
            return;
        }

        weapons.Add(weapon);
        VRBase.VRTimedTrigger trigger = weapon.gameObject.GetComponent<VRBase.VRTimedTrigger>();
        trigger.SetTime(pickTime);
        trigger.AddOneShotListener(() => { OnPickUpWeapon(weapon); });
        trigger.enabled = false;
    }

    private void OnRemoveWeapon(PickUpWeapon weapon)
    {
        weapons.Remove(weapon);
    }

    /// <summary>
    /// FullyLoaded fills the magazine, otherwise it gets exactly Ammo rounds; the pickup is then
    /// removed, which also drops it from weapons through OnRemoveWeapon.
    /// </summary>
    private void OnPickUpWeapon(PickUpWeapon weapon)
    {
        weaponController.ChangeWeaponTo(weapon.WeaponId);
        weaponController.weapons[weaponController.currentWeaponId].canFire = true;

        if (weapon.FullyLoaded)
        {
            weaponController.weapons[weaponController.currentWeaponId].bulletsInMag = weaponController.weapons[weaponController.currentWeaponId].bulletsMagSize;
        }
        else
        {
            weaponController.weapons[weaponController.currentWeaponId].bulletsInMag = weapon.Ammo;
        }

        LevelController.instance.RemoveSpawnPoint(weapon.gameObject);
        GameController.instance.items.Remove(weapon.gameObject);
    }

    void Update()
    {
        if (!isActive)
            return;

        // Sends CurrentShootDelay divided by shootDelay: 0.25 of 0.5 sends 0.5.
        OnCooldown(weaponController.weapons[weaponController.currentWeaponId].CurrentShootDelay / weaponController.weapons[weaponController.currentWeaponId].shootDelay);

        foreach (PickUpWeapon w in weapons)
        {
            VRBase.VRTimedTrigger trigger = w.GetComponent<VRBase.VRTimedTrigger>();

            bool close = Vector3.Distance(w.transform.position, transform.position) < pickUpDistance;
            trigger.enabled = close;
        }


        // While the stop timer from the last waypoint runs down the player stays put; otherwise
        // the body and the camera rig move toward the next waypoint together.
        if (waypointCurrTime <= float.Epsilon)
        {
            Vector3 newPos = Vector3.MoveTowards(transform.position, waypoints[nextWaypoint].position, Time.deltaTime * moveSpeed * moveSupression);
            transform.position = newPos;
            gvrTransform.position = newPos;
        }
        else
        {
            waypointCurrTime -= Time.deltaTime;
        }
        // Arriving within destDiff advances to the next waypoint, wrapping from the last to 0
        // (with four, 3 goes to 0), and starts a pause of waypointStopTime.
        if (Vector3.Distance(transform.position, waypoints[nextWaypoint].position) < destDiff)
        {
            nextWaypoint++;
            if (nextWaypoint > waypoints.Count - 1)
                nextWaypoint = 0;
            waypointCurrTime = waypointStopTime;
        }

        RaycastHit hit;
        // The ray starts at the body but follows the camera's forward direction, up to 100 units.
        if (Physics.Raycast(transform.position, head.forward, out hit, 100))
        {
            if (hit.collider.gameObject.CompareTag("bot"))
            {
                weaponController.Fire();
                OnBotOver(true);
                hasAimedBot = true;
            }
            else
            {
                if (hasAimedBot)
                    OnBotOver(false);
            }
        }
        else
        {
            if (hasAimedBot)
                OnBotOver(false);
        }
    }

    private bool hasAimedBot = false;

    private static List<string> weaponNames = new List<string>() { "Pistol", "Pistol Upgraded", "Pistol Custom",
        "Crossbow", "Shotgun", "Disk Thrower", "AK-47", "Gikata" };

    #region Rotation
    void FixedUpdate()
    {
        if (!canMove)
            return;

        Quaternion current = head.transform.rotation;
        Quaternion relative = Quaternion.Inverse(transform.rotation) * head.transform.rotation;

        float headX = current.eulerAngles.x;
        float headY = current.eulerAngles.y;
        float headZ = current.eulerAngles.z;

        float relXAngle = relative.eulerAngles.x;
        float relYAngle = relative.eulerAngles.y;
        float relZAngle = relative.eulerAngles.z;

        // The body turns toward the head when the relative angle on any axis lies inside its
        // min-max band, using unscaled time so slow motion does not slow the turn.
        if ((relYAngle > minLimAngles[1] && relYAngle < maxLimAngles[1]) || (relXAngle > minLimAngles[0] && relXAngle < maxLimAngles[0]) || (relZAngle > minLimAngles[2] && relZAngle < maxLimAngles[2]))
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, head.rotation, rotatingSpeed * Time.unscaledDeltaTime);
        }
        if (!isActive)
            return;
        // Compared with angles sampled up to updateTime ago: a turn beyond rotatingLimitAngle on
        // any axis runs time at full speed, otherwise at 0.02.
        if (Mathf.Abs(Mathf.DeltaAngle(headXPrev, headX)) > rotatingLimitAngle || Mathf.Abs(Mathf.DeltaAngle(headYPrev, headY)) > rotatingLimitAngle || Mathf.Abs(Mathf.DeltaAngle(headZPrev, headZ)) > rotatingLimitAngle)
        {
            Time.timeScale = 1f;
        }
        else
        {
            Time.timeScale = 0.02f;
        }

        // Scaling the fixed step with timeScale keeps physics stepping 50 times per real second at
        // either speed.
        Time.fixedDeltaTime = 0.02f * Time.timeScale;

        // The countdown uses game time, so with updateTime 0.5 the samples refresh after 25 steps
        // at full speed but after 1250 steps at 0.02.
        time -= Time.fixedDeltaTime;

        if (time <= 0)
        {
            time = updateTime;
            headXPrev = headX;
            headYPrev = headY;
            headZPrev = headZ;
        }
    }
    #endregion

    static int CompareTransform(Transform A, Transform B)
    {
        return A.name.CompareTo(B.name);
    }

    /// <summary>
    /// Hits within invulnerabilityDuration of the last counted one, measured in scaled Time.time,
    /// are ignored; otherwise a life is taken and, at zero or below, the player is deactivated and
    /// Lose is called.
    /// </summary>
    public void Die()
    {
        if (invulnerabilityTimer < Time.time)
        {
            StartCoroutine(HitEffect());
            GameController.instance.Lives--;
            LANRIDORFlurry.Instance.pSetEventNameKeyVal("Life loss", "Lifes", GameController.instance.Lives.ToString());
            GameController.instance.UpdateKillsAndScoreTexts();
            if (GameController.instance.Lives <= 0)
            {
                isActive = false;
                Debug.LogWarning("YOU DIE!");
                LevelController.instance.Lose();
            }
            invulnerabilityTimer = Time.time + invulnerabilityDuration;
        }
    }

    private IEnumerator HitEffect()
    {
        hitEffect.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        hitEffect.SetActive(false);
    }
}
