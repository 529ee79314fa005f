/*
 * Spawns a toy when a closet button is pressed and removes toys released over this object's
 * trigger. SpawnDragToy finds the button's index by name and spawns the toy at the same index,
 * dropping it near the mouse and handing it to the InputManager as a picked-up toy. The button
 * stays disabled for 0.6 s after each spawn. Update records each frame's mouse release, so
 * OnTriggerStay can destroy a toy tagged "Toyz" even when the release falls in a frame with no
 * physics step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
public class ToyClosetSpawner : MonoBehaviour
{

    /// <summary>
    /// Parallel to allToy2Spawn: the button at index i spawns the toy at index i.
    /// </summary>
    public List<GameObject> allToyButtons;
    public List<GameObject> allToy2Spawn;

    public InputManager inputManager;

    bool canPlaySFX;
    bool released;

    AudioClip sfxSpawn;
    AudioClip sfxDestroy;

    void Start()
    {
        SetupToyz();
        StartCoroutine(startSFX(0.5f));
    }

    void SetupToyz()
    {

    }

    IEnumerator startSFX(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        // The clips are loaded only once audio is available; before that, spawns and removals are
        // silent.
        if(AudioManager.Instance.GetComponent<AudioSource>() != null) {
            canPlaySFX = true;
            sfxSpawn = Resources.Load<AudioClip>("Sound/toysfx/sfxspawnitem");   
            sfxDestroy = Resources.Load<AudioClip>("Sound/toysfx/sfxdestroyitem");
        }
    }

    public void SpawnDragToy(GameObject obj)
    {
        //check which toy to spawn
        Debug.Log("spawn obj " + obj.name);
        // The first button whose name matches wins; with no match, nothing spawns.
        for(int i = 0; i < allToyButtons.Count; i++) {
            if(obj.name == allToyButtons[i].name) {
                SpawnToy(i);
                break;
            }
        }
    }

    void SpawnToy(int idx)
    {
        // The button is re-enabled by resetButton 0.6 s later.
        allToyButtons[idx].GetComponent<Button>().interactable = false;
        if(canPlaySFX) {
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(
                    sfxSpawn, 
                    0.3f
                );
        }

        // Only x follows the mouse; y and z are then fixed at 8 and 6, so the toy starts above the
        // scene.
        Vector3 screenPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		screenPos.y = 8; //start flying
        screenPos.z = 6; //start flying
        Debug.Log("spawn a toy " + idx + ", is " + allToy2Spawn[idx].name);
        GameObject toyInHand;
		// The toy is parented to this object's parent rather than to the spawner.
		toyInHand = Instantiate(
            allToy2Spawn[idx], 
            screenPos, 
            Quaternion.identity,
            this.transform.parent
        );
        // Restores the prefab's name in place of the "(Clone)" suffix that Instantiate adds.
        toyInHand.name = allToy2Spawn[idx].name;
        toyInHand.SetActive(true);
        StartCoroutine(resetButton(0.6f, idx));
        Debug.Log("dopickup go " + toyInHand.name);
        // Hands the new toy to the InputManager as if the user had picked it up.
        inputManager.doPickup(toyInHand);
    }
    
    IEnumerator resetButton(float time2wait, int idx)
    {
        yield return new WaitForSeconds(time2wait);
        allToyButtons[idx].GetComponent<Button>().interactable = true;
    }

    void OnTriggerStay(Collider other)
    {
        Debug.Log("ontriggerstaaaay");
        // Drop zone: a toy tagged "Toyz" released inside this trigger is destroyed. A release in a
        // frame with no physics step is kept by Update for the next step.
        if(other.tag == "Toyz" && (Input.GetMouseButtonUp(0) || released)) {
            Debug.Log("destroy " + other.name);
            Destroy(other.gameObject);
            if(canPlaySFX) {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(
                        sfxDestroy, 
                        0.25f
                    );
            }
        }
    }
    void Update()
    {   
        released = Input.GetMouseButtonUp(0);
    }
}
