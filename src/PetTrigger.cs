/*
 * Fires the "PetTrigger" animator trigger on this object whenever the first touch on screen
 * begins.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class PetTrigger : MonoBehaviour
{
    private Animator anim;

    void Start()
    {
        anim = GetComponent<Animator>();
    }

    void Update()
    {
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
        {
            anim.SetTrigger("PetTrigger");
        }
    }


}
