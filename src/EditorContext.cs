using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the pet editor's drawing tools share: the colour in use and the undo and redo steps, each a copy of the
/// sheet's pixels from before (undo) or after (redo) a step.
/// </summary>
public class EditorContext : MonoBehaviour
{
    public Color currentColor = Color.white;
    public Color selectedColor = Color.white;
    public List<Color[]> undos = new List<Color[]>();
    public List<Color[]> redos = new List<Color[]>();
}
