using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Created, because we need to allow user to custom their pet's shape.
/// But since the shape summon and restore will also affect Absolute position, which is hard to fix.
/// The main idea is that for any "pet profile" drawn through computer(Not Screen shot selected)
/// we should fixed it's shape, so they can apply to any canvas with diffrent size and resolution.
/// 
/// By seperated the actual size, space, and position-holder,
/// we can easily handle the special "pet profile" we need. 
/// If in the future there's any other special "pet profile" required,
/// jsut create a diffrent version of this and be able to apply.
/// </summary>
public class PetShapeController : MonoBehaviour
{
    /// <summary>
    /// First read builds the name map from AllHolder without restoring any layout.
    /// </summary>
    public Dictionary<string, RectTransform> Holder4Shape {
        get {
            if (_holder4Shape == null) {
                _holder4Shape = new Dictionary<string, RectTransform>();
                SetShape();
            }
            return _holder4Shape;
        }
    }

    Dictionary<string, RectTransform> _holder4Shape;
    [SerializeField] List<RectTransform> AllHolder = new List<RectTransform>();
    
    /// <summary>
    /// For each holder, data2Restore wins over rectTransforms2Restore when both have its name; a
    /// name in neither keeps its current layout.
    /// </summary>
    public void SetShape(Dictionary<string, RectTransformSerializable> data2Restore = null, Dictionary<string, RectTransform> rectTransforms2Restore = null) {
        if(_holder4Shape == null) {
            _holder4Shape = new Dictionary<string, RectTransform>();
        }
        
        for (int i = 0; i < AllHolder.Count; i++) {
            // Keys are GameObject names, so two holders with the same name keep only the first in
            // the map.
            string theName = AllHolder[i].gameObject.name;
            RectTransform theRT = AllHolder[i];

            if (data2Restore != null && data2Restore.ContainsKey(theName)) {
                RectTransformCache.SetRectTransform(theRT, data2Restore[theName]);
            }
            else if (rectTransforms2Restore != null && rectTransforms2Restore.ContainsKey(theName)) {
                RectTransformCache.SetRectTransform(theRT, rectTransforms2Restore[theName]);
            }
            if (!_holder4Shape.ContainsKey(theName)) {
                _holder4Shape.Add(theName, theRT);
            }
        }
    }
}
