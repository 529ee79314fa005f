/*
 * A table cell that groups three PetRectangleCellView children. ChildList fills its backing list
 * from Child1, Child2 and Child3 on the first read that finds it empty, and CachePetList runs its
 * body only once per instance because of the completion flag.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class PetIconParentView : TableViewCell {
    private bool isInitializationCompleted;

    private List<PetRectangleCellView> childList = new List<PetRectangleCellView>();
    public List<PetRectangleCellView> ChildList {
        get {
            if(childList.Count == 0) {
                Add();
            }
            return childList;
        }
    }

    public PetRectangleCellView Child1;
    public PetRectangleCellView Child2;
    public PetRectangleCellView Child3;
    
    private void Add() {
        childList.Add(Child1);
        childList.Add(Child2);
        childList.Add(Child3);
    }

    public void CachePetList(List<PetInfo_old> petList) {
        // Later calls return at once, even when they pass a different list.
        if (isInitializationCompleted) { return; }
        isInitializationCompleted = true;

        for (int i = 0; i < ChildList.Count; i++) {
        }
    }
}
