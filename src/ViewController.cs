using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of every screen. Each screen is a scene: LoadScene replaces the open screens, LoadPopUpScene opens one over
/// them, and both hand their objects to the new screen's PassDownObject once it has loaded and started.
/// </summary>
public class ViewController : MonoBehaviour
{
    /// <summary>The screens loaded now, in the order they opened.</summary>
    public static List<ViewController> LoadedPopUpScene = new List<ViewController>();

    /// <summary>The record this screen was opened with. A record handed to a screen opened from here remembers it
    /// as its PreviousScene, so Back returns here.</summary>
    protected SceneInfo SceneRecord;

    void Awake()
    {
        LoadedPopUpScene.Add(this);
    }

    void OnDestroy()
    {
        LoadedPopUpScene.Remove(this);
    }

    protected virtual void PassDownObject(object[] receiveObjects)
    {
    }

    public void LoadScene(eScene scene, params object[] passDownObjects)
    {
        Open(SceneName(scene), LoadSceneMode.Single, Linked(passDownObjects));
    }

    public void LoadPopUpScene(eScene scene, params object[] passDownObjects)
    {
        Open(SceneName(scene), LoadSceneMode.Additive, Linked(passDownObjects));
    }

    /// <summary>For a screen that has no eScene member, such as the pet editor.</summary>
    public void LoadScene(string sceneName, params object[] passDownObjects)
    {
        Open(sceneName, LoadSceneMode.Single, Linked(passDownObjects));
    }

    /// <summary>Returns to the screen this one was opened from, or home.</summary>
    public void Back()
    {
        SceneInfo previous = SceneRecord == null ? null : SceneRecord.PreviousScene;
        Open(SceneName(previous == null ? eScene.Home : previous.SceneToLoad), LoadSceneMode.Single, new object[] { previous });
    }

    object[] Linked(object[] passDownObjects)
    {
        foreach (object each in passDownObjects)
        {
            var record = each as SceneInfo;
            if (record != null && record != SceneRecord && record.PreviousScene == null)
            {
                record.PreviousScene = SceneRecord;
            }
        }
        return passDownObjects;
    }

    public void UnloadSelfScene()
    {
        SceneManager.UnloadSceneAsync(gameObject.scene);
    }

    IEnumerator HandOver(object[] passDownObjects)
    {
        yield return null;
        foreach (object each in passDownObjects)
        {
            if (each is SceneInfo)
            {
                SceneRecord = (SceneInfo)each;
            }
        }
        PassDownObject(passDownObjects);
    }

    /// <summary>The home screen is the 3D room; every other screen's scene is named after its member.</summary>
    public static string SceneName(eScene scene)
    {
        return scene == eScene.Home ? "1MyHomeScene3D" : scene.ToString();
    }

    static void Open(string sceneName, LoadSceneMode mode, object[] passDownObjects)
    {
        UnityAction<Scene, LoadSceneMode> handOver = null;
        handOver = (loaded, loadMode) =>
        {
            if (loaded.name != sceneName)
            {
                return;
            }
            SceneManager.sceneLoaded -= handOver;
            foreach (GameObject root in loaded.GetRootGameObjects())
            {
                foreach (ViewController screen in root.GetComponents<ViewController>())
                {
                    screen.StartCoroutine(screen.HandOver(passDownObjects));
                }
            }
        };
        SceneManager.sceneLoaded += handOver;
        SceneManager.LoadScene(sceneName, mode);
    }
}
