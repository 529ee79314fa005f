/*
 * Shows frame time and frame rate on screen: Update keeps a smoothed frame time, and OnGUI draws
 * it as text twice, once in a dark blue custom style and once in the default style.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	float deltaTime = 0.0f;

	void Update()
	{
		// Exponential moving average: each frame moves the estimate 10% toward the latest frame
		// time, e.g. 0.020 toward 0.030 gives 0.021.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}

	void OnGUI()
	{
		int w = Screen.width, h = Screen.height;

		GUIStyle style = new GUIStyle();

		Rect rect = new Rect(0, 0, w, h * 2 / 100);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = h * 2 / 100;
		style.normal.textColor = new Color (0.0f, 0.0f, 0.5f, 1.0f);
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
		GUI.Label(rect, text, style);
		GUI.Label (new Rect (0 * Screen.width, 0.01f * Screen.height, 0.1f * Screen.width, 0.1f * Screen.height), text);
	}
}
