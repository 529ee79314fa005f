/*
 * Runs a wall-clock toy. Every frame its hands show the device's local time. Dropping it high and
 * far enough back hangs it in place as a kinematic, untagged object instead of letting it fall,
 * and picking it up restores gravity and physics. Sounds play whenever the audio manager has an
 * AudioSource, checked at each use rather than once at start.
 */
using UnityEngine;
using System.Collections;

public class ClockAI : MonoBehaviour
{
    public Transform HourHand;
    public Transform MinuteHand;

    bool didPickUp = false;

    /// <summary>
    /// Degrees per hour and per minute on the dial: 30 and 6.
    /// </summary>
    const float hoursToDegrees = 360.0f / 12.0f;
    const float minutesToDegrees = 360.0f / 60.0f;

    AudioClip sfxPickup;
    AudioClip sfxDropland;
    AudioClip sfxDrophang;
    bool playingDrop;
    void Start()
    {
        sfxPickup = Resources.Load<AudioClip>("Sound/toysfx/sfxpickupclock");
        sfxDropland = Resources.Load<AudioClip>("Sound/toysfx/sfxdroplandclock");
        sfxDrophang = Resources.Load<AudioClip>("Sound/toysfx/sfxdrophangclock");
    }

    // Update is called once per frame
    void Update()
    {
        System.DateTime time = System.DateTime.Now;
        // Only whole hours and minutes are used, so the hands jump between positions. At 15:45 the
        // hour hand gets -450 degrees, the same as -90, and the minute hand gets -270. The minus
        // sign makes both turn opposite to positive z rotation.
        HourHand.localRotation = Quaternion.Euler(0, 0, time.Hour * -hoursToDegrees );
        MinuteHand.localRotation = Quaternion.Euler(0, 0, time.Minute * -minutesToDegrees);
    }

    public void doPickUp(GameObject obj)
    {
        playingDrop = false;
        if (AudioManager.Instance.GetComponent<AudioSource>() != null)
        {
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxPickup, 0.7f);
        }
          didPickUp = true;
        GetComponent<Rigidbody>().useGravity = true;
        GetComponent<Rigidbody>().isKinematic = false;
    }

    public void doDrop(GameObject obj)
    {
        didPickUp = false;
        
        // The hang spot is local y of at least 5.2 and z above 8.4. There the clock is moved 0.8
        // down and 0.2 forward in z, frozen, and untagged.
        if (transform.localPosition.y >= 5.2)
        {
            if (transform.localPosition.z > 8.4)
            {
                if (AudioManager.Instance.GetComponent<AudioSource>() != null)
                {
                    AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDrophang, 0.7f);
                }

                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - 0.8f, transform.localPosition.z + 0.2f);
                GetComponent<Rigidbody>().useGravity = false;
                GetComponent<Rigidbody>().isKinematic = true;
                tag = "Untagged";
                return;
            }
        }
        GetComponent<Rigidbody>().detectCollisions = true;
        tag = "Toyz";
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.contacts[0].normal.y > 0 && playingDrop == false)
        {
            if (AudioManager.Instance.GetComponent<AudioSource>() != null)
            {
                playingDrop = true;
                StartCoroutine(finishPlayingSFX(0.5f));
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDropland, 0.6f);
            }
        }
    }

    IEnumerator finishPlayingSFX(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        playingDrop = false;
    }
}
