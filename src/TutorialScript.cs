/*
 * Debug helper that shows tutorial overlays while keys are held. Each frame the else-if chain
 * checks keys in a fixed order, activates the first matching overlay and records it in tutList.
 * Escape is checked separately in the same frame and hides every overlay recorded so far. Keys 1–9
 * and 0 map to overlays 0–9, Q through P map to 10–19, and A, S, D, F map to 20–23.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialScript : MonoBehaviour
{
    /// <summary>
    /// Each overlay is assigned in the Inspector; an unassigned one throws when its key is pressed.
    /// </summary>
    public GameObject Tutorial0;
    public GameObject Tutorial1;
    public GameObject Tutorial2;
    public GameObject Tutorial3;
    public GameObject Tutorial4;
    public GameObject Tutorial5;
    public GameObject Tutorial6;
    public GameObject Tutorial7;
    public GameObject Tutorial8;
    public GameObject Tutorial9;
    public GameObject Tutorial10;
    public GameObject Tutorial11;
    public GameObject Tutorial12;
    public GameObject Tutorial13;
    public GameObject Tutorial14;
    public GameObject Tutorial15;
    public GameObject Tutorial16;
    public GameObject Tutorial17;
    public GameObject Tutorial18;
    public GameObject Tutorial19;
    public GameObject Tutorial20;
    public GameObject Tutorial21;
    public GameObject Tutorial22;
    public GameObject Tutorial23;

    /// <summary>
    /// Gains one entry on every frame a mapped key is held, so the same overlay can appear many
    /// times, and it is never cleared.
    /// </summary>
    List<GameObject> tutList = new List<GameObject>();


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // GetKey is true on every frame the key is held, not only the first one. Because of
        // else-if, only the first held key in this order acts in a frame: with 1 and Q both held,
        // only Tutorial0 is shown.
        if (Input.GetKey(KeyCode.Alpha1))
        {
            Debug.Log("tutorial0 activated " + Tutorial0);
            Tutorial0.SetActive(true);
            tutList.Add(Tutorial0);
        }
        else if (Input.GetKey(KeyCode.Alpha2))
        {
            Debug.Log("tutorial1 activated " + Tutorial1);
            Tutorial1.SetActive(true);
            tutList.Add(Tutorial1);
        }
        else if (Input.GetKey(KeyCode.Alpha3))
        {
            Debug.Log("tutorial2 activated " + Tutorial1);
            Tutorial2.SetActive(true);
            tutList.Add(Tutorial2);
        }
        else if (Input.GetKey(KeyCode.Alpha4))
        {
            Debug.Log("tutorial3 activated " + Tutorial1);
            Tutorial3.SetActive(true);
            tutList.Add(Tutorial3);

        }
        else if (Input.GetKey(KeyCode.Alpha5))
        {
            Debug.Log("tutorial4 activated " + Tutorial1);
            Tutorial4.SetActive(true);
            tutList.Add(Tutorial4);
        }

        else if (Input.GetKey(KeyCode.Alpha6))
        {
            Debug.Log("tutorial5 activated " + Tutorial1);
            Tutorial5.SetActive(true);
            tutList.Add(Tutorial5);
        }

        else if (Input.GetKey(KeyCode.Alpha7))
        {
            Debug.Log("tutorial6 activated " + Tutorial1);
            Tutorial6.SetActive(true);
            tutList.Add(Tutorial6);
        }


        else if (Input.GetKey(KeyCode.Alpha8))
        {
            Debug.Log("tutorial76 activated " + Tutorial1);
            Tutorial7.SetActive(true);
            tutList.Add(Tutorial7);
        }

        else if (Input.GetKey(KeyCode.Alpha9))
        {
            Debug.Log("tutorial8 activated " + Tutorial1);
            Tutorial8.SetActive(true);
            tutList.Add(Tutorial8);
        }

        else if (Input.GetKey(KeyCode.Alpha0))
        {
            Debug.Log("tutorial9 activated " + Tutorial1);
            Tutorial9.SetActive(true);
            tutList.Add(Tutorial9);
        }

        else if (Input.GetKey(KeyCode.Q))
        {
            Debug.Log("tutorial10 activated " + Tutorial1);
            Tutorial10.SetActive(true);
            tutList.Add(Tutorial10);
        }

        else if (Input.GetKey(KeyCode.W))
        {
            Debug.Log("tutorial11 activated " + Tutorial1);
            Tutorial11.SetActive(true);
            tutList.Add(Tutorial11);
        }
        else if (Input.GetKey(KeyCode.E))
        {
            Debug.Log("tutorial12 activated " + Tutorial1);
            Tutorial12.SetActive(true);
            tutList.Add(Tutorial12);
        }

        else if (Input.GetKey(KeyCode.R))
        {
            Debug.Log("tutorial13 activated " + Tutorial1);
            Tutorial13.SetActive(true);
            tutList.Add(Tutorial13);
        }
        else if (Input.GetKey(KeyCode.T))
        {
            Debug.Log("tutorial14 activated " + Tutorial1);
            Tutorial14.SetActive(true);
            tutList.Add(Tutorial14);
        }
        else if (Input.GetKey(KeyCode.Y))
        {
            Debug.Log("tutorial15 activated " + Tutorial1);
            Tutorial15.SetActive(true);
            tutList.Add(Tutorial15);
        }


        else if (Input.GetKey(KeyCode.U))
        {
            Debug.Log("tutorial16 activated " + Tutorial1);
            Tutorial16.SetActive(true);
            tutList.Add(Tutorial16);
        }


        else if (Input.GetKey(KeyCode.I))
        {
            Debug.Log("tutorial17 activated " + Tutorial1);
            Tutorial17.SetActive(true);
            tutList.Add(Tutorial17);
        }


        else if (Input.GetKey(KeyCode.O))
        {
            Debug.Log("tutorial18 activated " + Tutorial1);
            Tutorial18.SetActive(true);
            tutList.Add(Tutorial18);
        }




        else if (Input.GetKey(KeyCode.P))
        {
            Debug.Log("tutorial19 activated " + Tutorial1);
            Tutorial19.SetActive(true);
            tutList.Add(Tutorial19);
        }


        else if (Input.GetKey(KeyCode.A))
        {
            Debug.Log("tutorial20 activated " + Tutorial1);
            Tutorial20.SetActive(true);
            tutList.Add(Tutorial20);
        }


        else if (Input.GetKey(KeyCode.S))
        {
            Debug.Log("tutorial21 activated " + Tutorial1);
            Tutorial21.SetActive(true);
            tutList.Add(Tutorial21);
        }

        else if (Input.GetKey(KeyCode.D))
        {
            Debug.Log("tutorial22 activated " + Tutorial1);
            Tutorial22.SetActive(true);
            tutList.Add(Tutorial22);
        }

        else if (Input.GetKey(KeyCode.F))
        {
            // F is the last mapped key; any other letter activates nothing.
            Debug.Log("tutorial23 activated " + Tutorial1);
            Tutorial23.SetActive(true);
            tutList.Add(Tutorial23);
        }

        // Runs after the activation chain, so if a mapped key and Escape are pressed together, the
        // overlay is shown and then hidden in the same frame.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("cancel all tutorials");
            // Only hides the overlays; their entries stay in the list.
            foreach (GameObject i in tutList) i.SetActive(false);

        }
    }
}
