using UnityEngine;

/// <summary>
/// The layout of one RectTransform, as it is saved with a pet (serialised with Newtonsoft).
/// </summary>
public class RectTransformSerializable
{
    public Vector2 aMin;
    public Vector2 aMax;
    public Vector2 aPos;
    public Vector2 sDelta;
    public Vector2 pivot;
    public Vector2 offsetMin;
    public Vector2 offsetMax;
    public Vector3 Scale;

    public RectTransformSerializable()
    {
    }

    public RectTransformSerializable(RectTransform rectTransform)
    {
        aMin = rectTransform.anchorMin;
        aMax = rectTransform.anchorMax;
        aPos = rectTransform.anchoredPosition;
        sDelta = rectTransform.sizeDelta;
        pivot = rectTransform.pivot;
        offsetMin = rectTransform.offsetMin;
        offsetMax = rectTransform.offsetMax;
        Scale = rectTransform.localScale;
    }
}
