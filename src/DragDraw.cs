using UnityEngine;

/// <summary>
/// The pet editor's pan and draw switch: while panPause is set the pointer pans instead of drawing; dragObject
/// carries the raycaster that blocks drawing during a two-finger gesture.
/// </summary>
public class DragDraw : MonoBehaviour
{
    public bool panPause;
    public GameObject dragObject;
}
