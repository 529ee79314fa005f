/*
 * Plays a treat's pickup sound and a landing sound when it hits something while not held. Clips
 * load, and sound turns on, only if the AudioManager's AudioSource exists 0.5 s after Start.
 * doPickUp and doDrop track whether the treat is held, and collisions while it is held are silent.
 */
using UnityEngine;
using System.Collections;

public class TreatAI : MonoBehaviour
{
    bool didPickUp;

    AudioClip sfxPickup;
    AudioClip sfxDropland;

    bool canPlaySFX;
    void Start()
    {
        StartCoroutine(startSFX(0.5f));   
    }

    IEnumerator startSFX(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        if(AudioManager.Instance.GetComponent<AudioSource>() != null) {
            // The clips are loaded only when audio is available, so without it they stay null and
            // are never played.
            sfxPickup = Resources.Load<AudioClip>("Sound/toysfx/sfxpickuptreat");
            sfxDropland = Resources.Load<AudioClip>("Sound/toysfx/sfxdroplandtreat");
            canPlaySFX = true;   
        }
    }
    public void doPickUp(GameObject obj)
    {
        didPickUp = true;
        if(canPlaySFX) {
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(
                    sfxPickup, 
                    0.25f
                );    
        }
    }

    public void doDrop(GameObject obj)
    {
        didPickUp = false;
    }

    void OnCollisionEnter(Collision collision)
    {
        // There is no lockout: every collision with a positive normal y while the treat is not
        // held plays the landing clip at 0.3.
        if(collision.contacts[0].normal.y > 0f && !didPickUp && canPlaySFX) {    
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(
                    sfxDropland, 
                    0.3f
                );
        }
    }

    void Update()
    {
        
    }
}
