using EXIT.APIServer.Proj_FC;
using FarmStoryAPI;
using KitchenCrazeAPI;
using UnityEngine;
using UnityEngine.Experimental.PlayerLoop;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Placeholder behaviour whose Start and Update are empty, so attaching it changes nothing at
/// runtime.
/// </summary>
public class EmptyViewController : MonoBehaviour
{

    void Start()
    {
      
    }

    void Update()
    {
        
    }
}
