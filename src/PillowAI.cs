/*
 * Animates a draggable pillow and plays its sounds. The pickup and drop calls switch between drag
 * and fall animations and turn physics collisions off while the pillow is held. Each collision
 * plays the landing animation, and it plays one of two sounds depending on the first contact's
 * normal, with a short lockout against repeats. Sound stays off until the AudioManager's
 * AudioSource is found 0.5 s after Start.
 */
using UnityEngine;
using System.Collections;

public class PillowAI : MonoBehaviour
{
    bool didPickUp;
    bool isFalling;

    AudioClip sfxPickup;
    AudioClip sfxDropland;
    AudioClip sfxDrop;

    /// <summary>
    /// Lockout flag: set when a collision sound plays and cleared by finishPlayingSFX, so a burst
    /// of contacts gives one sound.
    /// </summary>
    bool playingDrop;

    bool canPlaySFX;
    void Start()
    {
        sfxPickup = Resources.Load<AudioClip>("Sound/toysfx/sfxpickuppillow");
        sfxDropland = Resources.Load<AudioClip>("Sound/toysfx/sfxdroplandpillow");
        sfxDrop = Resources.Load<AudioClip>("Sound/toysfx/sfxdroppillow");

        // Every sound is skipped until this check succeeds; if no AudioSource is found then, sound
        // stays off.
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
        // Clearing the lockout lets the next landing sound play at once.
        playingDrop = false;
        didPickUp = true;
        gameObject.GetComponent<Animator>().CrossFade("pillowdrag", 0.1f);
        // Collisions stay off while the pillow is dragged; doDrop turns them back on.
        GetComponent<Rigidbody>().detectCollisions = false;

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
        gameObject.GetComponent<Animator>().CrossFade("pillowfall", 0.1f);
        GetComponent<Rigidbody>().detectCollisions = true;
    }

    void OnCollisionEnter(Collision collision)
    {
        gameObject.GetComponent<Animator>().CrossFade("pillowland", 0.1f);
        // A positive normal y plays the landing clip at 0.6 with a 0.5 s lockout, a negative one
        // plays the drop clip at 0.3 with a 0.3 s lockout, and exactly 0 plays nothing.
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
