/*
 * Describes the option scene to load, in one of two modes: a trade confirmation holding the trade
 * button type, or a pet option screen holding the pet. Callers add buttons in a fluent chain
 * through AddButton. The scene then reads KeyOrder to lay the buttons out in the order they were
 * added, and ButtonPair to find each button's callback.
 */
using System.Collections.Generic;
using System;

public class OptionScene : SceneInfo 
{
	public OptionScene(UI.eOptionButton responseTradeType)
	{
		SceneToLoad = eScene.Option;
		SceneType =  UI.OptionSceneType.TradeConfirm;
		ReresponseTradeType = responseTradeType;
	}

	public OptionScene(PetInfo_old petInfo)
	{
		SceneToLoad = eScene.Option;
		SceneType =  UI.OptionSceneType.PetOption;
		PetInfoCache = petInfo;
	}

	/// <summary>
	/// The two collections are created on the first call, so both stay null on a scene that never
	/// gets a button. A repeated buttonType makes Dictionary.Add throw ArgumentException, after
	/// KeyOrder.Add has already stored it.
	/// </summary>
	public OptionScene AddButton(UI.eOptionButton buttonType, Action<object> buttonCallBack)
	{
		if(KeyOrder == null){
			KeyOrder = new List<UI.eOptionButton>();
		}

		if(ButtonPair == null){
			ButtonPair = new Dictionary<UI.eOptionButton, Action<object>>();
		}

		KeyOrder.Add(buttonType);
		ButtonPair.Add(buttonType, buttonCallBack);

		// Returning this lets calls chain, as new OptionScene(x).AddButton(a, f).AddButton(b, g).
		return this;
	}

	public Dictionary<UI.eOptionButton, Action<object>> ButtonPair { get; private set; }
	/// <summary>
	/// Keeps the order the buttons were added in, which the dictionary does not promise.
	/// </summary>
	public List<UI.eOptionButton> KeyOrder { get; private set; }
	public PetInfo_old PetInfoCache { get; private set; }
	public UI.OptionSceneType SceneType {get; private set;}
	public UI.eOptionButton ReresponseTradeType {get; private set;}

}
