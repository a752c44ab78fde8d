/*
 * Moves a rigidbody projectile at a fixed speed and decides by the tag of whatever it touches
 * whether to kill a player or bot, count a wall bounce, or remove itself with particle effects.
 * When a penetrating projectile hits a player or bot, RemoveBullet turns its colliders off and
 * starts a 0.23 s timer; FixedUpdate and LateUpdate then hold its velocity until the timer runs
 * out, and FixedUpdate turns the colliders back on. Each projectile is destroyed after 30 s at the
 * latest.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public int Damage = 50000;
    public int BounceMax = 3;
    private int BounceCur = 0;
    private float BounceTimer = 0;

    public bool Penetrate = false;
    private float PenetrateTimer = 0;
    private Vector3 MySpeedBeforePenetration;
    public GameObject HitParticlesPrefab;
    public GameObject HitBloodParticlesPrefab;
    public Renderer rend;
    public ParticleSystem partSyst;
    public float Speed = 0;
    private Rigidbody rb;
    private Vector3 RbSpeed;

    private AudioSource audioSource;

    public AudioClip WhenHitSomething;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        audioSource = GetComponent<AudioSource>();

        // Upper bound on lifetime for projectiles that never hit anything that removes them.
        Destroy(gameObject, 30);
    }
		
	void FixedUpdate () 
	{
        // Keeps only the direction from physics, so speed stays at Speed even after a bounce.
        rb.velocity = rb.velocity.normalized * Speed;
        if (Penetrate) {
            // Time.deltaTime here is the fixed step; with a 0.02 s step the 0.23 s timer lasts 12
            // steps (0.23 - 11*0.02 = 0.01 > 0, the 12th step goes below zero).
            if (PenetrateTimer > 0)
            {
                PenetrateTimer -= Time.deltaTime;
                // RbSpeed holds the previous step's velocity, so the projectile keeps its course
                // while passing through the target.
                rb.velocity = RbSpeed;
                if (PenetrateTimer <= 0)
                {
                    ActivateColliders(true);
                }
            }
            RbSpeed = rb.velocity;
        }
    }

    void LateUpdate()
    {
        if (PenetrateTimer > 0)
        {
            // Overrides the velocity again each frame while passing through, using the velocity
            // saved at the moment of the hit.
            rb.velocity = MySpeedBeforePenetration;
        }
    }

    void RemoveBullet(bool bloodParticles = false) {
        if (bloodParticles == false)
        {
            if (HitParticlesPrefab != null)
            {
                GameObject letItGo = Instantiate(HitParticlesPrefab, transform.position, Quaternion.identity);
                Destroy(letItGo, 1.5f);
            }
        }
        else
        {
            if (HitBloodParticlesPrefab != null)
            {
                GameObject letItGo = Instantiate(HitBloodParticlesPrefab, transform.position, Quaternion.identity);
                Destroy(letItGo, 1.5f);
            }
        }
        
        // Only a penetrating projectile that hit a player or bot keeps flying; every other hit
        // takes the full removal path.
        if (Penetrate == false || bloodParticles == false)
        {
            GetComponent<Rigidbody>().isKinematic = true;
            ActivateColliders(false);
            rend.enabled = false;
            ParticleSystem.EmissionModule emSyst = partSyst.emission;
            // Stops new trail particles while those already emitted fade out during the 3 s before
            // destruction.
            emSyst.rate = new ParticleSystem.MinMaxCurve(0);
            Destroy(gameObject, 3f);
        }
        else
        {
            ActivateColliders(false);
            PenetrateTimer = 0.23f;
            MySpeedBeforePenetration = rb.velocity;
        }
    }

    void ActivateColliders(bool on)
    {
        Collider[] cols = GetComponents<Collider>();
        foreach (var c in cols)
        {
            c.enabled = on;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (audioSource != null)
        {
            audioSource.PlayOneShot(WhenHitSomething);
        }
        if (other.gameObject.CompareTag("Player"))
        {
            other.gameObject.GetComponent<PlayerController>().Die();
            RemoveBullet(true);
        }
        else if (other.gameObject.CompareTag("bot"))
        {
            other.gameObject.GetComponent<Player>().Kill();
            GameController.instance.EarnScoreForKill(GameController.KillType.shot);
            RemoveBullet(true);
        }
        else if (other.gameObject.CompareTag("Wall"))
        {
            RemoveBullet();
        }
    }

    void OnCollisionEnter(Collision other)
    {
        if (audioSource != null)
        {
            audioSource.PlayOneShot(WhenHitSomething);
        }
        if (other.gameObject.CompareTag("Player"))
        {
            other.gameObject.GetComponent<PlayerController>().Die();
            RemoveBullet(true);
        }
        else if (other.gameObject.CompareTag("bot"))
        {
            other.gameObject.GetComponent<Player>().Kill();
            GameController.instance.EarnScoreForKill(GameController.KillType.shot);
            RemoveBullet(true);
        }
        else if (other.gameObject.CompareTag("Bullet"))
        {

        }
        else if (other.gameObject.CompareTag("Wall"))
        {
            // Contacts within 0.05 s of a counted bounce are ignored, so one wall hit is not
            // counted twice; with BounceMax 3, the third counted bounce removes the projectile.
            if(BounceTimer < Time.time)
            {
                BounceCur++;
                if (BounceCur >= BounceMax)
                {
                    RemoveBullet();
                }
                BounceTimer = Time.time + 0.05f;
            }
        }
        else if (other.gameObject.CompareTag("RagDoll"))
        {
            RemoveBullet(true);
        }
    }
}
