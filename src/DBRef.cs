/*
 * Gives named entry points into the default Firebase Realtime Database, one static property per
 * top-level path. Each getter calls GetReference on every read, so nothing is cached here.
 */
using Firebase.Database;

public static class DBRef {
    public static DatabaseReference PetReference { get { return FirebaseDatabase.DefaultInstance.GetReference("pet"); } }
    public static DatabaseReference UserDataReference { get { return FirebaseDatabase.DefaultInstance.GetReference("user-data"); } }
    public static DatabaseReference CommentReference { get { return FirebaseDatabase.DefaultInstance.GetReference("comment"); } }
    public static DatabaseReference TradeReference { get { return FirebaseDatabase.DefaultInstance.GetReference("trade"); } }
    /// <summary>
    /// Profiles live under "users", a different path from the "user-data" node above.
    /// </summary>
    public static DatabaseReference UserProfileReference { get { return FirebaseDatabase.DefaultInstance.GetReference("users"); } }
    public static DatabaseReference GameSettingReference { get { return FirebaseDatabase.DefaultInstance.GetReference("game-setting"); } }
    public static DatabaseReference InAppPurchaseReference { get { return FirebaseDatabase.DefaultInstance.GetReference("iap-record"); } }

}
