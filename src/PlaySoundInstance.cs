/*
 * Plays the assigned clip once at the set volume on AudioManager's AudioSource1, and does nothing
 * when the manager or that source is missing.
 */
using UnityEngine;

public class PlaySoundInstance : MonoBehaviour
{
    public AudioClip clip;
    public float volume;

    public void Play()
    {
        if (AudioManager.Instance != null && AudioManager.Instance.AudioSource1 != null)
        {
            AudioManager.Instance.AudioSource1.PlayOneShot(clip, volume);
        }
    }
}
