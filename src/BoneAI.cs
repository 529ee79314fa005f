/*
 * Plays a bone toy's pick-up and landing sounds and holds it at a fixed tilt. A landing sound
 * needs the first contact normal to point up, and playingDrop with finishPlayingSFX blocks another
 * for 0.5 seconds after each one.
 */
using UnityEngine;
using System.Collections;

public class BoneAI : MonoBehaviour
{
    bool doPlaySFX;

    AudioClip sfxPickup;
    AudioClip sfxDropland;
    bool playingDrop;
    bool canPlaySFX;
    bool didPickUp;
    void Start()
    {
        sfxPickup = Resources.Load<AudioClip>("Sound/toysfx/sfxpickupbone");
        sfxDropland = Resources.Load<AudioClip>("Sound/toysfx/sfxdroplandbone");
        doPlaySFX = false;
        StartCoroutine(startSFX(0.5f));
    }

    /// <summary>
    /// Sounds are enabled once, after a half-second wait, and only if the audio manager has an
    /// AudioSource.
    /// </summary>
    IEnumerator startSFX(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        if (AudioManager.Instance.GetComponent<AudioSource>() != null)
        {
            canPlaySFX = true;
        }
    }

    public void doPickUp(GameObject obj)
    {
        didPickUp = true;
        playingDrop = false;
        if (canPlaySFX)
        {
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxPickup, 0.4f);
        }
    }

    public void doDrop(GameObject obj)
    {
        didPickUp = false;
    }

    // Update is called once per frame
    void Update()
    {
        

    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.contacts[0].normal.y > 0 && playingDrop == false && canPlaySFX == true)
        {
            playingDrop = true;
            StartCoroutine(finishPlayingSFX(0.5f));
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDropland, 0.6f);
        }
    }

    IEnumerator finishPlayingSFX(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        playingDrop = false;
    }

    /// <summary>
    /// Runs after Update each frame and forces the x angle to 45 and y to 0, keeping only the z
    /// spin, so any x or y rotation gained since the last frame is discarded.
    /// </summary>
    protected void LateUpdate()
    {
        transform.localEulerAngles = new Vector3(45, 0, transform.localEulerAngles.z);
    }
}
