/*
 * Destroys its own game object in Start, once the scene begins.
 */
using UnityEngine;
public class FirebaseUnityEditorHelper : MonoBehaviour {
    void Start () {
        Destroy(this.gameObject);
    }
}
