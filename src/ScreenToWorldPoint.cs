/*
 * Draws a debug overlay on every GUI event showing the screen size, the pointer position and its
 * world position at the main camera's near clip plane, plus the assigned sprite's bounds.
 */
using UnityEngine;

public class ScreenToWorldPoint : MonoBehaviour {

	public SpriteRenderer spriteRenderer;

	void OnGUI () {
		Vector3 point = new Vector3 ();
		Vector2 fakePoint = new Vector2 ();
		Event currentEvent = Event.current;
		Camera cam = Camera.main;
		fakePoint.x = currentEvent.mousePosition.x;
		// GUI events count y from the top, so it is flipped against pixelHeight into the
		// bottom-origin screen space ScreenToWorldPoint expects.
		fakePoint.y = cam.pixelHeight - currentEvent.mousePosition.y;
		point = cam.ScreenToWorldPoint(new Vector3(fakePoint.x, fakePoint.y, cam.nearClipPlane));
		GUILayout.BeginArea(new Rect(20, 20, 250, 150));
		GUILayout.Label("Screen pixels: " + cam.pixelWidth + ":" + cam.pixelHeight);
		GUILayout.Label("Mouse position: " + fakePoint);
		GUILayout.Label("World position: " + point.ToString("F3"));
		if (spriteRenderer != null) {
			GUILayout.Label ("Sprite center: "+ spriteRenderer.sprite.bounds.center.ToString ("F3"));
			GUILayout.Label ("Sprite min: "+ spriteRenderer.sprite.bounds.min.ToString ("F3"));
			GUILayout.Label ("Sprite max: "+ spriteRenderer.sprite.bounds.max.ToString ("F3"));
		}
		GUILayout.EndArea();
	}
}
