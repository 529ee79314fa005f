/*
 * Runs a water toy whose sprite shows one of four fill levels and switches to a matching landing
 * frame when dropped. foodNum holds the level from 0 to 3. It is read from the number in the
 * current sprite's name modulo 4, so the code expects frames 0–3 to be resting frames and 4–7
 * their landing frames. minusFood steps the level up by one until it reaches 3.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterAI : MonoBehaviour
{
    private Sprite[] foodSprites;
    private int foodNum;
    private SpriteRenderer foodState;
    private bool didPickUp;

    private AudioClip sfxPickup;
    private AudioClip sfxDropland;
    private bool canPlaySFX;

    // Use this for initialization
    void Start()
    {
        foodSprites = Resources.LoadAll<Sprite>("Sprites/toyz/toy_water");
        foodState = GetComponentInChildren<SpriteRenderer>();

        // The clips load at once, and the delayed check below only decides whether they may play.
        sfxPickup = Resources.Load<AudioClip>("Sound/toysfx/sfxpickupwater");
        sfxDropland = Resources.Load<AudioClip>("Sound/toysfx/sfxdroplandwater");

        StartCoroutine(startSFX(0.5f));
    }

    private IEnumerator startSFX(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);

        if (AudioManager.Instance.GetComponent<AudioSource>() != null)
        {
            canPlaySFX = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void doPickUp(GameObject obj)
    {
        didPickUp = true;
        transform.tag = "Toyz";
        if (canPlaySFX)
        {
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxPickup, 0.7f);
        }
    }

    public void doDrop(GameObject obj)
    {
        didPickUp = false;
        // The level is read from the sprite's name when the toy is dropped, so the landing frame
        // matches it. For example, "toy_water_6" gives 6 % 4 = 2.
        foodNum = int.Parse(foodState.sprite.name.Replace("toy_water_", string.Empty)) % 4;
    }

    private IEnumerator resetFood(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);

        // Goes back to the resting frame for the level saved before the landing.
        foodState.sprite = foodSprites[foodNum];
        foodState.transform.rotation = Quaternion.Euler(45, 0, 0);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.contacts[0].normal.y > 0)
        {
            if (canPlaySFX)
            {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDropland, 0.6f);
            }

            // Landing frames follow the four resting frames, so level 2 shows frame 6.
            foodState.sprite = foodSprites[foodNum + 4];

            StartCoroutine(resetFood(0.15f));
        }
    }

    public void minusFood()
    {
        foodNum = int.Parse(foodState.sprite.name.Replace("toy_water_", string.Empty)) % 4;
        // Level 3 is the last frame, so further calls change nothing. From "toy_water_1" the level
        // becomes 2 and frame 2 is shown.
        if (foodNum < 3)
        {
            foodState.sprite = foodSprites[++foodNum];
        }
    }

}
