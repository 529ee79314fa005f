using UnityEngine.UI;

/// <summary>
/// A UI Graphic that draws nothing: only its raycastTarget counts, to block or let through the pointer.
/// </summary>
public class DrawNothingRaycaster : Graphic
{
}
