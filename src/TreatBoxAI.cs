/*
 * Runs a treat box toy that shows a landing frame when dropped, spawns treats when clicked, and
 * destroys treats that enter its trigger. Clicking spawns nothing until resetFood sets
 * canSpawnTreat, which happens 0.15 seconds after a landing. Picking the box up clears that flag
 * again. The clips load after a 0.5 second delay, and only when the AudioManager has an
 * AudioSource.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreatBoxAI : MonoBehaviour
{
    private Sprite[] foodSprites;
    private SpriteRenderer foodState;
    private bool didPickUp;

    private AudioClip sfxPickup;
    private AudioClip sfxDropland;
    private AudioClip sfxDestroy;
    private bool canPlaySFX;

    public GameObject treat2spawn;
    private bool canSpawnTreat;

    // Use this for initialization
    void Start()
    {
        // Loads every sprite at this path. Frame 0 is the resting frame, 1 the landing frame, and
        // 3 and 4 are used as treat flavours.
        foodSprites = Resources.LoadAll<Sprite>("Sprites/toyz/toy_treatbone");
        foodState = GetComponentInChildren<SpriteRenderer>();

        StartCoroutine(startSFX(0.5f));
    }

    private IEnumerator startSFX(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);

        if (AudioManager.Instance.GetComponent<AudioSource>() != null)
        {
            sfxPickup = Resources.Load<AudioClip>("Sound/toysfx/sfxpickuptreatbox");
            sfxDropland = Resources.Load<AudioClip>("Sound/toysfx/sfxdroplandtreatbox");
            sfxDestroy = Resources.Load<AudioClip>("Sound/toysfx/sfxdestroytreat");
            canPlaySFX = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void doPickUp(GameObject obj)
    {
        // Spawning is blocked while the box is carried and comes back only after the next landing.
        canSpawnTreat = false;
        didPickUp = true;
        // The box is retagged "Toyz" once it is picked up.
        transform.tag = "Toyz";
        if (canPlaySFX)
        {
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxPickup, 0.25f);
        }
    }

    public void doDrop(GameObject obj)
    {
        didPickUp = false;
    }

    void OnMouseDown()
    {
        if (canSpawnTreat)
        {
            // Only the x of the projected pointer is kept. y and z are replaced so the treat
            // appears 1.2 units above the box and 0.5 units nearer in z.
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mousePos.y = transform.position.y + 1.2f;
            mousePos.z = transform.position.z - 0.5f;
            // The treat is created under the box's parent, not under the box.
            GameObject temp_toy = Instantiate(treat2spawn, mousePos, Quaternion.identity, transform.parent);
            // The two checks are independent rolls. Frame 3 comes with a chance of 0.33, frame 4
            // with about 0.67*0.33 = 0.22, and the remaining ~0.45 keeps the prefab's own sprite.
            if (Random.value <= 0.33) //Normal flavor
            {
                SpriteRenderer foodOb = temp_toy.GetComponentInChildren<SpriteRenderer>();
                foodOb.sprite = foodSprites[3];
            }
            else if (Random.value <= 0.33) //Extra flavor
            {
                SpriteRenderer foodOb = temp_toy.GetComponentInChildren<SpriteRenderer>();
                foodOb.sprite = foodSprites[4];
            }

            // The clone is renamed to the prefab name, so "(Clone)" is not added to its name.
            temp_toy.name = treat2spawn.name;
            temp_toy.SetActive(true);//temp fix to show object
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only a first contact whose normal points up (y > 0) counts as a landing, so side hits
        // show no landing frame.
        if (collision.contacts[0].normal.y > 0)
        {
            if (canPlaySFX)
            {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDropland, 0.6f);
            }

            foodState.sprite = foodSprites[1];
            // After 0.15 seconds, resetFood restores frame 0 and the 45° x tilt and turns spawning
            // on.
            StartCoroutine(resetFood(0.15f));
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Any object tagged "Treatz" that enters the box's trigger is destroyed.
        if (other.tag == "Treatz")
        {
            Destroy(other.gameObject);
            if (canPlaySFX)
            {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDestroy, 0.3f);
            }
        }
    }

    private IEnumerator resetFood(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);

        foodState.sprite = foodSprites[0];
        foodState.transform.rotation = Quaternion.Euler(45, 0, 0);

        canSpawnTreat = true;
    }

    IEnumerator spawnTreat(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        Debug.Log("spawntreat says didpickup " + didPickUp);
        if (!didPickUp)
        {
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mousePos.y = transform.position.y + 1.2f;
            mousePos.z = transform.position.z - 0.5f;
            GameObject temp_toy = Instantiate(treat2spawn, mousePos, Quaternion.identity, transform.parent);
            if (Random.value <= 0.33) //Normal flavor
            {
                SpriteRenderer foodOb = temp_toy.GetComponentInChildren<SpriteRenderer>();
                foodOb.sprite = foodSprites[3];
            }
            else if (Random.value <= 0.33) //Extra flavor
            {
                SpriteRenderer foodOb = temp_toy.GetComponentInChildren<SpriteRenderer>();
                foodOb.sprite = foodSprites[4];
            }

            temp_toy.name = treat2spawn.name;
            temp_toy.SetActive(true);//temp fix to show object
        }
    }

}
