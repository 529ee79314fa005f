/*
 * A table cell showing one pet's like count, like icon and trade button. SetPet caches the pet and
 * fills the like texts; Start then uses that cached pet to enable trading only when the current
 * user is not its owner. Like clicks toggle the like through PetCache and redraw from it, and
 * trade clicks are passed to every IClickTrade component on the root object.
 */
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PetProfileView : TableViewCell 
{
    [Space(5)]
    public Button LikeButton;
    public Text LikeCount;
    public Image LikeImage;
    public Sprite LikedIcon;
    public Sprite LikableIcon;
    [Space(5)]
    public Text PetCommentCount;
    [Space(5)]
    public Button Trade;
    public Image TradeImage;
    public Text TradeText;

    PetInfo PetCache;
    void Start() {
        LikeButton.onClick.AddListener(OnClickLikeButton);
        
        var colors = SingletonScriptableObject<ColorScriptableObj>.Instance;
        if (PetCache.CurrentOwner == DBUserMgr.Instance.SelfUserId)
        {
            TradeImage.color = colors.ButtonDisableColor;
            TradeText.color = colors.ButtonDisableColor;
            Trade.interactable = false;
        }
        else
        {
            TradeImage.color = colors.ButtonEnableColor;
            TradeText.color = colors.ButtonEnableColor;
            Trade.interactable = true;
            Trade.onClick.AddListener(OnClickTrade);
        }
    }

    public void SetPet(PetInfo pet) {
        
        // Only the first pet is kept; later calls are ignored while PetCache is set.
        if (PetCache != null) { return; }
        PetCache = pet;
        this.Trade.interactable = false;
        // set the other info in here
        LikeCount.text = pet.TotalLikeCount + " Favorites";
        LikeImage.sprite = pet.IsLiked ? LikedIcon : LikableIcon;
    }

    void OnClickLikeButton() {
        System.Action _action = () =>
        {
            LikeImage.sprite = PetCache.IsLiked ? LikedIcon : LikableIcon;
            // Singular wording is used only for exactly one: a count of 1 shows "1 Favorite", and
            // a count of 3 shows "3 Favorites".
            LikeCount.text = string.Format(PetCache.TotalLikeCount == 1 ? "{0} Favorite" : "{0} Favorites", PetCache.TotalLikeCount.ToString());
        };

        if (PetCache.IsLiked) {
            PetCache.UnLikePet(_action);
        }
        else {
            PetCache.LikePet(_action);
        }
        // The same action is handed to LikePet or UnLikePet and is also run here right away, so
        // the card redraws from PetCache's current values at once.
        _action.Invoke();
    }
    
    void OnClickTrade()
    {
        // Disabled before notifying, so repeated clicks do not send the pet again; nothing in this
        // class turns it back on.
        Trade.interactable = false;
        IClickTrade[] comps = transform.root.GetComponents<IClickTrade>();
        foreach (IClickTrade each in comps)
        {
            each.OnClickPet(PetCache, PetCache.CurrentOwner);
        }
    }
}
