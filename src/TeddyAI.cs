/*
 * Animates a draggable teddy and plays its sounds. Pickup and drop switch between drag and fall
 * animations, but, unlike the pillow, collisions stay on while it is held. Every collision plays
 * the squish animation, and the sign of the first contact's normal y picks the landing or drop
 * sound, with a short lockout. Sound is enabled only if the AudioManager's AudioSource exists 0.5
 * s after Start.
 */
using UnityEngine;
using System.Collections;

public class TeddyAI : MonoBehaviour
{
    bool didPickUp;
    bool isFalling;

    AudioClip sfxPickup;
    AudioClip sfxDropland;
    AudioClip sfxDrop;

    /// <summary>
    /// Set when a collision sound plays and cleared after the lockout, so contacts within that
    /// window stay silent.
    /// </summary>
    bool playingDrop;

    bool canPlaySFX;
    void Start()
    {
        // These clips are loaded from the same paths as the pillow's.
        sfxPickup = Resources.Load<AudioClip>("Sound/toysfx/sfxpickuppillow");
        sfxDropland = Resources.Load<AudioClip>("Sound/toysfx/sfxdroplandpillow");
        sfxDrop = Resources.Load<AudioClip>("Sound/toysfx/sfxdroppillow");

        StartCoroutine(startSFX(0.5f));
    }

    IEnumerator startSFX(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        if(AudioManager.Instance.GetComponent<AudioSource>() != null) {
            canPlaySFX = true;
        }
    }

    void Update()
    {
        
    }

    public void doPickUp(GameObject obj)
    {
        // Clearing the lockout here lets the next landing sound at once.
        playingDrop = false;
        didPickUp = true;
        gameObject.GetComponent<Animator>().CrossFade("teddydrag", 0.1f);

        if(canPlaySFX) {
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(
                    sfxPickup, 
                    0.7f
                );
        }
    }


    public void doDrop(GameObject obj)
    {
        didPickUp = false;
        gameObject.GetComponent<Animator>().CrossFade("teddyfall", 0.1f);
    }

    void OnCollisionEnter(Collision collision)
    {
        gameObject.GetComponent<Animator>().CrossFade("teddysquish", 0.1f);
        // Positive y gives the landing clip at 0.6 with a 0.5 s lockout, negative y gives the drop
        // clip at 0.3 with 0.3 s, and zero gives no sound.
        if(collision.contacts[0].normal.y > 0f && !playingDrop && canPlaySFX) {    
            
            playingDrop = true;
            StartCoroutine(finishPlayingSFX(0.5f));
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(
                    sfxDropland, 
                    0.6f
                );
        } else if(collision.contacts[0].normal.y < 0f && !playingDrop && canPlaySFX) {

            playingDrop = true;
            StartCoroutine(finishPlayingSFX(0.3f));
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(
                    sfxDrop, 
                    0.3f
                );
        }
    }

    IEnumerator finishPlayingSFX(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        playingDrop = false;
    }
}
