/*
 * Renders the attached camera once into an off-screen texture of resWidth by resHeight and shows
 * the result as a sprite on img. TakeHiResShot only sets a flag. The next LateUpdate takes the
 * shot and then disables the camera, so one request gives one image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenshotNow : MonoBehaviour {

	public int resWidth = 256; 
	public int resHeight = 256;
	private bool takeHiResShot = false;

	private Camera _cam;
	private Texture2D _screenShot;
	public Image img;

	void Start () {
		// Needs a Camera on the same GameObject; _cam stays null without one.
		_cam = GetComponent<Camera>();
	}

	public void TakeHiResShot(){
		Debug.Log("ScreenshotNow::take pic now!");
		takeHiResShot = true;
	}

	void LateUpdate()
	{
		if (takeHiResShot)
		{
			takeHiResShot = false;

			RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
			_cam.targetTexture = rt;
			_cam.Render();

			// ReadPixels copies from the active render target, so rt has to be made active before
			// the read.
			RenderTexture.active = rt;
			_screenShot = new Texture2D(resWidth, resHeight, TextureFormat.ARGB32, false);
			_screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
			_screenShot.filterMode = FilterMode.Point;
			// Apply uploads the read pixels to the GPU, and the sprite needs that before it can
			// show them.
			_screenShot.Apply();

			// A pivot of (0,0) puts the sprite's origin at its bottom-left corner.
			Sprite s = Sprite.Create(_screenShot, new Rect(0,0,resWidth, resHeight), new Vector2(0,0));
			img.sprite = s;

			// The camera and the active target are pointed away from rt before it is destroyed.
			_cam.targetTexture = null;
			RenderTexture.active = null;
			Destroy(rt);
			_cam.enabled = false;
		}
	}
}
