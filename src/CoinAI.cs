/*
 * Makes a coin toy collectable. A quick click, or sweeping the pressed pointer onto the coin,
 * passes 1 and 0 to DBUserMgr.MutateServerBankBalance, and the coin count it returns is shown in
 * UserCoins. The coin then plays its collect animation and destroys itself. Picking up and
 * dropping it only toggle didPickUp, which mutes the landing sound while the coin is held.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Firebase.Database;

public class CoinAI : MonoBehaviour
{
    public Text UserCoins;

    AudioClip sfxPickup;
    AudioClip sfxDropland;
    AudioClip sfxGetCoin;

    bool didPickUp;
    bool canPlaySFX;

    bool startClick;

    void Start()
    {
        StartCoroutine(startSFX(0.5f));
    }

    IEnumerator startSFX(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        if (AudioManager.Instance.GetComponent<AudioSource>() != null)
        {
            sfxPickup = Resources.Load<AudioClip>("Sound/toysfx/sfxpickupcoin");
            sfxDropland = Resources.Load<AudioClip>("Sound/toysfx/sfxdroplandcoin");
            sfxGetCoin = Resources.Load<AudioClip>("Sound/toysfx/sfxgetcoin");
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
        if (canPlaySFX)
        {
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxPickup, 0.24f);
        }
    }

    public void doDrop(GameObject obj)
    {
        didPickUp = false;
    }

    /// <summary>
    /// A press opens a 0.15-second window. A release inside it counts as a click in OnMouseUp, and
    /// OnMouseEnter ignores entries during it.
    /// </summary>
    void OnMouseDown()
    {
        startClick = true;
        StartCoroutine(removeClick(0.15f));
    }

    IEnumerator removeClick(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        startClick = false;
    }

    void OnMouseEnter()
    {
        // Collects when the pointer enters with the left button already held, as in a drag across
        // several coins; entries inside the click window are left to OnMouseUp.
        if (Input.GetMouseButton(0))
        {
            if (!startClick)
            {
                if (canPlaySFX == true)
                {
                    AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxGetCoin, 0.2f);
                }
                Debug.Log("pick up coin!");
                //add 1 coin

                DBUserMgr.Instance.MutateServerBankBalance(1, 0, OnFinishDeduceBankBalance);
                // Removing the collider stops further mouse and collision events, so the coin
                // can't be collected twice. The rigidbody is frozen so the coin, now without a
                // collider, doesn't fall while the half-second animation plays.
                Destroy(gameObject.GetComponent<Collider>());
                gameObject.GetComponent<Rigidbody>().useGravity = false;
                gameObject.GetComponent<Rigidbody>().isKinematic = true;
                gameObject.GetComponent<Animator>().Play("coinget");
                StartCoroutine(destroySelf(0.5f));
            }
        }
    }

    void OnMouseUp()
    {
        if (startClick)
        {
            if (canPlaySFX == true)
            {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxGetCoin, 0.2f);
            }
            Debug.Log("pick up coin!");
            //add 1 coin

            DBUserMgr.Instance.MutateServerBankBalance(1, 0, OnFinishDeduceBankBalance);

            Destroy(gameObject.GetComponent<Collider>());
            gameObject.GetComponent<Rigidbody>().useGravity = false;
            gameObject.GetComponent<Rigidbody>().isKinematic = true;
            gameObject.GetComponent<Animator>().Play("coinget");
            StartCoroutine(destroySelf(0.5f));
        }
    }

    /// <summary>
    /// Called by DBUserMgr with the resulting totals; only the coin count is shown.
    /// </summary>
    void OnFinishDeduceBankBalance(int coins, int gems, bool isEnough)
    {
        Debug.Log("finished bank balance, have " + coins + " coins and " + gems + " gems");
        UserCoins.text = coins.ToString();
    }

    IEnumerator destroySelf(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        Destroy(this.gameObject);
    }

    void OnCollisionEnter(Collision collision)
    {
        // There is no hold timer here, so every upward-facing contact while the coin is not held
        // plays the landing sound.
        if (collision.contacts[0].normal.y > 0 && didPickUp == false)
        {
            if (canPlaySFX == true)
            {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxDropland, 0.3f);
            }
        }
    }
}
