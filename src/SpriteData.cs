using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rects of the pet's sprite sheet by name (the Resources text asset "sprite"): each body part as RectFloat
/// places it, and the two preview pictures at the bottom of the sheet.
/// </summary>
public class SpriteData
{
    public Dictionary<string, Rect> AllRect = new Dictionary<string, Rect>();
}
