/*
 * Turns mouse presses into pet interactions: tapping, brushing, picking up and dragging objects,
 * throwing them on release, panning the camera and calling all pets with a background double
 * click. Update runs the interaction state in a fixed order each frame through isTouching,
 * checkPickPet, isBrushing and isHolding, while coroutines close short timing windows (0.15 s to
 * decide tap versus brush, 0.2 s for a double click) and sample the cursor every 0.06 s for throw
 * speed. Objects and pets learn of these events through SendMessage and PetAI calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class InputManager : MonoBehaviour {

	/// <summary>
	/// World point where a pet was first hit; moving the cursor more than 0.2 units from it turns
	/// the press into a pickup.
	/// </summary>
	Vector3 originPoint = Vector3.zero;
	bool isTouching = false;
	bool isHolding = false;
	bool isBrushing = false;
	/// <summary>
	/// True during the 0.15 s window after pressing on a pet, while the press can still become a
	/// tap, a pickup or a brush.
	/// </summary>
	bool checkPickPet = false;
	bool doubleClicked = false;
	GameObject pickedGameObject;
	public TakeGifShot takeGifShot;
	public ParticleSystem tapSparkle;
	/// <summary>
	/// Background clicks in the last 0.2 s; a new press while it is 1 counts as a double click.
	/// </summary>
	int clickCount;

	Vector3 mouseDelta = Vector3.zero;
	/// <summary>
	/// Cursor sample at most about 0.06 s old while holding, used for throw velocity; Vector3.zero
	/// marks that no sampling loop runs.
	/// </summary>
	Vector3 lastMousePosition = Vector3.zero;

	// SFX
	AudioClip sfxCallOver;

	void Start ()
	{
		sfxCallOver = Resources.Load<AudioClip>("Sound/comeheresfx");
	}

	void Update () {
		// Runs before the press handling further down, so it sees the count left by an earlier
		// background click before this press can raise it.
		if (!isTouching && Input.GetMouseButtonDown (0)) {
			if (clickCount == 1) {
                doubleClicked = true;
				doDoubleClick ();
			}
		}

		//check drop down
		if (checkPickPet) {
			if (Input.GetMouseButton (0)) {
				RaycastHit hit = new RaycastHit ();
				var ray = Camera.main.ScreenPointToRay (Input.mousePosition);

				// A drag of over 0.2 world units while the tap window is open and the button is
				// down ends the window and picks the pet up.
				if (Physics.Raycast (ray, out hit, 100.0f, 1 << LayerMask.NameToLayer ("Default"))) {
					if (Vector3.Distance (hit.point, originPoint) > 0.2f) {
						checkPickPet = false;
						doPickup (pickedGameObject);
					}
				}
			}
		}

		//control tools
		if (!isTouching && Input.GetMouseButtonDown (0)) {
			// Blocks further press handling until the button is released.
			isTouching = true;
			RaycastHit hit = new RaycastHit ();
			var ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			if (Physics.Raycast (ray, out hit, 100.0f, 1 << LayerMask.NameToLayer ("Default"))) {
				lastMousePosition = Input.mousePosition;
				StartCoroutine (updateLastMousePos (0.06f));

				// Pets enter the tap window, while other objects with a rigidbody are picked up at
				// once; a hit without a rigidbody clears isTouching so the next press is handled
				// again.
				if (hit.rigidbody != null) {
					if (hit.collider.gameObject.tag == "Petz") {
						pickedGameObject = hit.collider.gameObject;
						originPoint = hit.point;
						if (takeGifShot != null) {
							takeGifShot.pet2follow = pickedGameObject;
						}
						checkPet ();
					} else {
						pickedGameObject = hit.collider.gameObject;
						doPickup (pickedGameObject);
					}
				} else {
					isTouching = false;
				}

			} else if (Physics.Raycast (ray, out hit, 100.0f, 1 << LayerMask.NameToLayer ("Water"))) {
			} else if (Physics.Raycast (ray, out hit, 100.0f, 1 << LayerMask.NameToLayer ("LayerBG"))) {
				// A background press pans, sparkles and counts toward a double click; TickDown
				// clears the count after 0.2 s.
				doPan ();
				emptyPick ();
				clickCount++;
				StartCoroutine (TickDown (0.2f));
			}
		} 



		//Control the tools
		if (isTouching && Input.GetMouseButtonUp (0)) {
			// Release inside the tap window counts as a tap; release after the window turned the
			// press into brushing stops it.
			if (checkPickPet) {
				checkPickPet = false;
				pickedGameObject.SendMessage ("tapPet", SendMessageOptions.DontRequireReceiver);
			} else if (isBrushing) {
				isBrushing = false;
				pickedGameObject.SendMessage ("stopBrushPet", SendMessageOptions.DontRequireReceiver);
			}
			isTouching = false;
		}

		if (isHolding && Input.GetMouseButton (0)) {
			if (pickedGameObject != null ) {
				RaycastHit hit = new RaycastHit ();
				var ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				if (Physics.Raycast (ray, out hit, 100.0f, 1 << LayerMask.NameToLayer ("LayerBG"))) {
					Vector3 worldCursor = hit.point;
					// Hits with z below 11 keep their depth less 0.4 at height 1.5; farther hits
					// turn depth into height with depth fixed at 9, e.g. z 13 gives y 5.1 and z 9,
					// before clamping.
					if (worldCursor.z < 11f) {
						worldCursor.z -= 0.4f;
						worldCursor.y = 1.5f;
					} else if (worldCursor.z >= 11f) {
						worldCursor.y = worldCursor.z - 7.9f;
						worldCursor.z = 9f;
					}
					worldCursor.x = Mathf.Clamp (worldCursor.x, -12f, 12f);
					worldCursor.y = Mathf.Clamp (worldCursor.y, 0.5f, 9f);
					worldCursor.z = Mathf.Clamp (worldCursor.z, 0.5f, 11f);
					pickedGameObject.transform.localPosition = worldCursor;
				}

				//if the first pet is not on viewpoint to the left, keep going until reach the left most
				if (Camera.main.WorldToViewportPoint (pickedGameObject.transform.position).x < 0.18f) {
					Vector3 camPos = Camera.main.transform.localPosition;
					camPos.x -= (0.2f - Camera.main.WorldToViewportPoint (pickedGameObject.transform.position).x);
					camPos.x = Mathf.Clamp (camPos.x, -gameObject.GetComponent<PanCamera> ().clampEdge, gameObject.GetComponent<PanCamera> ().clampEdge);
					transform.localPosition = camPos;
				} else if (Camera.main.WorldToViewportPoint (pickedGameObject.transform.position).x > 0.82f) {//if the first pet is not on viewpoint to the right, keep going until reach the right most
					Vector3 camPos = Camera.main.transform.localPosition;
					camPos.x += (Camera.main.WorldToViewportPoint (pickedGameObject.transform.position).x - 0.8f);
					camPos.x = Mathf.Clamp (camPos.x, -gameObject.GetComponent<PanCamera> ().clampEdge, gameObject.GetComponent<PanCamera> ().clampEdge);
					transform.localPosition = camPos;
				}
			}


		} else if (isHolding && !Input.GetMouseButton (0)) {
			// Throw speed comes from the cursor movement since the last sample; zeroing the sample
			// marks sampling as stopped.
			mouseDelta = Input.mousePosition - lastMousePosition;
			lastMousePosition = Vector3.zero;
			isHolding = false;
			doDrop ();
		}
	}

	/// <summary>
	/// Shows the tap sparkle at the cursor ray's origin and switches it off after 0.15 s.
	/// </summary>
	void emptyPick(){
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		tapSparkle.gameObject.transform.localPosition = ray.origin;
		var em = tapSparkle.emission;
		em.enabled = true;
		StartCoroutine (stopSparkle (0.15f));
	}

	/// <summary>
	/// If a double click happened meanwhile, the flag is cleared and the sparkle kept on for
	/// another 0.15 s instead of being switched off.
	/// </summary>
	IEnumerator stopSparkle(float time2wait) {
		yield return new WaitForSeconds(time2wait);
		if (doubleClicked) {
			doubleClicked = false;
			StartCoroutine (stopSparkle (0.15f));
		} else {
			var em = tapSparkle.emission;
			em.enabled = false;
		}

	}

	IEnumerator TickDown(float timer) {
		yield return new WaitForSeconds(timer);
		clickCount = 0;
	}

	/// <summary>
	/// A press still in the tap window after the timer, not ended by release or drag, becomes
	/// brushing.
	/// </summary>
	IEnumerator stopCheckPet(float timer) {
		yield return new WaitForSeconds(timer);
		if(checkPickPet){
			checkPickPet = false;
			doBrush ();
		}
	}

	void doPan(){
		gameObject.GetComponent<PanCamera> ().startPanCam ();
	}

	/// <summary>
	/// Plays the call sound when the AudioManager has an AudioSource, shows the sparkle and calls
	/// comeHere on the PetAI of each Petz-tagged object.
	/// </summary>
	void doDoubleClick() {
        if (AudioManager.Instance.GetComponent<AudioSource>() != null)
        {
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxCallOver, 0.6f);
        }
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		tapSparkle.gameObject.transform.localPosition = ray.origin;
		var em = tapSparkle.emission;
		em.enabled = true;
		StartCoroutine (stopSparkle (0.2f));
		GameObject[] pets = GameObject.FindGameObjectsWithTag ("Petz");
		foreach (GameObject pet in pets) {
			pet.GetComponent<PetAI> ().comeHere ();
		}
	}

	void checkPet(){
		checkPickPet = true;
		StartCoroutine(stopCheckPet(0.15f));
	}

	void doBrush() {
		isBrushing = true;
		pickedGameObject.SendMessage ("brushPet", SendMessageOptions.DontRequireReceiver);
	}
    
    /// <summary>
    /// Returns early once the button is up. Starts cursor sampling only when none runs, which
    /// avoids two loops, then turns off gravity and notifies the object and each pet; isHolding
    /// lets Update drag it from the next frame.
    /// </summary>
    public void doPickup(GameObject picked) {
		if (!Input.GetMouseButton (0)) {
			return;
		}
		if (lastMousePosition == Vector3.zero) {
			lastMousePosition = Input.mousePosition;
			StartCoroutine (updateLastMousePos (0.06f));
		}
        pickedGameObject = picked;
        pickedGameObject.GetComponent<Rigidbody>().useGravity = false;
        pickedGameObject.SendMessage("doPickUp", pickedGameObject, SendMessageOptions.DontRequireReceiver);
        GameObject[] pets = GameObject.FindGameObjectsWithTag("Petz");
        foreach (GameObject pet in pets)
        {
            pet.GetComponent<PetAI>().holdingObject(pickedGameObject);
        }
        isHolding = true;
    }
    

    //called while holding and releasing new items
    
    void doDrop()
    {
        // Restores gravity and throws with mouseDelta divided by 20 times 500, with z removed: a
        // 40-pixel move right gives force (1000, 0, 0).
        if (pickedGameObject == null)
        {
            return;
        }
        pickedGameObject.GetComponent<Rigidbody>().useGravity = true;
        Vector3 velocity = mouseDelta / 20f;
        velocity.z = 0;
        pickedGameObject.GetComponent<Rigidbody>().AddForce(velocity * 500f);
        pickedGameObject.SendMessage("doDrop", pickedGameObject, SendMessageOptions.DontRequireReceiver);
        GameObject[] pets = GameObject.FindGameObjectsWithTag("Petz");
        foreach (GameObject pet in pets)
        {
            pet.GetComponent<PetAI>().droppedObject();
        }
    }
    

    /// <summary>
    /// Each run starts the next one 0.06 s later, so while holding, the sample trails the cursor by
    /// at most that much.
    /// </summary>
    IEnumerator updateLastMousePos(float time2wait){
    	yield return new WaitForSeconds(time2wait);
    	// Sampling stops on its own once holding ends, and marks that none runs.
    	if(isHolding){
    		lastMousePosition = Input.mousePosition;
    		StartCoroutine(updateLastMousePos(0.06f));
    	} else {
    		lastMousePosition = Vector3.zero;
    	}
    }
}
