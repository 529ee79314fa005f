/*
 * Holds the inspector references for a home-page row about a pet and its owner, plus a cached pet
 * list and a current index. The class defines no behavior of its own.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using UI;

public class HomePagePetProfileCellView : TableViewCell
{
    /// <summary>
    /// True until a pet list has been cached.
    /// </summary>
    public bool IsPetListNull { get { return petListCache == null; } }

    [Space(10)]
    public Text UserName;
    public Text ActivityTimePassed;
    public Text PetName;
    public Text ClickCount;
    public Text PetDescription;
    public Text LikeCount;
    public Text CommentCount;

    [Space(5)]
    public Button UserProfileButton;
    public Button ButtonCommentCount;
    public Button LikeButton;
    public Button UserIcon;
    public Image UserIconImage;
    public Image LikeImage;
    public Sprite LikedIcon;
    public Sprite LikableIcon;
    public Sprite DefaultUserIcon;
    public PetRectangleCellView PetCell;

    public PetInfo_old PetInfoCache;
    private List<PetInfo_old> petListCache;
    /// <summary>
    /// Starts at -1, before any valid list index.
    /// </summary>
    private int petListIdx = -1;
}
