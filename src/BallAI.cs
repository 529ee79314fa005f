/*
 * Drives a ball toy's sounds and roll animation across pick-up, drop and bounce. doDrop marks the
 * ball as falling and sets didRelease, and the next Update clears didPickUp. The following
 * OnCollisionEnter can then play the landing sound and cross-fade to the roll animation. Each
 * collision sets the Animator speed to 1 and starts a coroutine chain that lowers it step by step
 * until the roll stops.
 */
using UnityEngine;
using System.Collections;

public class BallAI : MonoBehaviour
{
    bool didPickUp;
    bool didRelease;
    bool isFalling;
    bool didCollide;
    /// <summary>
    /// Handle of the running speed-decay chain, kept so a new collision can stop it before starting
    /// another.
    /// </summary>
    Coroutine speedChain;

    AudioClip sfxPickup;
    AudioClip sfxDropland;
    bool playingDrop;
    bool canPlaySFX;

    void Start()
    {
       
        StartCoroutine(startSFX(0.5f));
    }

    /// <summary>
    /// Sounds stay off until, half a second after Start, the audio manager is found to have an
    /// AudioSource; if it has none, canPlaySFX stays false and every sound here is skipped.
    /// </summary>
    IEnumerator startSFX(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        if (AudioManager.Instance.GetComponent<AudioSource>() != null)
        {
            sfxPickup = Resources.Load<AudioClip>("Sound/toysfx/sfxpickupball");
            sfxDropland = Resources.Load<AudioClip>("Sound/toysfx/sfxdroplandball");
            canPlaySFX = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (didRelease)
        {
            didRelease = false;
            didPickUp = false;
        }
    }

    /// <summary>
    /// Trace after a bounce: speed 1 with -0.1 gives 1.1, which is clamped to 1. While didCollide
    /// holds, each later step 0.4 seconds apart subtracts 0.1, giving 0.9, 0.8 and so on. After
    /// about four seconds the speed reaches 0, which ends the chain and clears didCollide.
    /// </summary>
    IEnumerator removeAnimSpeed(float speed, float minusSpeed)
    {
        yield return new WaitForSeconds(0.4f);
        speed -= minusSpeed;
        if (speed > 1)
        {
            speed = 1;
        }else if (speed < 0)
        {
            speed = 0;
        }
        gameObject.GetComponent<Animator>().speed = speed;
        if (didCollide == true && !Mathf.Approximately(gameObject.GetComponent<Animator>().speed, 0))
        {
            speedChain = StartCoroutine(removeAnimSpeed(speed, 0.1f));
        }
        else
        {
            didCollide = false;
        }
    }

    public void doPickUp(GameObject obj)
    {
        //did pick up
        Debug.Log("hey I got picked up");
        didCollide = false;
        playingDrop = false;
        gameObject.GetComponent<Animator>().CrossFade("Empty", 0.1f);
        didPickUp = true;
        if (canPlaySFX)
        {
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxPickup, 0.42f);
        }
        
    }

    public void doDrop(GameObject obj)
    {
        //did release
        isFalling = true;
        didRelease = true;
    }

    void OnCollisionEnter(Collision collision)
    {
        didCollide = true;
        gameObject.GetComponent<Animator>().speed = 1;
        if (playingDrop == false && canPlaySFX == true && didPickUp == false)
        {
            playingDrop = true;
            StartCoroutine(finishPlayingSFX(0.5f));
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDropland, 0.6f);
        }

        if (isFalling == true)
        {
            isFalling = false;
            //play animation
            gameObject.GetComponent<Animator>().CrossFade("ballroll", 0.1f);
        }
        // A minusSpeed of -0.1 raises the speed, but the clamp keeps it at most 1. A new bounce
        // replaces the running chain.
        StopCoroutine(speedChain);
        speedChain = StartCoroutine(removeAnimSpeed(gameObject.GetComponent<Animator>().speed, -0.1f));
    }

    IEnumerator finishPlayingSFX(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        playingDrop = false;
    }
}
