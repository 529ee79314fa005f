/*
 * Holds a progress fill image and two text labels; Start does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClicksProgressIndicator : MonoBehaviour
{
    public Image ProgressFill;
    public Text Level;
    public Text ClickCount;

    void Start()
    {

    }
}
