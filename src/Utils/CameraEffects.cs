/*
 * Drives the crosshair UI from static events raised by timed VR triggers and the player
 * controller. Exactly one of three crosshairs is visible at a time: main by default, red while a
 * bot is under the aim, green while a timed trigger is active or progressing. Weapon cooldown
 * rotates all three crosshairs, and trigger progress turns a circular progress bar that is only
 * shown while a trigger is active. Handlers are attached in Awake and removed in OnDestroy, so the
 * static events do not call a destroyed object.
 */
using BraroLia.Localization;
using UnityEngine;
using UnityEngine.UI;
using VRBase;

namespace Utils
{
    public class CameraEffects : MonoBehaviour
    {
        [SerializeField]
        private GameObject mainCrosschair;
        [SerializeField]
        private GameObject redCrosschair;
        [SerializeField]
        private GameObject greenCrosschair;
        [SerializeField]
        private RectTransform progressBar;

        enum CrosschairType
        {
            Main,
            Green,
            Red
        }

        private void Awake()
        {
            // The bar starts hidden until a trigger reports itself active.
            progressBar.gameObject.SetActive(false);

            VRTimedTrigger.OnActivated += OnTriggerActivated;
            VRTimedTrigger.OnProgress += OnTriggerProgress;
            VRTimedTrigger.OnTrigger += OnTriggerComplete;

            PlayerController.OnBotOver += OnBotOver;
            PlayerController.OnCooldown += OnWeaponCooldown;

            SwitchCrosschair(CrosschairType.Main);
        }

        private void OnDestroy()
        {
            VRTimedTrigger.OnActivated -= OnTriggerActivated;
            VRTimedTrigger.OnProgress -= OnTriggerProgress;
            VRTimedTrigger.OnTrigger -= OnTriggerComplete;

            PlayerController.OnBotOver -= OnBotOver;
            PlayerController.OnCooldown -= OnWeaponCooldown;
        }

        private void OnWeaponCooldown(float cooldown)
        {
            // Rotates about Z by 90 degrees per unit of cooldown, so a cooldown of 0.5 gives 45
            // degrees.
            mainCrosschair.transform.localEulerAngles = Vector3.forward * 90 * cooldown;
            redCrosschair.transform.localEulerAngles = Vector3.forward * 90 * cooldown;
            greenCrosschair.transform.localEulerAngles = Vector3.forward * 90 * cooldown;
        }

        private void OnBotOver(bool over)
        {
            SwitchCrosschair(!over ? CrosschairType.Main : CrosschairType.Red);
        }

        private void OnTriggerActivated(bool active)
        {
            progressBar.gameObject.SetActive(active);
            SwitchCrosschair(!active ? CrosschairType.Main : CrosschairType.Green);
        }

        private void OnTriggerProgress(float val)
        {
            SwitchCrosschair(CrosschairType.Green);
            // The angle decreases as progress rises: val 0.25 gives 270 degrees, val 1 gives 0.
            progressBar.localRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Lerp(0, 360, 1 - val)));
        }

        private void OnTriggerComplete()
        {
            progressBar.gameObject.SetActive(false);
            // On completion both the bar and the crosshair return to their idle state.
            SwitchCrosschair(CrosschairType.Main);
        }

        private void SwitchCrosschair(CrosschairType type)
        {
            // Hides all three first so that exactly one ends up active; any type other than Red or
            // Green falls back to Main.
            mainCrosschair.SetActive(false);
            redCrosschair.SetActive(false);
            greenCrosschair.SetActive(false);

            if (type == CrosschairType.Red)
            {
                redCrosschair.SetActive(true);
            }
            else if (type == CrosschairType.Green)
            {
                greenCrosschair.SetActive(true);
            }
            else
            {
                mainCrosschair.SetActive(true);
            }
        }
    }
}
