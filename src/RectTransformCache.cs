/*
 * Extension methods that copy a whole RectTransform layout (anchors, anchored position, size,
 * pivot, offsets and scale) from a serialized snapshot or from another live RectTransform.
 * SetBabyRectTransform applies a snapshot and then shifts position and scale by fixed amounts
 * chosen by a body part name.
 */
using UnityEngine;
using UnityEngine.UI;

public static class RectTransformCache
{
    public static void SetRectTransform(this RectTransform rectTransform, RectTransformSerializable rectTransformSerializable)
    {
        rectTransform.anchorMin = rectTransformSerializable.aMin;
        rectTransform.anchorMax = rectTransformSerializable.aMax;
        rectTransform.anchoredPosition = rectTransformSerializable.aPos;
        rectTransform.sizeDelta = rectTransformSerializable.sDelta;
        rectTransform.pivot = rectTransformSerializable.pivot;
        // Offsets are written after anchoredPosition and sizeDelta; in Unity both pairs describe
        // the same rectangle, so the offsets decide where the two disagree.
        rectTransform.offsetMin = rectTransformSerializable.offsetMin;
        rectTransform.offsetMax = rectTransformSerializable.offsetMax;
        rectTransform.localScale = rectTransformSerializable.Scale;
    }

    /// <summary>
    /// Copies from a live RectTransform, reading its current values in the same order as the
    /// snapshot overload.
    /// </summary>
    public static void SetRectTransform(this RectTransform rectTransform, RectTransform rectTransformData)
    {
        rectTransform.anchorMin = rectTransformData.anchorMin;
        rectTransform.anchorMax = rectTransformData.anchorMax;
        rectTransform.anchoredPosition = rectTransformData.anchoredPosition;
        rectTransform.sizeDelta = rectTransformData.sizeDelta;
        rectTransform.pivot = rectTransformData.pivot;
        rectTransform.offsetMin = rectTransformData.offsetMin;
        rectTransform.offsetMax = rectTransformData.offsetMax;
        rectTransform.localScale = rectTransformData.localScale;
    }

    /// <summary>
    /// Applies the snapshot as above, then changes only position and scale for the named holder; a
    /// name that matches no branch keeps the snapshot unchanged.
    /// </summary>
    public static void SetBabyRectTransform(this RectTransform rectTransform, RectTransformSerializable rectTransformSerializable, string bodyPart)
    {
        rectTransform.anchorMin = rectTransformSerializable.aMin;
        rectTransform.anchorMax = rectTransformSerializable.aMax;
        rectTransform.anchoredPosition = rectTransformSerializable.aPos;
        rectTransform.sizeDelta = rectTransformSerializable.sDelta;
        rectTransform.pivot = rectTransformSerializable.pivot;
        rectTransform.offsetMin = rectTransformSerializable.offsetMin;
        rectTransform.offsetMax = rectTransformSerializable.offsetMax;
        rectTransform.localScale = rectTransformSerializable.Scale;

        // Reads back the values just set, so each change is relative to the snapshot.
        Vector2 anchoredPos = rectTransform.anchoredPosition;
        Vector3 localScale = rectTransform.localScale;
        if (bodyPart == "TailHolder")
        {
            anchoredPos.x -= 1f;
            anchoredPos.y -= 1.5f;
        }
        else if (bodyPart == "LegLHolder" || bodyPart == "LegRHolder")
        {
            // Legs and arms get the same shift and differ only in horizontal stretch: 1.2 for
            // legs, 1.3 for arms.
            anchoredPos.x -= 2f;
            anchoredPos.y += 0.5f;
            localScale.x *= 1.2f;
        }
        else if (bodyPart == "ArmLHolder" || bodyPart == "ArmRHolder")
        {
            anchoredPos.x -= 2f;
            anchoredPos.y += 0.5f;
            localScale.x *= 1.3f;
        }
        else if (bodyPart == "BodyHolder")
        {
            localScale.y *= 1.3f;
        }
        else if (bodyPart == "HeadHolder")
        {
            // Multiplying the whole vector scales z as well, e.g. (1, 1, 1) becomes (1.1, 1.1,
            // 1.1).
            anchoredPos.x += 1f;
            anchoredPos.y += 2f;
            localScale *= 1.1f;
        }
        else if (bodyPart == "EarLHolder")
        {
            anchoredPos.x -= 1f;
            anchoredPos.y -= 1f;
            localScale *= 1.2f;
        }
        else if (bodyPart == "EarRHolder")
        {
            anchoredPos.x += 1f;
            anchoredPos.y -= 1f;
            localScale *= 1.2f;
        }
        else if (bodyPart == "FaceHolder")
        {
            localScale *= 1.2f;
        }
        else if (bodyPart == "EyeballLHolder")
        {
            // The eyeballs shift unevenly: the left one moves 2.5 left and the right one 2 right,
            // both 1.5 down; e.g. (10, 4) becomes (7.5, 2.5) for the left eye.
            anchoredPos.x -= 2.5f;
            anchoredPos.y -= 1.5f;
            localScale *= 1.6f;
        }
        else if (bodyPart == "EyeballRHolder")
        {
            anchoredPos.x += 2f;
            anchoredPos.y -= 1.5f;
            localScale *= 1.6f;
        }
        else if (bodyPart == "MouthHolder")
        {
            anchoredPos.y -= 1f;
        }

        // Only position and scale are written back; the other snapshot fields stay as copied.
        rectTransform.anchoredPosition = anchoredPos;
        rectTransform.localScale = localScale;
    }
}
