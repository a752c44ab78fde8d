/*
 * Button handler that calls GBNHZshow.Show with the pause key.
 */
using UnityEngine;

public class PauseAds : MonoBehaviour
{
    static public int AdsCounter = 0;

    public void BTN_PauseClick()
    {
            GBNHZshow.Instance.Show("pause");
    }
}
