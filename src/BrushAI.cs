/*
 * Lets a held brush groom a pet. While held, each frame casts a ray from the mouse and plays the
 * brush animation when the ray hits an object tagged "Petz" within 3.2 units of the brush. The
 * brush sound repeats at most every 0.7 seconds, gated by doPlaySFX and brushSFX. Landing sounds
 * use the upward-normal test and a 0.5-second hold.
 */
using UnityEngine;
using System.Collections;

public class BrushAI : MonoBehaviour
{
    bool didStartBrush;
    bool doPlaySFX;
    /// <summary>
    /// Assigned from the inspector, unlike the pick-up and landing clips loaded from Resources in
    /// Start.
    /// </summary>
    public AudioClip sfxBrush;

    AudioClip sfxPickup;
    AudioClip sfxDropland;
    bool playingDrop;
    bool canPlaySFX;

    void Start()
    {
        sfxPickup = Resources.Load<AudioClip>("Sound/toysfx/sfxpickupbrush");
        sfxDropland = Resources.Load<AudioClip>("Sound/toysfx/sfxdroplandbrush");
        didStartBrush = false;
        doPlaySFX = false;
        StartCoroutine(startSFX(0.5f));
    }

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
        playingDrop = false;
        didStartBrush = true;
        if (canPlaySFX)
        {
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxPickup, 0.4f);
        }
    }

    public void doDrop(GameObject obj)
    {
        didStartBrush = false;
        // Dropping returns the animator to the Empty state, so brushing ends with the grab.
        GetComponent<Animator>().Play("Empty");
    }
    void Update()
    {
        
        if (didStartBrush == true)
        {
            
            RaycastHit hit;
            // The ray reaches at most 100 units; if it hits nothing, neither branch runs and the
            // animator keeps whatever state it was in.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100f))
            {
                if (hit.transform.gameObject.tag == "Petz" && Vector3.Distance(hit.point, transform.position) < 3.2f)
                {
                    if (!doPlaySFX)
                    {
                        doPlaySFX = true;
                        if (canPlaySFX == true)
                        {
                            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxBrush, 0.6f);
                        }
                        // The cooldown starts even when sounds are disabled, so doPlaySFX still
                        // resets after 0.7 seconds.
                        StartCoroutine(brushSFX(0.7f));
                    }
                    GetComponent<Animator>().Play("brush");
                }
                else
                {
                    GetComponent<Animator>().Play("Empty");
                }
            }
        }
    }

    IEnumerator brushSFX(float time2Wait)
    {
        yield return new WaitForSeconds(time2Wait);
        doPlaySFX = false;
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
}
