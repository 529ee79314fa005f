/*
 * A MonoBehaviour whose Start and Update hooks are empty, so it does nothing.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EmptyViewController : MonoBehaviour
{

    void Start()
    {
      
    }

    void Update()
    {
        
    }
}
