/*
 * Fires the "GoodbyeFlairy" trigger on this object's Animator on each frame the C key goes down.
 */
using UnityEngine;

public class GoodbyeFlairyScript : MonoBehaviour
{
    private Animator anim;

    void Start()
    {
        anim = GetComponent<Animator>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.C))
        {
            anim.SetTrigger("GoodbyeFlairy");
        }
    }

}
