/*
 * Keeps the active list at a fixed size and updates the two count labels. After every pointer
 * release, an active list with five or more children moves its last real child to the front of the
 * stored list. Then, after 0.1 seconds, it writes "ACTIVE PETZ n/3" and "STORED PETZ m/slots",
 * with a stored count over the limit shown in red.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReorderableListExtend : MonoBehaviour
{
    public GameObject ListContentHolder, OtherListHolder;
    public Text activePetzCount;
    public Text storedPetzCount;

    private void Start()
    {
        StartCoroutine(countAfterWait(0.1f));
    }

    private void CountChilds()
    {
        // Holds the last child's index, so "> 3" means at least five children.
        int childs = ListContentHolder.transform.childCount - 1;
        if (childs > 3)
        {
            // A trailing "Fake" child is skipped. With 5 children ending in "Fake", index 3 is
            // moved, which leaves 4 children and 3 counted pets.
            if (ListContentHolder.transform.GetChild(childs).name == "Fake")
            {
                childs--;
            }
            Transform childTransform = ListContentHolder.transform.GetChild(childs);
            // Changing the parent moves the entry to the stored list, and SetAsFirstSibling puts
            // it at the top.
            childTransform.parent = OtherListHolder.transform;
            childTransform.SetAsFirstSibling();
            Debug.Log("should have moved child " + childs);
        }
        // Counting waits 0.1 seconds after each move, as it does in Start.
        StartCoroutine(countAfterWait(0.1f));
    }

    private IEnumerator countAfterWait(float time)
    {
        yield return new WaitForSeconds(time);
        int childs = ListContentHolder.transform.childCount;
        if (childs > 0 && ListContentHolder.transform.GetChild(childs - 1).name == "Fake")
        {
            childs--;
        }
        int storedChilds = OtherListHolder.transform.childCount;
        // Fewer than 6 slots are raised to 6, the same floor that PetzCollectionHelper uses.
        int totalSlots = DBUserMgr.Instance.PetSlots;
        if (totalSlots < 6)
        {
            totalSlots = 6;
        }
        // A trailing "Fake" entry is not a pet and is not counted.
        activePetzCount.text = "ACTIVE PETZ " + childs + "/3";
        if (storedChilds > totalSlots)
        {
            storedPetzCount.text = "STORED PETZ <color=#FF0000FF>" + storedChilds + "</color>/" + totalSlots;
        }
        else
        {
            storedPetzCount.text = "STORED PETZ " + storedChilds + "/" + totalSlots;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            CountChilds();
        }
    }
}
