/*
 * Holds inspector-assigned controls for a test view: a load button with start and end index
 * fields, and a rebuild button.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TestLab : ViewController
{
    [Header("LoadAll")]
    public Button GetButton;

    public InputField GetStartIndex;
    public InputField GetEndIndex;

    [Header("Rebuild")]
    public Button ButtonRebuild;

    private System.Text.StringBuilder DebugString;
}
