/*
 * PassDownObject takes the pet from the scene record, binds the shared shown list to the table and
 * loads the comments. LoadComments reads every comment of the pet into one flat list, counts
 * replies and may mark one to flash. It then reads the user's liked flags before rebuilding shown
 * and reloading the table. ShowComments fills shown from all: top-level comments newest first, up
 * to commentsShown, each followed by its open replies. Posting, liking and toggling replies all
 * end by rebuilding shown, the same list object the table holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Database;
using Newtonsoft.Json;
using UI;
using UnityEngine.UI;

/// <summary>
/// A pet's page: the pet in 3D, its favourites, description and comments (comment/{petId}), newest first, each with
/// its replies when shown; older comments come a page at a time as the list scrolls down. Comments are posted,
/// answered and liked here; a comment a notification is about is jumped to and flashed.
/// </summary>
public class PetInfo3DViewController : ViewController, IClickUser, IClickUserName, IClickLikeComment, ILoadCommentReplies, IClickReply, IClickTrade
{
    public PetImage3DView PetView;
    public InputField CommentInput;
    public Button SendButton;
    public Button BackButton;

    const int CommentsPage = 20;

    PetInfoTableViewController table;
    PetInfo pet;
    /// <summary>
    /// Number of top-level comments listed; grows by CommentsPage on scrolling, and a flashed
    /// comment can raise it further.
    /// </summary>
    int commentsShown = CommentsPage;
    /// <summary>
    /// Readonly and only cleared and refilled, because the table keeps this same list object from
    /// SetCommentList.
    /// </summary>
    readonly List<Comment> shown = new List<Comment>();
    /// <summary>
    /// Every comment and reply of the pet, replaced whole on each load.
    /// </summary>
    List<Comment> all = new List<Comment>();
    /// <summary>
    /// The top-level comment the next post answers; null posts a new top-level comment.
    /// </summary>
    Comment replyTo;

    void Start()
    {
        table = GetComponent<PetInfoTableViewController>();
        SendButton.onClick.AddListener(PostComment);
        BackButton.onClick.AddListener(Back);
    }

    protected override void PassDownObject(object[] receiveObjects)
    {
        var scene = receiveObjects.OfType<PetInfoScene>().FirstOrDefault();
        if (scene == null)
        {
            return;
        }
        pet = scene.PetInfoCache;
        PetView.SetPet(pet);
        table.SetPetData(pet);
        table.SetCommentList(shown);
        table.SetRefreshDelegate(ShowOlderComments);
        LoadComments(PetInfoTableViewController.ReloadType.Normal, scene.CommentData);
    }

    DatabaseReference Comments
    {
        get { return DBRef.CommentReference.Child(pet.PetId.ToString()); }
    }

    /// <summary>Reads the comments and the user's likes, keeping which replies are open, and reloads the table.</summary>
    void LoadComments(PetInfoTableViewController.ReloadType reloadType, UserNotification.CommentMeta related)
    {
        Comments.GetValueAsync().ContinueWith(task =>
        {
            // The callback can run after the view is destroyed; Unity's overloaded == makes this
            // test true then.
            if (this == null)
            {
                return;
            }
            // Ids of threads open before the reload, so that replacing all keeps them open.
            var open = new HashSet<string>(all.Where(c => c.IsReplyShow).Select(c => c.CommentId));
            all = task.Result.Children.Select(each =>
            {
                var comment = JsonConvert.DeserializeObject<Comment>(each.GetRawJsonValue());
                comment.CommentId = each.Key;
                comment.IsReplyShow = open.Contains(each.Key);
                return comment;
            }).ToList();
            foreach (Comment comment in all)
            {
                // Replies point at their top comment by id; counting every comment against every
                // other costs time quadratic in the comment count.
                comment.ReplyCount = all.Count(reply => reply.ReplyToCommentId == comment.CommentId);
            }
            Comment flash = related == null ? null : all.FirstOrDefault(c => c.CommentId == related.CommentId);
            if (flash != null)
            {
                // A reply is reached through its top comment, whose position decides whether the
                // page must grow.
                Comment top = flash.IsRepliesComment ? all.First(c => c.CommentId == flash.ReplyToCommentId) : flash;
                // Widens the page so the target shows, e.g. a top comment at index 45 makes
                // commentsShown at least 46; a missing one gives -1 + 1 = 0 and the count stays.
                commentsShown = Math.Max(commentsShown, TopComments().IndexOf(top) + 1);
                flash.IsFlashReply = true;
                // Opens the thread holding a flashed reply; a top comment with no replyTo matches
                // no id, so nothing opens.
                all.Where(c => c.CommentId == flash.ReplyToCommentId).ToList().ForEach(c => c.IsReplyShow = true);
            }
            DBRef.UserDataReference.Child("likedComment/" + DBUserMgr.Instance.SelfUserId).GetValueAsync().ContinueWith(likes =>
            {
                // Only a stored true counts as liked; a missing child or a non-bool value leaves
                // it false.
                all.ForEach(c => c.IsLiked = likes.Result.Child(c.CommentId).Value is bool && (bool)likes.Result.Child(c.CommentId).Value);
                ShowComments();
                if (flash != null)
                {
                    // Row index of the flashed comment in shown, found after ShowComments has laid
                    // it out.
                    table.Reload(PetInfoTableViewController.ReloadType.ShowRelatedComment, shown.IndexOf(flash));
                }
                else
                {
                    table.Reload(reloadType);
                }
            });
        });
    }

    List<Comment> TopComments()
    {
        // Replies are left out here; ShowComments places them under their top comment.
        return all.Where(c => !c.IsRepliesComment).OrderByDescending(c => c.Timestamp).ToList();
    }

    void ShowOlderComments()
    {
        // Grows only while top comments remain beyond the current page, so scrolling at the end
        // does not reload.
        if (TopComments().Count > commentsShown)
        {
            commentsShown += CommentsPage;
            ShowComments();
            table.Reload(PetInfoTableViewController.ReloadType.Normal);
        }
    }

    /// <summary>The newest top comments a page at a time, each followed by its replies, oldest first, when they are open.</summary>
    void ShowComments()
    {
        shown.Clear();
        foreach (Comment comment in TopComments().Take(commentsShown))
        {
            shown.Add(comment);
            if (comment.IsReplyShow)
            {
                // Replies come oldest first, so a thread reads in posting order under its comment.
                shown.AddRange(all.Where(c => c.ReplyToCommentId == comment.CommentId).OrderBy(c => c.Timestamp));
            }
        }
    }

    void PostComment()
    {
        string message = CommentInput.text.Trim();
        // Blank text or no signed-in user posts nothing and leaves the input as it is.
        if (message.Length == 0 || string.IsNullOrEmpty(DBUserMgr.Instance.SelfUserId))
        {
            return;
        }
        // Copied before the async write, since replyTo can change while the post is in flight.
        Comment answered = replyTo;
        var comment = new Dictionary<string, object>
        {
            { "userId", DBUserMgr.Instance.SelfUserId },
            { "message", message },
            { "time", ServerValue.Timestamp },
            { "likeCount", 0 },
            { "replyTo", answered == null ? null : answered.CommentId },
        };
        // Push makes a new unique child key, which also names the comment in the notifications.
        DatabaseReference posted = Comments.Push();
        posted.SetValueAsync(comment).ContinueWith(task =>
        {
            // The owner is told of every comment; Notify skips this when the owner posted it.
            Notify(pet.CurrentOwner, eUserNotificationMessageType.NewComment, message, posted.Key);
            // The answered user is told separately only when not the owner, so the owner never
            // gets two notifications for one post.
            if (answered != null && answered.UserId != pet.CurrentOwner)
            {
                Notify(answered.UserId, eUserNotificationMessageType.NewReplyComment, message, posted.Key);
            }
            if (answered != null)
            {
                // Opens the answered thread; LoadComments keeps it open through the reload.
                answered.IsReplyShow = true;
            }
            CommentInput.text = string.Empty;
            replyTo = null;
            // The reload type tells the table whether a new top comment or a reply was added.
            LoadComments(answered == null ? PetInfoTableViewController.ReloadType.PostComment : PetInfoTableViewController.ReloadType.Reply, null);
        });
    }

    /// <summary>Tells another user about a comment on this pet; the user's own actions tell nobody.</summary>
    void Notify(string userId, eUserNotificationMessageType type, string message, string commentId)
    {
        if (userId != DBUserMgr.Instance.SelfUserId)
        {
            new DBNotification(pet, type, message) { CommentId = commentId }.Upload2User(userId);
        }
    }

    public void OnClickButtonReply(UserProfile user, Comment comment)
    {
        // A reply to a reply is attached to its top comment, so threads stay one level deep.
        replyTo = comment.IsRepliesComment ? all.First(c => c.CommentId == comment.ReplyToCommentId) : comment;
        // Prefills a mention of the user; a null user gives just "@ ".
        CommentInput.text = "@" + (user == null ? string.Empty : user.Username) + " ";
    }

    /// <summary>Likes or unlikes at once on the row, then takes the count the server ends with.</summary>
    public void OnClickLikeComment(Comment comment, Action onChange)
    {
        if (string.IsNullOrEmpty(DBUserMgr.Instance.SelfUserId))
        {
            return;
        }
        bool like = !comment.IsLiked;
        // Changed at once so the row reacts before the server answers, e.g. 5 likes shows 6
        // immediately.
        comment.IsLiked = like;
        comment.TotalLikeCount += like ? 1 : -1;
        // Writing null removes the liked flag, so an unliked comment has no child at all.
        DBRef.UserDataReference.Child("likedComment/" + DBUserMgr.Instance.SelfUserId + "/" + comment.CommentId).SetValueAsync(like ? (object)true : null);
        Comments.Child(comment.CommentId + "/likeCount").RunTransaction(data =>
        {
            // Works on the server's value and may run more than once; a missing count is taken as
            // 0 and the result never drops below 0, e.g. unliking at 0 stays 0.
            data.Value = Math.Max(0L, Convert.ToInt64(data.Value ?? 0L) + (like ? 1 : -1));
            return TransactionResult.Success(data);
        }).ContinueWith(task =>
        {
            if (!task.IsFaulted)
            {
                // On success the local count becomes the committed value; on failure the changed
                // count stays.
                comment.TotalLikeCount = (int)(long)task.Result.Value;
            }
            if (like)
            {
                // Only a like notifies; an unlike tells nobody.
                Notify(comment.UserId, eUserNotificationMessageType.NewLikeComment, comment.Message, comment.CommentId);
            }
            // Runs whether or not the transaction failed, so the row always refreshes.
            onChange();
        });
    }

    public void OnClickToggleReplies(Comment comment)
    {
        // The comment argument is not read; the list is rebuilt from each comment's current
        // IsReplyShow.
        ShowComments();
        table.Reload(PetInfoTableViewController.ReloadType.Normal);
    }

    public void OnClickUser(string userId)
    {
        LoadScene(eScene.UserProfile, new UserProfileScene(userId));
    }

    public void OnClickUserName(string userId)
    {
        OnClickUser(userId);
    }

    public void OnClickPet(PetInfo tradedPet, string ownerId)
    {
        LoadScene(eScene.Trade, new TradeScene(ownerId, tradedPet));
    }

    /// <summary>A pet page holds no trade to take a pet out of.</summary>
    public void OnClickPetRemove(PetInfo tradedPet, string ownerId)
    {
    }
}
