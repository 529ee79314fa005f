using System.Collections.Generic;
using UnityEngine;

public static class Tools
{
    /// <summary>The direct children of a transform.</summary>
    public static List<Transform> GetChilds(Transform parent)
    {
        var childs = new List<Transform>();
        foreach (Transform child in parent)
        {
            childs.Add(child);
        }
        return childs;
    }

    /// <summary>Every transform below this one, children before their own children.</summary>
    public static IEnumerable<Transform> GetChildsRecursively(this Transform parent)
    {
        foreach (Transform child in GetChilds(parent))
        {
            yield return child;
            foreach (Transform grandchild in child.GetChildsRecursively())
            {
                yield return grandchild;
            }
        }
    }
}
