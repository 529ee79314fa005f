using UnityEngine;

/// <summary>
/// The UI's shared colours (the asset Resources/ColorScriptableObj).
/// </summary>
public class ColorScriptableObj : SingletonScriptableObject<ColorScriptableObj>
{
    public Color ButtonEnableColor;
    public Color ButtonDisableColor;
}
