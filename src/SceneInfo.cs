/*
 * Describes the scenes to load and the state each one carries. Each subclass sets SceneToLoad in
 * its constructor, and PreviousScene can link one description to the one before it. Subclasses add
 * only what their screen needs, such as a user id, a pet, a trade id or a scroll position.
 */
using UnityEngine;

///This is how all the scenes should work! We cache previous scene and load next scene.
public class SceneInfo
{
    public eScene SceneToLoad;
    /// <summary>
    /// Link to the scene description before this one; the shown code never sets it.
    /// </summary>
    public SceneInfo PreviousScene;
    #region Properties

    /// <summary>
    /// Static, so one value is shared by every description, and it can be assigned only inside
    /// SceneInfo.
    /// </summary>
    public static eScene CurrentHistoryBranch
    {
        get; private set;
    }

    #endregion Properties
}

public class PetBrowserScene : SceneInfo
{
    public PetBrowserScene()
    {
        SceneToLoad = eScene.PetBrowser;
    }

    #region Properties

    /// <summary>
    /// Browser mode stored with the description, together with the list's scroll position below.
    /// </summary>
    public PetBrowserViewController.eBrowserMode CurrentMode
    {
        get; set;
    }

    public float LastScrollPosition
    {
        get; set;
    }

    #endregion Properties
}

public class UserProfileScene : SceneInfo
{
    public UserProfileScene(string userId)
    {
        SceneToLoad = eScene.UserProfile;
        UserId = userId;
    }

    #region Properties

    /// <summary>
    /// Set only by the constructor, unlike SettingsScene and AvatarScene, whose UserId has a public
    /// setter.
    /// </summary>
    public string UserId
    {
        get; private set;
    }

    #endregion Properties
}

public class PetInfoScene : SceneInfo
{
    public PetInfoScene(PetInfo petInfo)
    {
        SceneToLoad = eScene.PetInfo3D;
        PetInfoCache = petInfo;
    }

    #region Properties

    /// <summary>
    /// The pet passed to the constructor, which can be replaced later through the public setter.
    /// </summary>
    public PetInfo PetInfoCache
    {
        get; set;
    }

    #region From AssemblyMessage

    /// <summary>
    /// Filled only through SetLoadMessageMeta and null until then.
    /// </summary>
    public UserNotification.CommentMeta CommentData
    {
        get;
        private set;
    }

    #endregion From AssemblyMessage 

    #endregion Properties

    #region From AssemblyMessage

    /// <summary>
    /// Returns the same instance so it can be chained onto the constructor, as in new
    /// PetInfoScene(info).SetLoadMessageMeta(meta).
    /// </summary>
    public PetInfoScene SetLoadMessageMeta(UserNotification.CommentMeta commentData)
    {
        CommentData = commentData;
        return this;
    }

    #endregion From AssemblyMessage 
}

public class HomeScene : SceneInfo
{
    public HomeScene()
    {
        SceneToLoad = eScene.Home;
    }

    #region Properties

    #endregion Properties
}

public class SettingsScene : SceneInfo
{
    public SettingsScene(string userId)
    {
        SceneToLoad = eScene.Settings;
        UserId = userId;
    }

    #region Properties

    public string UserId
    {
        get; set;
    }

    public float LastScrollPosition
    {
        get; set;
    }

    #endregion Properties
}

public class AvatarScene : SceneInfo
{
    public AvatarScene(string userId)
    {
        SceneToLoad = eScene.Avatar;
        UserId = userId;
    }

    #region Properties

    public string UserId
    {
        get; set;
    }

    #endregion Properties
}

public class NotificationScene : SceneInfo
{
    public NotificationScene()
    {
        SceneToLoad = eScene.Notification;
    }

    #region Properties

    public float LastScrollPosition
    {
        get; set;
    }

    /// <summary>
    /// Flag that goes with the notification scene, together with its scroll position.
    /// </summary>
    public bool IsTradeNotification
    {
        get; set;
    }

    #endregion Properties
}

public class TradeScene : SceneInfo
{
    /// <summary>
    /// Chosen by the constructor: SendNewTrade when given a user and a pet, ReviewTrade when given
    /// a trade id.
    /// </summary>
    public TradeViewController.eTradeSceneType TradeSceneType;

    public TradeScene(string userID, PetInfo petInfo)
    {
        SceneToLoad = eScene.Trade;
        UserId = userID;
        PetInfo = petInfo;
        TradeSceneType = TradeViewController.eTradeSceneType.SendNewTrade;
    }

    /// <summary>
    /// Used when reviewing an existing trade, so UserId and PetInfo stay null.
    /// </summary>
    public TradeScene(string masterTradeId)
    {
        SceneToLoad = eScene.Trade;
        TradeId = masterTradeId;
        TradeSceneType = TradeViewController.eTradeSceneType.ReviewTrade;
    }

    #region Properties

    public string UserId
    {
        get; private set;
    }

    public PetInfo PetInfo
    {
        get; private set;
    }

    public string TradeId
    {
        get; private set;
    }

    #endregion Properties
}

public class PetCollectionScene : SceneInfo
{
    public PetCollectionScene(UserProfile _userProfile, UserPetCollection _petCollection)
    {
        // The collection scene is loaded through the PetList scene id.
        SceneToLoad = eScene.PetList;
        User = _userProfile;
        PetCollection = _petCollection;
    }

    #region Properties

    public UserProfile User
    {
        get; private set;
    }

    public UserPetCollection PetCollection
    {
        get; private set;
    }

    #endregion Properties
}
