/*
 * Turns pointer input over one body-part image into pencil, brush, bucket-fill or colour-picker
 * edits, addressed in the pixel rectangle that RectFloat.GetBodyRect gives for the part.
 * StartDetectDraw begins a press, and DoDrawing then re-runs itself one frame later through
 * KeepDrawing for as long as the button stays held. Pencil points pass through SetEditableArea,
 * UpdateDrawPoint and plotLine down to setPixel, bucket edits through SetFillArea, and picker
 * samples through getColor. Recording, zoom level, tool flags and the current colour live on the
 * shared EditPetViewController, and wait4Zoom undoes an edit if the zoom level rose above 1
 * shortly after it was made.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PencilTool : MonoBehaviour {

	public EditorContext editorContext;
	/// <summary>
	/// Image whose name selects the RectFloat rectangle, the label shown and the eyelid mirroring;
	/// it must carry an Image component.
	/// </summary>
	public GameObject BodyPart;

	public AudioClip sfxPencil;

	public EditPetViewController masterToolHelper;
	/// <summary>
	/// Copied from masterToolHelper in Start, so no drawing can run before Start.
	/// </summary>
	private ToolHelper toolHelper;

	/// <summary>
	/// True while a pencil stroke is under way; when false, SetEditableArea starts a new stroke
	/// with no previous point.
	/// </summary>
	private bool touching;

	/// <summary>
	/// Set when setPixel paints and checked for the pencil sound; StartDetectDraw clears it on
	/// every held frame.
	/// </summary>
	private bool dirty;
	/// <summary>
	/// Stops overlapping wait4Zoom checks; cleared when the pending check finishes.
	/// </summary>
	private bool checkingUndoFill;
	/// <summary>
	/// Lets the press-point action run at most once per press while the pointer has not moved.
	/// </summary>
	private bool didDraw;
	/// <summary>
	/// Last screen pointer position; any change means the pointer moved and another edit is due.
	/// </summary>
	private Vector3 oldPos;
	/// <summary>
	/// Set by isOutsideBody to halt drawing until StartDetectDraw clears it again.
	/// </summary>
	private bool outsideBody;
	/// <summary>
	/// Previous stroke point in rectangle pixels; (0,0) means there is none yet.
	/// </summary>
	private Vector2 oldPoint;
	private Animator anim;
	private AnimatorClipInfo[] animClip;

	/// <summary>
	/// The Animator is found on this object or a parent.
	/// </summary>
	void Start(){
		toolHelper = masterToolHelper.toolHelper;
		anim = gameObject.GetComponentInParent<Animator> ();
	}

	/// <summary>
	/// Polls the Animator's layer 0 once per frame until it reports a clip with a name, then runs
	/// the callback once.
	/// </summary>
	IEnumerator wait4clip(System.Action callback){
		animClip = anim.GetCurrentAnimatorClipInfo (0);
		while(((animClip == null) || animClip.Length == 0 || animClip[0].clip == null
			|| animClip[0].clip.name == null)){
			yield return null;
			animClip = anim.GetCurrentAnimatorClipInfo (0);
		}
		callback ();
	}

	/// <summary>
	/// Acts only when no recording is under way: cross-fades to the idle state over 0.25 seconds,
	/// sets the zoom level to 0 and clears the part label.
	/// </summary>
	public void onZoomOut(){
		if (!masterToolHelper.startRecord) {
			string crossFadeState = "idle";
			anim.CrossFade (crossFadeState, 0.25f);
			masterToolHelper.isZoomed = 0;
			masterToolHelper.SetBodyText (string.Empty);
		}
	}

	/// <summary>
	/// Two or more touches are ignored. The first frame of a press resets didDraw and stores the
	/// pointer; while the button is held it starts recording once, unless the picker is active, and
	/// hands off to DoDrawing.
	/// </summary>
	public void StartDetectDraw(){
		if (Input.touchCount >= 2) {
			return;
		}

		if (Input.GetMouseButtonDown (0) && !masterToolHelper.dragDraw.panPause) {
			didDraw = false;
			oldPos = Input.mousePosition;
		}

		if (Input.GetMouseButton(0) && !masterToolHelper.dragDraw.panPause) {
			// The shared startRecord flag makes this happen once per session, and the picker never
			// starts one.
			if (!masterToolHelper.startRecord && !masterToolHelper.isDropper) {
				masterToolHelper.startRecord = true;
				masterToolHelper.toolHelper.startRecord ();
			}
			outsideBody = false;
			dirty = false;
			DoDrawing ();
		}
	}

	/// <summary>
	/// Waits one frame and runs DoDrawing again, which is how drawing continues across frames.
	/// </summary>
	private IEnumerator KeepDrawing(float time2wait){
		yield return null;
		DoDrawing ();
	}

	/// <summary>
	/// Each held call updates the label, does a one-time action at the press point, edits again if
	/// the pointer moved and queues itself for the next frame. The first call that finds the button
	/// up runs the release handling or ends the stroke, which stops the loop.
	/// </summary>
	private void DoDrawing(){

		if (Input.touchCount >= 2) {
			return;
		}

		var mouseDown = Input.GetMouseButton (0);
		if (mouseDown && !outsideBody && !masterToolHelper.dragDraw.panPause) {

			// The eight eye part names all read EYES, the six ear, arm and leg names become words
			// such as LEFT EAR, and any other name shows upper-cased, for example head as HEAD.
			string tempBodyText = BodyPart.name.ToUpper ();
			if(tempBodyText == "EYER" || tempBodyText == "EYEL" || tempBodyText == "EYELIDR" || tempBodyText == "EYELIDL" ||
				tempBodyText == "EYEBLINKR" || tempBodyText == "EYEBLINKL" ||
				tempBodyText == "EYECLOSER" || tempBodyText == "EYECLOSEL")
			{tempBodyText = "EYES";}
			else if(tempBodyText == "EARR"){tempBodyText = "RIGHT EAR";}
			else if(tempBodyText == "EARL"){tempBodyText = "LEFT EAR";}
			else if(tempBodyText == "ARMR"){tempBodyText = "RIGHT ARM";}
			else if(tempBodyText == "ARML"){tempBodyText = "LEFT ARM";}
			else if(tempBodyText == "LEGR"){tempBodyText = "RIGHT LEG";}
			else if(tempBodyText == "LEGL"){tempBodyText = "LEFT LEG";}

			if(masterToolHelper.bodyText.text != tempBodyText){masterToolHelper.SetBodyText (tempBodyText);}

			// The first held frame with the pointer still at the press point acts once there;
			// bucket presses skip this and fill on movement or release instead.
			if (!masterToolHelper.isBucket && Input.mousePosition == oldPos && !didDraw) {
				didDraw = true;
				// A zoom check is started only below zoom level 2 and outside picker mode,
				// capturing the undo count so a quick zoom-in can revert this dot.
				if (!checkingUndoFill && !masterToolHelper.isDropper && masterToolHelper.isZoomed < 2) {
					checkingUndoFill = true;
					StartCoroutine (wait4Zoom (0.35f, masterToolHelper.GOEditorContext.undos.Count));
				}
				Debug.Log ("start detect draw on new body part");
				if (masterToolHelper.isDropper) {
					RectFloat rect = RectFloat.GetBodyRect (BodyPart.name);
					getColor (BodyPart.GetComponent<Image> (), rect);
				}
				else {
					RectFloat rect = RectFloat.GetBodyRect (BodyPart.name);
					SetEditableArea (BodyPart.GetComponent<Image> (), rect);
				}
			}

			// After movement the picker samples again, the bucket fills, flagged as zoomed from
			// level 1 upward, and the pencil extends the stroke.
			if (Input.mousePosition != oldPos) {
				oldPos = Input.mousePosition;
				if (masterToolHelper.isDropper) {
					RectFloat rect = RectFloat.GetBodyRect (BodyPart.name);
					getColor (BodyPart.GetComponent<Image> (), rect);
				}
				else if (masterToolHelper.isBucket) {
					if (masterToolHelper.isZoomed < 1) {
						if (!checkingUndoFill) {
							checkingUndoFill = true;
							StartCoroutine (wait4Zoom (0.35f, masterToolHelper.GOEditorContext.undos.Count));
						}
						RectFloat rect = RectFloat.GetBodyRect (BodyPart.name);
						SetFillArea (BodyPart.GetComponent<Image> (), rect, false);
					} else {
						RectFloat rect = RectFloat.GetBodyRect (BodyPart.name);
						SetFillArea (BodyPart.GetComponent<Image> (), rect, true);
					}
				}
				else {
					RectFloat rect = RectFloat.GetBodyRect (BodyPart.name);
					SetEditableArea (BodyPart.GetComponent<Image> (), rect);
				}
			}

			StartCoroutine (KeepDrawing (0.01f));
		} else if (Input.GetMouseButtonUp (0) && masterToolHelper.bodyText.text != string.Empty && !masterToolHelper.dragDraw.panPause) {
			Debug.Log ("onclickup called");
			// Runs only if the label was set, so the press reached a part, and panning is not
			// paused.
			onClickUp ();
			touching = false;
		}
		else {
			// Any other frame without a held press ends the pencil stroke.
			touching = false;
		}
	}

	/// <summary>
	/// The bucket fills at the release point with the same zoom rule as during movement; the other
	/// tools do nothing here.
	/// </summary>
	private void onClickUp(){
		if (masterToolHelper.isBucket) {
			if (masterToolHelper.isZoomed < 1) {
				if (!checkingUndoFill) {
					checkingUndoFill = true;
					StartCoroutine (wait4Zoom (0.35f, masterToolHelper.GOEditorContext.undos.Count));
				}
				RectFloat rect = RectFloat.GetBodyRect (BodyPart.name);
				SetFillArea (BodyPart.GetComponent<Image> (), rect, false);
			} else {
				RectFloat rect = RectFloat.GetBodyRect (BodyPart.name);
				SetFillArea (BodyPart.GetComponent<Image> (), rect, true);
			}
		}
	}

	/// <summary>
	/// After timer seconds it clears the guard and compares undo counts: if the zoom level is now
	/// above 1 and an entry was added since the capture, the latest one is undone. A press at zoom
	/// 0 with 5 undos that shows 6 undos at zoom 2 after 0.35 s is reverted.
	/// </summary>
	private IEnumerator wait4Zoom (float timer, int undos) {
		yield return new WaitForSeconds (timer);
		Debug.Log ("editorContext.undos.Count " + masterToolHelper.GOEditorContext.undos.Count +
			", sent undos " + undos);
		checkingUndoFill = false;
		if (masterToolHelper.isZoomed > 1 && masterToolHelper.GOEditorContext.undos.Count > undos) {
			Debug.Log ("undo the last bucket because zoomed in fast");
			masterToolHelper.toolHelper.undo ();
		}
	}

	/// <summary>
	/// Called when the pointer leaves the part; it halts DoDrawing's held branch and ends the
	/// stroke, so the next stroke draws no line back to the old point.
	/// </summary>
	public void isOutsideBody(){
		outsideBody = true;
		touching = false;
		dirty = false;
	}

	///draw bucket
	private void SetFillArea(Image body, RectFloat area, bool isZoomed){
		// Fills from the pointer's pixel, with matching fills in the linked eyelid frames, all
		// between one startRecord and stopRecord.
		Vector2 point;
		RectTransformUtility.ScreenPointToLocalPointInRectangle (body.GetComponent<RectTransform> (), 
			new Vector2 (Input.mousePosition.x, Input.mousePosition.y), null, out point);
		// The local point is relative to the image pivot; it is shifted by the pivot share of bodW
		// and bodH and by bodX and bodY, then truncated. For head (2, 422, 66, 60) with a centred
		// pivot and local point (-3, 10): x = 2 + 33 - 3 = 32, y = 422 + 30 + 10 = 462.
		int x = (int)(area.bodX + area.bodW * body.rectTransform.pivot.x + point.x);
		int y = (int)(area.bodY + area.bodH * body.rectTransform.pivot.y + point.y);

		toolHelper.startRecord();
		toolHelper.smartFill (x, y, masterToolHelper.GOEditorContext.currentColor,isZoomed,
			masterToolHelper.shadowOff, (int)area.bodX, (int)area.bodY, (int)area.bodW, (int)area.bodH);

		Debug.Log ("body.name " + body.name + ", area.name " + area.ToString());
		// The RectFloat table puts the lid, blink and close frames of a side 42 pixels apart
		// (eyelidL 70, eyeblinkL 112, eyecloseL 154), so a lid adds 42 and 84, a blink subtracts
		// 42 and adds 42, and a close subtracts 42 and 84.
		if (body.name == "eyelidL" || body.name == "eyelidR") {
			Debug.Log ("fill x" + (x + 42) + ", y" + y);
			toolHelper.smartFill (x + 42, y, masterToolHelper.GOEditorContext.currentColor, isZoomed,
				masterToolHelper.shadowOff, (int)area.bodX  + 42, (int)area.bodY, (int)area.bodW, (int)area.bodH);
			toolHelper.smartFill (x + 84, y, masterToolHelper.GOEditorContext.currentColor, isZoomed,
				masterToolHelper.shadowOff, (int)area.bodX  + 84, (int)area.bodY, (int)area.bodW, (int)area.bodH);
		}

		else if (body.name == "eyeblinkL" || body.name == "eyeblinkR") {
			toolHelper.smartFill (x - 42, y, masterToolHelper.GOEditorContext.currentColor, isZoomed,
				masterToolHelper.shadowOff, (int)area.bodX  - 42, (int)area.bodY, (int)area.bodW, (int)area.bodH);
			toolHelper.smartFill (x + 42, y, masterToolHelper.GOEditorContext.currentColor, isZoomed,
				masterToolHelper.shadowOff, (int)area.bodX + 42, (int)area.bodY, (int)area.bodW, (int)area.bodH);
		}

		else if (body.name == "eyecloseL" || body.name == "eyecloseR") {
			toolHelper.smartFill (x - 42, y, masterToolHelper.GOEditorContext.currentColor, isZoomed,
				masterToolHelper.shadowOff, (int)area.bodX - 42, (int)area.bodY, (int)area.bodW, (int)area.bodH);
			toolHelper.smartFill (x - 84, y, masterToolHelper.GOEditorContext.currentColor, isZoomed,
				masterToolHelper.shadowOff, (int)area.bodX - 84, (int)area.bodY, (int)area.bodW, (int)area.bodH);
		}

		toolHelper.stopRecord();
		masterToolHelper.updateUndo();

		// The bucket sound plays only when the AudioManager instance has an AudioSource.
		if (AudioManager.Instance.GetComponent<AudioSource> () != null)
			AudioManager.Instance.GetComponent<AudioSource> ().PlayOneShot (masterToolHelper.sfxBucket, 1f);
	}

	/// <summary>
	/// Maps the pointer as SetFillArea does and makes the colour found there the selected colour
	/// through the colour button's Image.
	/// </summary>
	private void getColor(Image body, RectFloat area){
		Vector2 point;
		RectTransformUtility.ScreenPointToLocalPointInRectangle (body.GetComponent<RectTransform> (), 
			new Vector2 (Input.mousePosition.x, Input.mousePosition.y), null, out point);
		float x = area.bodX + area.bodW * body.rectTransform.pivot.x + point.x;
		float y = area.bodY + area.bodH * body.rectTransform.pivot.y + point.y;

		// Points past the right or top edge of the rectangle, or taken after the pointer left the
		// part, are ignored.
		if (x <= area.bodX + area.bodW && y <= area.bodY + area.bodH && !outsideBody) {
			masterToolHelper.colorButton.GetComponent<Image> ().color = toolHelper.dropperColor ((int)x, (int)y);
			masterToolHelper.changeSelectedColor (masterToolHelper.colorButton.GetComponent<Image> ());
		}
	}

	/// <summary>
	/// Adds one pencil point to the current stroke, using the same mapping and edge rule as
	/// getColor.
	/// </summary>
	private void SetEditableArea(Image body, RectFloat area){
		Vector2 point;
		RectTransformUtility.ScreenPointToLocalPointInRectangle (body.GetComponent<RectTransform> (), 
			new Vector2 (Input.mousePosition.x, Input.mousePosition.y), null, out point);
		float x = area.bodX + area.bodW * body.rectTransform.pivot.x + point.x;
		float y = area.bodY + area.bodH * body.rectTransform.pivot.y + point.y;

		if (x <= area.bodX + area.bodW && y <= area.bodY + area.bodH && !outsideBody) {
			// A new stroke clears dirty and forgets the previous point.
			if (!touching) {
				touching = true;
				dirty = false;
				oldPoint = new Vector2 (0, 0);
			}

			// Since (0,0) means no previous point, the first segment runs from a point to itself,
			// for example (32, 462) to (32, 462); a real previous point at exactly (0,0) is
			// treated the same way.
			if(oldPoint == new Vector2(0,0)) {
				oldPoint = new Vector2(x, y);
			}
			Vector2 newPoint = new Vector2 (x, y);
			UpdateDrawPoint(newPoint);
		}
	}

	/// <summary>
	/// Draws from the stored point to the new one, then stores the new one, so consecutive calls
	/// form one connected stroke.
	/// </summary>
	public void UpdateDrawPoint(Vector2 newPoint){
		plotLine (newPoint, oldPoint);
		oldPoint = newPoint;
	}

	///elementary tool
	public void plotLine(Vector2 newPoint, Vector2 oldPoint)
	{
		// Coordinates are truncated to whole pixels; this oldPoint parameter hides the field of
		// the same name.
		int x0 = (int)oldPoint.x, y0 = (int)oldPoint.y;
		int x1 = (int)newPoint.x, y1 = (int)newPoint.y;

		//Bresenham
		int dx = Mathf.Abs(x1-x0);
		int sx = x0 < x1 ? 1 : -1;
		int dy = -Mathf.Abs(y1-y0);
		int sy = y0 < y1 ? 1 : -1;
		// Integer Bresenham for every direction: dy stays negative, err holds the error term, and
		// each step moves in x, in y or both. From (0,0) to (3,1): dx 3, dy -1, err 2, giving
		// (0,0), (1,0), (2,1), (3,1), both ends included.
		int err = dx+dy;

		while (true) {
			setPixel (x0, y0);
			if (x0 == x1 && y0 == y1) 
				break;
			int e2 = 2 * err;
			if (e2 >= dy) {
				err += dy; x0 += sx;
			}
			if (e2 <= dx) { 
				err += dx; y0 += sy;
			}
		}
	}

	/// <summary>
	/// Repeats a painted pixel in the other two eyelid frames of the same side, with the same 42
	/// and 84 offsets as SetFillArea; other parts get nothing extra.
	/// </summary>
	void pencilFillExtra(int x, int y, Color color){
		if (BodyPart.name == "eyelidL" || BodyPart.name == "eyelidR"){
			toolHelper.pencilFill(x + 42, y, color, masterToolHelper.shadowOff);
			toolHelper.pencilFill(x + 84, y, color, masterToolHelper.shadowOff);
		}

		else if (BodyPart.name == "eyeblinkL" || BodyPart.name == "eyeblinkR") {
			toolHelper.pencilFill(x - 42, y, color, masterToolHelper.shadowOff);
			toolHelper.pencilFill(x + 42, y, color, masterToolHelper.shadowOff);
		}

		else if (BodyPart.name == "eyecloseL" || BodyPart.name == "eyecloseR") {
			toolHelper.pencilFill(x - 42, y, color, masterToolHelper.shadowOff);
			toolHelper.pencilFill(x - 84, y, color, masterToolHelper.shadowOff);
		}
	}

	/// <summary>
	/// The eyeball part is never painted. Only when the centre pixel is painted does it mark the
	/// stroke dirty, mirror the pixel and add brush pixels.
	/// </summary>
	public void setPixel(int x, int y){
		Color color = masterToolHelper.GOEditorContext.currentColor;
		if (BodyPart.name != "eyeball" &&
			toolHelper.pencilFill (x, y, color, masterToolHelper.shadowOff)) {
			dirty = true;
			pencilFillExtra (x, y, color);

			// Brush mode adds 20 pixels, the 8 neighbours and then 12 at distance two, a 5 by 5
			// block minus its corners; each is mirrored only if pencilFill reports it painted.
			if (masterToolHelper.isBrush) {
				var tempX = x + 1;
				var tempY = y;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x + 1;
				tempY = y - 1;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x;
				tempY = y - 1;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x - 1;
				tempY = y - 1;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x - 1;
				tempY = y;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x - 1;
				tempY = y + 1;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x;
				tempY = y + 1;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x + 1;
				tempY = y + 1;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x + 2;
				tempY = y + 1;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x + 2;
				tempY = y;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x + 2;
				tempY = y - 1;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x + 1;
				tempY = y - 2;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x;
				tempY = y - 2;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x - 1;
				tempY = y - 2;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x - 2;
				tempY = y - 1;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x - 2;
				tempY = y;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x - 2;
				tempY = y + 1;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x - 1;
				tempY = y + 2;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x;
				tempY = y + 2;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}

				tempX = x + 1;
				tempY = y + 2;
				if (toolHelper.pencilFill (tempX, tempY, color, masterToolHelper.shadowOff)) {
					pencilFillExtra (tempX, tempY, color);
				}
			}

			// Because dirty was just set, the pencil sound plays at 0.8 volume for every painted
			// centre pixel whenever the AudioManager has an AudioSource.
			if (dirty && AudioManager.Instance.GetComponent<AudioSource> () != null) {
				AudioManager.Instance.GetComponent<AudioSource> ().PlayOneShot (sfxPencil, 0.8f);
			}
		}
	}
}
