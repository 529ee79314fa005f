/*
 * Shows a food toy that is eaten in stages. Each sprite name ends in a number, and that number mod
 * 4 gives the stage, 0 to 3, held in foodNum. minusFood advances the stage. An upward-facing
 * landing shows the sprite four places later for 0.15 seconds, then resetFood restores the stage
 * sprite and a 45-degree x tilt.
 */
using UnityEngine;
using System.Collections;

public class FoodAI : MonoBehaviour
{
    Sprite[] foodSprites;
    int foodNum;
    SpriteRenderer foodState;
    bool didPickUp;

    AudioClip sfxPickup;
    AudioClip sfxDropland;
    bool canPlaySFX;

    void Start()
    {
        foodSprites = Resources.LoadAll<Sprite>("Sprites/toyz/toy_food");
        foodState = GetComponentInChildren<SpriteRenderer>();
        StartCoroutine(startSFX(0.5f));
    }

    IEnumerator startSFX(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        if (AudioManager.Instance.GetComponent<AudioSource>() != null)
        {
            sfxPickup = Resources.Load<AudioClip>("Sound/toysfx/sfxpickupfood");
            sfxDropland = Resources.Load<AudioClip>("Sound/toysfx/sfxdroplandfood");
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
        // Example: a sprite named toy_food_6 gives 6 % 4 = 2. A name without a trailing integer
        // makes int.Parse throw.
        foodNum = int.Parse(foodState.sprite.name.Replace("toy_food_", string.Empty)) % 4;
    }

    IEnumerator resetFood(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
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
            foodState.sprite = foodSprites[foodNum + 4];
            StartCoroutine(resetFood(0.15f));
        }
    }

    public void minusFood()
    {
        foodNum = int.Parse(foodState.sprite.name.Replace("toy_food_", string.Empty)) % 4;
        // Stage 3 is the last. From toy_food_1 the stage becomes 2 and sprite index 2 is shown.
        if (foodNum < 3)
        {
            foodState.sprite = foodSprites[++foodNum];
        }
    }
}
