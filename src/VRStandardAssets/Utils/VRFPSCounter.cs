/*
 * Shows frames per second from a smoothed frame time and toggles the text with the F key.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VRStandardAssets.Utils
{
    public class VRFPSCounter : MonoBehaviour
    {
        float m_DeltaTime;
        Text m_Text;

        const float k_SmoothingCoef = 0.1f;


        void Start ()
        {
            m_Text = GetComponent<Text>();
        }


        void Update ()
        {
            // Each frame moves 10% of the way to the new frame time: 0.02 then a 0.03 frame gives
            // 0.021, shown as 47 fps.
            m_DeltaTime += (Time.deltaTime - m_DeltaTime) * k_SmoothingCoef;
            float fps = 1 / m_DeltaTime;
            m_Text.text = Mathf.FloorToInt (fps) + " fps";

            if (Input.GetKeyDown (KeyCode.F))
            {
                // Hides only the text; the average keeps updating.
                m_Text.enabled = !m_Text.enabled;
            }
        }
    }
}
