/*
 * Tints a UI Image between two colors based on how long the first-person controller's stun lasts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;
using VRStandardAssets.Utils;

public class StunHitVisualEffect : MonoBehaviour
{
    public FirstPersonController FPC;
    public Color Solid;
    public Color Transparent;

    private Image StunRamka;
    private float RealTimer;
    private float oldTimer = -1f;

    void Start()
    {
        StunRamka = GetComponent<Image>();
    }

    void Update()
    {
		RealTimer = FPC.StunTimer - Time.time;

        if (RealTimer > 0)
        {
            if (RealTimer != oldTimer)
            {
                // Lerp clamps its factor, so more than 1 s remaining shows full Solid, which then
                // fades toward Transparent over the last second.
                StunRamka.color = Color.Lerp(Transparent, Solid, RealTimer);
            }
            oldTimer = FPC.StunTimer;
        }
        // Once the stun has expired, the image is reset to Transparent.
        if(RealTimer <= 0)
        {
            StunRamka.color = Transparent;
            oldTimer = -1;
        }
    }

}
