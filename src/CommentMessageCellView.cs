/*
 * Displays one comment row in a table. SetComment clears the row and, when given a comment, fills
 * in the message, age, likes and reply toggle from it. It then asks for the sender's profile, and
 * the callback fills in the name and avatar when the profile arrives. Clicks on the name, avatar,
 * icon, like, reply and view-replies buttons go to every component on the root object that
 * implements the matching interface, with the cached comment or sender id. The handlers read and
 * change the cached comment (IsReplyShow, IsFlashReply), so they rely on SetComment having been
 * given a comment.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using I2.Loc;
using UI;

public class CommentMessageCellView : TableViewCell
{
    [Header("Message")]

    public Text MessageSender;
    public Text Message;
    public Text PassedSendTime;
    public GameObject UserAvatar;
    public Button SenderNameButton;
    public Button UserIcon;

    [Header("Like")]
    public Button LikeButton;
    public Text LikeCount;
    public Image LikeImage;
    public Sprite LikedIcon;
    public Sprite LikableIcon;
    [Header("Reply")]
    public Button ReplyButton;

    [Header("Replies")]
    public Text RepliesCount;
    public Button ViewReplies;
    public Animator FlashAnimator; // play flash from false state to true state.
    public Image ReplyFlashingImage; // color = false to show reply is flashed.

    /// <summary>
    /// Set only through SetComment. The profile callback in SetUI compares against it to drop
    /// replies that arrive after the row was given another comment.
    /// </summary>
    public Comment CommentCache;
    /// <summary>
    /// Filled when the profile lookup returns. SetComment does not clear it, so until the new
    /// lookup returns it still holds the previous sender's profile, or null on a fresh row.
    /// </summary>
    public UserProfile CacheUserProfile = null;

    private void Start()
    {
        SenderNameButton.onClick.AddListener(OnClickButtonUserName);
        // The avatar click is caught by the nearest Button among its parents and goes to the same
        // handler as the name button.
        UserAvatar.GetComponentInParent<Button>().onClick.AddListener(OnClickButtonUserName);
        LikeButton.onClick.AddListener(OnClickLikeComment);
        ReplyButton.onClick.AddListener(OnClickButtonReply);
        // The replies controls and the user icon are optional on this prefab, so they are only
        // wired when assigned.
        if (ViewReplies)
        {
            ViewReplies.onClick.AddListener(OnClickViewReplies);
        }
        if (UserIcon != null)
        {
            UserIcon.onClick.AddListener(OnClickUser);
        }
    }

    private void OnClickUser() {
        if (CacheUserProfile == null) {
            return ;
        }
        // Every component on the root object that implements IClickUser gets the id. With none,
        // the click does nothing.
        var evtReceiver = this.transform.root.GetComponents<IClickUser>();
        foreach (var one in evtReceiver) {
            one.OnClickUser(CacheUserProfile.UserId);
        }
    }

    // record the comment in this cell.
    public void SetComment(Comment cm)
    {
        CommentCache = cm;
        // Clearing first means a null comment leaves the row blank instead of still showing the
        // previous comment.
        ResetUI2Null();
        if (CommentCache == null)
        {
            return;
        }
        SetUI();
    }

    private void ResetUI2Null()
    {
        MessageSender.text = string.Empty;
        Message.text = string.Empty;
        PassedSendTime.text = string.Empty;
        LikeCount.text = "-- Like";
        LikeImage.sprite = LikableIcon;
        // The reply text and button are only touched when both exist. SetUI shows the button again
        // when the comment has replies.
        if (RepliesCount != null && ViewReplies != null)
        {
            RepliesCount.text = string.Empty;
            ViewReplies.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Plays the flash once per comment. The flag is cleared before the trigger, so later calls on
    /// the same comment do nothing.
    /// </summary>
    public void FlashForRelatedComent()
    {
        if (CommentCache.IsFlashReply)
        {
            CommentCache.IsFlashReply = false;
            FlashAnimator.SetTrigger("IsSetAndPlay");
        }
    }

    private void SetUI()
    {
        Message.text = CommentCache.Message;
        // Age is local now minus the send time, shown in its largest unit.
        PassedSendTime.text = Utility.FormatTimeSpan(DateTime.Now - CommentCache.MessageSendTime, TimeSpanFormat.LargestUnit);
        LikeImage.sprite = CommentCache.IsLiked ? LikedIcon : LikableIcon;
        // The singular label is used only for exactly one like, so 0 and 2 both read "Likes".
        LikeCount.text = string.Format(CommentCache.TotalLikeCount == 1 ? "{0} Like" : "{0} Likes", CommentCache.TotalLikeCount.ToString());
        // Placeholder until the profile callback below replaces it.
        MessageSender.text = "Loading...";
        if (ViewReplies != null && CommentCache.ReplyCount > 0)
        {
            ViewReplies.gameObject.SetActive(true);
            SetShowReplyText();
        }
        // make sure set sender name after get username. Otherwise, it will cause Multithread issue. 
        Comment shown = CommentCache;
        DBUserMgr.Instance.GetUserProfileWithUserId(CommentCache.UserId, (UserProfile user) =>
        {
            // A row handed another comment meanwhile keeps that comment's sender.
            if (shown != CommentCache)
            {
                return;
            }
            CacheUserProfile = user;
            MessageSender.text = user.Username;

            #region set user avatar UI
            string avatarStr = user.UserAvatar;
            if (avatarStr == string.Empty || avatarStr == null) // If user avatar is empty, use prefix.
            {
                avatarStr = "D8EFEA;usericon_0a";
            }
            // The avatar string holds a hex color and an icon name separated by ';'. The color
            // tints the avatar background, and the name picks a sprite under Sprites/usericons in
            // Resources.
            string[] info4Icon = avatarStr.Split(';');
            Color setColor = hexToColor(info4Icon[0]);
            Debug.Log("setColor2 is " + setColor);
            UserAvatar.GetComponent<Image>().color = setColor;
            Sprite iconSprite = Resources.Load<Sprite>($"Sprites/usericons/{info4Icon[1]}");
            UserAvatar.transform.Find("Image").gameObject.GetComponent<Image>().sprite = iconSprite;

            #endregion


        }, false);
    }

    /// <summary>
    /// Strips "0x" and "#", then reads two hex digits per channel from the start. For example,
    /// "#FF8000" gives r=255, g=128, b=0, a=255. Alpha is parsed only when exactly eight digits
    /// remain, and fewer than six digits makes Substring throw.
    /// </summary>
    private static Color hexToColor(string hex)
    {
        hex = hex.Replace("0x", "");//in case the string is formatted 0xFFFFFF
        hex = hex.Replace("#", "");//in case the string is formatted #FFFFFF
        byte a = 255;//assume fully visible unless specified in hex
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        //Only use alpha if the string has enough characters
        if (hex.Length == 8)
        {
            a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
        }
        return new Color32(r, g, b, a);
    }

    private void OnClickButtonUserName() // user icon and user name.
    {
        var evtReceiver = this.transform.root.GetComponents<IClickUserName>();
        foreach (var one in evtReceiver)
        {
            one.OnClickUserName(CommentCache.UserId);
        }
    }
    
    private void OnClickLikeComment()
    {
        // Redraws the icon and count from the comment. It is handed to each receiver as a callback
        // and also run once after them, so the row shows whatever like state the receivers left on
        // the comment.
        Action change = () => {
            LikeImage.sprite = CommentCache.IsLiked ? LikedIcon : LikableIcon;
			LikeCount.text = string.Format(CommentCache.TotalLikeCount == 1 ? "{0} Like" : "{0} Likes", CommentCache.TotalLikeCount.ToString());
        };

        var evtReceiver = this.transform.root.GetComponents<IClickLikeComment>();
        foreach (var one in evtReceiver)
        {
            one.OnClickLikeComment(CommentCache, change);
        }

        // update UI
        change();
    }

    private void OnClickViewReplies()
    {
        // The shown flag flips before receivers are told, so they see the new state.
        ToggleShowReplyButton();
        var evtReceiver = this.transform.root.GetComponents<ILoadCommentReplies>();
        foreach (var one in evtReceiver)
        {
            one.OnClickToggleReplies(CommentCache);
        }
    }
    private void ToggleShowReplyButton()
    {
        CommentCache.IsReplyShow = !CommentCache.IsReplyShow;
        SetShowReplyText();
    }

    private void SetShowReplyText()
    {
        // With 3 replies, the text reads "View Replies (3)" while hidden and "Hide Replies" while
        // shown. With exactly 1 reply, the singular forms are used.
        if (CommentCache.IsReplyShow)
        {
            RepliesCount.text = string.Format(CommentCache.ReplyCount == 1 ? "Hide Reply" : "Hide Replies", CommentCache.ReplyCount);
        }
        else
        {
            RepliesCount.text = string.Format(CommentCache.ReplyCount == 1 ? "View Reply ({0})" : "View Replies ({0})", CommentCache.ReplyCount);
        }
    }

    private void OnClickButtonReply()
    {
        var evtReceiver = this.transform.root.GetComponents<IClickReply>();
        foreach (var one in evtReceiver)
        {
            // The profile is null if the sender lookup has not returned yet.
            one.OnClickButtonReply(CacheUserProfile, CommentCache);
        }
    }

}
