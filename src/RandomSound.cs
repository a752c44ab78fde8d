/*
 * Assigns a random clip from sounds to snd, then plays it one second after Start.
 */
using UnityEngine;
using System.Collections;

public class RandomSound : MonoBehaviour
{
    public AudioSource snd;
    public AudioClip[] sounds;

    void Start()
    {
        StartCoroutine("Play");
    }

    IEnumerator Play()
    {
        // The integer Range excludes its upper bound, so the index stays within the array.
        snd.clip = sounds[UnityEngine.Random.Range(0, sounds.Length)];
        yield return new WaitForSeconds(1f);
        snd.Play();
    }
}
