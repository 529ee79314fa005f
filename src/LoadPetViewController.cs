/*
 * A view controller whose back and test-pet buttons run the same steps: call the close callback,
 * if one was passed down, then unload its own scene. PassDownObject picks that callback out of the
 * objects handed to the controller.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LoadPetViewController : ViewController
{
	public GameObject PetViewPrefab; // waiting list.
	public Transform Transform2SpawnPet;
	public Button ButtonBack;

	public Button TestPetButton;

	public PetBrowserTableViewController  BrowserTableView;

	private Action closeScene;
	void Start()
	{
		ButtonBack.onClick.AddListener(OnClickButtonBack);
		TestPetButton.onClick.AddListener(loadThisPet);
	}

	private void loadThisPet()
	{
        if (closeScene != null) {
            closeScene();
        }
		UnloadSelfScene();
	}

    protected override void PassDownObject(object[] receiveObjects) {
        if (receiveObjects.Length == 0) {
            return ;
        }
        for (var i = 0; i < receiveObjects.Length; ++i) {
            if (receiveObjects[i] == null) {
                continue ;
            }
            // Each Action in the array replaces the callback, so with several the last one wins.
            // Nulls and other types are skipped.
            if (receiveObjects[i] is Action) {
                closeScene = (Action) receiveObjects[i];
            }
        }
    }

	private void OnClickButtonBack()
	{
        if (closeScene != null) {
            closeScene();
        }
        UnloadSelfScene();
    }
}
