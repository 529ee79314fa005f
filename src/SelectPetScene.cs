/*
 * Carries what the pet-selection scene needs: the user whose pets are listed, the pets to leave
 * out, and the callback that receives the chosen pet along with a string.
 */
using System.Collections.Generic;
using System;

public class SelectPetScene : SceneInfo 
{
	public SelectPetScene(string userID, List<PetInfo> pets2exclude, Action<PetInfo, string> addPet2List)
	{
		SceneToLoad = eScene.SelectPet;
		UserId = userID;
		Pets2exclude = pets2exclude;
		AddPet2List = addPet2List;
	}

	public string UserId { get; private set; }
	public List<PetInfo> Pets2exclude  { get; private set; }
	public Action<PetInfo, string> AddPet2List { get; private set; }
}
