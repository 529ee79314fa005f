/*
 * Holds the signed-in user's profile and user data, and is the place where sign-in and account
 * creation happen. Authentication calls the Firebase sign-in or sign-up, then LoadSelf or
 * SetUpNewUser fills every property from the server before the caller is told it succeeded. Coins,
 * gems, slots and spend change only through server transactions; the local values are copied from
 * each transaction's result. Part counts and the welcome flag are set locally and written without
 * waiting. Results reach callers through callbacks from ContinueWith, never as return values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Firebase.Auth;
using Firebase.Database;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The signed-in user: the profile under users/{uid}, and the user's data under user-data, one node a concern
/// (bank, petSlots, ownedParts, spend, welcomeBundle). What callers read here follows the server after each call.
/// </summary>
public class DBUserMgr : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is available only once this component has woken up.
    /// </summary>
    public static DBUserMgr Instance { get; private set; }

    /// <summary>Null while signed out.</summary>
    public string SelfUserId { get; private set; }
    public UserProfile SelfUserProfile { get; private set; }
    public int Coins { get; private set; }
    public int Gems { get; private set; }
    public int PetSlots { get; private set; }
    /// <summary>Count owned of each part id; the same dictionary stays in use while the user changes.</summary>
    public Dictionary<string, int> UserOwnedParts { get; private set; }
    public float Spend { get; private set; }
    public bool WelcomeBundle { get; private set; }

    readonly Dictionary<string, UserProfile> profileCache = new Dictionary<string, UserProfile>();
    /// <summary>
    /// One database node per concern; LoadSelf uses the list both to build the paths and to count
    /// the answers it waits for.
    /// </summary>
    static readonly string[] userDataConcerns = { "bank", "petSlots", "ownedParts", "spend", "welcomeBundle" };

    void Awake()
    {
        Instance = this;
        UserOwnedParts = new Dictionary<string, int>();
    }

    /// <summary>
    /// The path is concern/userId under the user-data reference; for example "bank" and user "u1"
    /// give bank/u1. SelfUserId must be set first.
    /// </summary>
    DatabaseReference SelfData(string concern)
    {
        return DBRef.UserDataReference.Child(concern + "/" + SelfUserId);
    }

    /// <summary>
    /// Database numbers arrive as long or double. A double is truncated, so 12.7 gives 12; a null
    /// snapshot, a missing value or any other type gives 0.
    /// </summary>
    static long Number(DataSnapshot snapshot)
    {
        object value = snapshot == null ? null : snapshot.Value;
        return value is long ? (long)value : value is double ? (long)(double)value : 0L;
    }

    /// <summary>
    /// Compares the locally held balance, which is only as fresh as the last server read or
    /// transaction.
    /// </summary>
    public bool IsCoinsEnough(int amount)
    {
        return Coins >= amount;
    }

    public bool IsGemsEnough(int amount)
    {
        return Gems >= amount;
    }

    /// <summary>
    /// Changes the signed-in user's bank (ChangeBank); the callback gets the balance after it and whether it went
    /// through.
    /// </summary>
    public void MutateServerBankBalance(int coinDelta, int gemDelta, Action<int, int, bool> onFinish)
    {
        // Signed out: nothing is sent, and the callback gets the current values with false.
        if (string.IsNullOrEmpty(SelfUserId))
        {
            if (onFinish != null)
            {
                onFinish(Coins, Gems, false);
            }
            return;
        }
        ChangeBank(SelfUserId, coinDelta, gemDelta).ContinueWith(task =>
        {
            // A faulted or canceled transaction counts as not gone through; Coins and Gems then
            // keep their previous values.
            bool isEnough = !task.IsFaulted && !task.IsCanceled;
            if (isEnough)
            {
                ReadBank(task.Result);
            }
            if (onFinish != null)
            {
                onFinish(Coins, Gems, isEnough);
            }
        });
    }

    /// <summary>Adds both amounts to a user's bank in one server transaction, aborted when either would go below zero.</summary>
    public static Task<DataSnapshot> ChangeBank(string userId, int coinDelta, int gemDelta)
    {
        // The handler may run more than once, each time on the latest server data, and the first
        // run may see an empty node. Example: stored coins 50 and gems 3 with deltas -100 and 0
        // give -50 coins, so the transaction aborts; deltas 30 and 0 give 80 and 3.
        return DBRef.UserDataReference.Child("bank/" + userId).RunTransaction(data =>
        {
            var bank = data.Value as Dictionary<string, object> ?? new Dictionary<string, object>();
            // Convert.ToInt64 accepts stored values as either long or double; a missing key counts
            // as 0.
            long coins = (bank.ContainsKey("coins") ? Convert.ToInt64(bank["coins"]) : 0L) + coinDelta;
            long gems = (bank.ContainsKey("gems") ? Convert.ToInt64(bank["gems"]) : 0L) + gemDelta;
            if (coins < 0 || gems < 0)
            {
                return TransactionResult.Abort();
            }
            // The node is rewritten with just the two keys, holding the new totals.
            data.Value = new Dictionary<string, object> { { "coins", coins }, { "gems", gems } };
            return TransactionResult.Success(data);
        });
    }

    void ReadBank(DataSnapshot bank)
    {
        Coins = (int)Number(bank.Child("coins"));
        Gems = (int)Number(bank.Child("gems"));
    }

    public void AddUserPetSlots(int slotsToAdd, Action<int> onFinish)
    {
        SelfData("petSlots").RunTransaction(data =>
        {
            // A missing or non-long value counts as 0, so adding 3 to a stored 6 gives 9, and
            // adding 3 to nothing gives 3.
            data.Value = (data.Value is long ? (long)data.Value : 0L) + slotsToAdd;
            return TransactionResult.Success(data);
        }).ContinueWith(task =>
        {
            if (!task.IsFaulted && !task.IsCanceled)
            {
                // On failure PetSlots stays as it was, and the callback still gets that value.
                PetSlots = (int)Number(task.Result);
            }
            if (onFinish != null)
            {
                onFinish(PetSlots);
            }
        });
    }

    public void UpdateUserUnlocked(string partId, int count)
    {
        // The local count changes at once; the server write is started but not awaited.
        UserOwnedParts[partId] = count;
        SelfData("ownedParts").Child(partId).SetValueAsync(count);
    }

    public void AddUserAmountSpend(float amount, Action<float> onFinish)
    {
        SelfData("spend").RunTransaction(data =>
        {
            // The total is rounded to two decimals, so 1.99 plus 4.99 is stored as 6.98 without
            // floating-point leftovers; a missing value starts from 0.
            data.Value = Math.Round(Convert.ToDouble(data.Value ?? 0.0) + amount, 2);
            return TransactionResult.Success(data);
        }).ContinueWith(task =>
        {
            if (!task.IsFaulted && !task.IsCanceled)
            {
                Spend = (float)Convert.ToDouble(task.Result.Value);
            }
            if (onFinish != null)
            {
                onFinish(Spend);
            }
        });
    }

    public void PurchaseWelcomeBundle()
    {
        // Like part counts, the flag is set locally first and the write is not awaited.
        WelcomeBundle = true;
        SelfData("welcomeBundle").SetValueAsync(true);
    }

    /// <summary>
    /// Sets the user name, refused when empty or taken by another user; an about text is saved with it when one is
    /// given.
    /// </summary>
    public void UpdateUsername(Action<bool, string> onFinish, string newUsername, string newUserAbout = null)
    {
        // Surrounding spaces are trimmed, so "  Bob " is saved as "Bob", and a name of only spaces
        // is refused.
        string username = (newUsername ?? string.Empty).Trim();
        if (username.Length == 0)
        {
            onFinish(false, "Please enter a username.");
            return;
        }
        // Uniqueness is checked on the lower-case form, so "Bob" and "bob" clash.
        string usernameToLower = username.ToLowerInvariant();
        DBRef.UserProfileReference.GetValueAsync().ContinueWith(task =>
        {
            // Every profile is read and scanned. The user's own record is skipped, so saving one's
            // current name again passes.
            if (task.Result.Children.Any(user => user.Key != SelfUserId && (user.Child("usernameToLower").Value as string) == usernameToLower))
            {
                onFinish(false, "This username is taken.");
                return;
            }
            var update = new Dictionary<string, object> { { "username", username }, { "usernameToLower", usernameToLower } };
            if (newUserAbout != null)
            {
                update["UserAbout"] = newUserAbout;
            }
            // The about text is added only when one was given; otherwise the stored one is left
            // untouched.
            DBRef.UserProfileReference.Child(SelfUserId).UpdateChildrenAsync(update).ContinueWith(updateTask =>
            {
                if (updateTask.IsFaulted || updateTask.IsCanceled)
                {
                    onFinish(false, "The username could not be saved.");
                    return;
                }
                // The local profile changes only after the server has accepted the update.
                SelfUserProfile.Username = username;
                SelfUserProfile.UsernameToLower = usernameToLower;
                if (newUserAbout != null)
                {
                    SelfUserProfile.UserAbout = newUserAbout;
                }
                onFinish(true, string.Empty);
            });
        });
    }

    /// <summary>Another user's profile, from the cache unless a refresh is asked for; an unknown user gets a blank one.</summary>
    public void GetUserProfileWithUserId(string userId, Action<UserProfile> onGetProfile, bool forceRefresh)
    {
        UserProfile cached;
        // A cached profile gets its avatar image loaded again each time it is handed out.
        if (!forceRefresh && profileCache.TryGetValue(userId, out cached))
        {
            onGetProfile(WithAvatarImage(cached));
            return;
        }
        DBRef.UserProfileReference.Child(userId).GetValueAsync().ContinueWith(task =>
        {
            // A failed read is treated like a missing user: a blank profile holding only the id,
            // which is cached too.
            UserProfile profile = ReadProfile(task.IsFaulted ? null : task.Result, userId);
            profileCache[userId] = profile;
            onGetProfile(profile);
        });
    }

    /// <summary>A profile as stored, with its avatar image.</summary>
    static UserProfile ReadProfile(DataSnapshot snapshot, string userId)
    {
        return WithAvatarImage(snapshot == null || !snapshot.Exists
            ? new UserProfile { UserId = userId }
            : JsonConvert.DeserializeObject<UserProfile>(snapshot.GetRawJsonValue()));
    }

    /// <summary>
    /// Sets the avatar image to the icon the avatar string ("RRGGBB;icon") names; a cached profile gets it again
    /// when it is handed out, as the avatar string may have been set since (the create-account popup sets it).
    /// </summary>
    static UserProfile WithAvatarImage(UserProfile profile)
    {
        // The icon name is the part after the semicolon, so "ff8800;cat" loads
        // Sprites/usericons/cat. A string without a semicolon leaves AvatarImage unchanged.
        if (!string.IsNullOrEmpty(profile.UserAvatar) && profile.UserAvatar.Contains(";"))
        {
            profile.AvatarImage = Resources.Load<Sprite>("Sprites/usericons/" + profile.UserAvatar.Split(';')[1]);
        }
        return profile;
    }

    /// <summary>Reads the profile and every user-data node of the user who just signed in.</summary>
    void LoadSelf(string userId, Action onLoaded)
    {
        // Six reads run at once: the profile and the five concerns. Each answer, null on failure,
        // is stored under its name by keep. Nothing is set until the last one arrives, so
        // SelfUserId becomes non-null only when everything has been read.
        var read = new Dictionary<string, DataSnapshot>();
        Action<string, System.Threading.Tasks.Task<DataSnapshot>> keep = (concern, task) =>
        {
            read[concern] = task.IsFaulted || task.IsCanceled ? null : task.Result;
            // 5 concerns plus the profile make 6, so the first five answers just return here.
            if (read.Count < userDataConcerns.Length + 1)
            {
                return;
            }
            SelfUserId = userId;
            SelfUserProfile = ReadProfile(read["profile"], userId);
            profileCache[userId] = SelfUserProfile;
            ReadBank(read["bank"]);
            PetSlots = (int)Number(read["petSlots"]);
            // The dictionary is cleared and refilled rather than replaced, so references held
            // elsewhere keep seeing the current user's parts.
            UserOwnedParts.Clear();
            foreach (DataSnapshot part in read["ownedParts"].Children)
            {
                UserOwnedParts[part.Key] = (int)Number(part);
            }
            // A missing spend value counts as 0; the welcome flag is true only when a boolean true
            // is stored.
            Spend = (float)Convert.ToDouble(read["spend"].Value ?? 0.0);
            WelcomeBundle = read["welcomeBundle"].Value is bool && (bool)read["welcomeBundle"].Value;
            onLoaded();
        };
        DBRef.UserProfileReference.Child(userId).GetValueAsync().ContinueWith(task => keep("profile", task));
        foreach (string concern in userDataConcerns)
        {
            DBRef.UserDataReference.Child(concern + "/" + userId).GetValueAsync().ContinueWith(task => keep(concern, task));
        }
    }

    /// <summary>A new account starts with a profile, an empty wallet and the six free pet slots.</summary>
    void SetUpNewUser(string userId, string email, Action onDone)
    {
        // One multi-path update from the root writes the profile, an empty bank and 6 pet slots
        // together. creationTime is filled in by the server's timestamp.
        var update = new Dictionary<string, object>
        {
            { "users/" + userId, new Dictionary<string, object> { { "userId", userId }, { "email", email }, { "username", "Unknown" }, { "creationTime", ServerValue.Timestamp } } },
            { "user-data/bank/" + userId, new Dictionary<string, object> { { "coins", 0 }, { "gems", 0 } } },
            { "user-data/petSlots/" + userId, 6 },
        };
        // LoadSelf runs after the update finishes, whatever its outcome, and reads the new user
        // back the same way a sign-in does.
        FirebaseDatabase.DefaultInstance.RootReference.UpdateChildrenAsync(update).ContinueWith(task => LoadSelf(userId, onDone));
    }

    /// <summary>
    /// Sign-in: an e-mail or a user name with a password, password reset, and new e-mail or guest accounts. Every
    /// answer comes back through the callback as (success, message).
    /// </summary>
    public static class Authentication
    {
        static string Message(AggregateException exception)
        {
            // A canceled task carries no exception, so it gets a fixed message; otherwise the
            // first inner exception's message is passed on.
            return exception == null ? "The request was canceled." : exception.InnerExceptions[0].Message;
        }

        public static void Login(string emailOrUserName, string password, Action<bool, string> onFinish)
        {
            string input = (emailOrUserName ?? string.Empty).Trim();
            // Input containing "@" is taken as an e-mail. Anything else is looked up as a user
            // name by its lower-case form, and the e-mail stored with that profile is used for the
            // sign-in.
            if (input.Contains("@"))
            {
                SignIn(input, password, onFinish);
                return;
            }
            string usernameToLower = input.ToLowerInvariant();
            DBRef.UserProfileReference.GetValueAsync().ContinueWith(task =>
            {
                DataSnapshot user = task.Result.Children.FirstOrDefault(each => (each.Child("usernameToLower").Value as string) == usernameToLower);
                // Empty input is refused even if some profile happens to store an empty lower-case
                // name.
                if (user == null || usernameToLower.Length == 0)
                {
                    onFinish(false, "No account has this username.");
                    return;
                }
                SignIn(user.Child("email").Value as string, password, onFinish);
            });
        }

        static void SignIn(string email, string password, Action<bool, string> onFinish)
        {
            FirebaseAuth.DefaultInstance.SignInWithEmailAndPasswordAsync(email, password).ContinueWith(task =>
            {
                if (task.IsFaulted || task.IsCanceled)
                {
                    onFinish(false, Message(task.Exception));
                    return;
                }
                // Success is reported only after LoadSelf has filled in the user's data.
                Instance.LoadSelf(task.Result.UserId, () => onFinish(true, string.Empty));
            });
        }

        public static void ResetPassword(string email, Action<bool, string> onFinish)
        {
            FirebaseAuth.DefaultInstance.SendPasswordResetEmailAsync(email).ContinueWith(task =>
            {
                if (task.IsFaulted || task.IsCanceled)
                {
                    onFinish(false, Message(task.Exception));
                    return;
                }
                onFinish(true, "A mail to reset your password is on its way to " + email + ".");
            });
        }

        public static void CreateAccount(string email, string password, string passwordConfirm, Action<bool, string> onFinish)
        {
            // The checks run in order: matching passwords, then e-mail format, then length. A
            // 5-character password such as "abc12" fails only the third check.
            if (password != passwordConfirm)
            {
                onFinish(false, "The passwords do not match.");
                return;
            }
            if (!Utility.MailAddressValidation(email))
            {
                onFinish(false, "Email invalid");
                return;
            }
            if (password == null || password.Length < 6)
            {
                onFinish(false, "A password has 6 characters at least.");
                return;
            }
            FirebaseAuth.DefaultInstance.CreateUserWithEmailAndPasswordAsync(email, password).ContinueWith(task =>
            {
                if (task.IsFaulted || task.IsCanceled)
                {
                    onFinish(false, Message(task.Exception));
                    return;
                }
                // The new account gets its starting records before success is reported.
                Instance.SetUpNewUser(task.Result.UserId, email, () => onFinish(true, string.Empty));
            });
        }

        /// <summary>A guest has no e-mail; the profile says "NotSet".</summary>
        public static void CreateAccountGuest(Action<bool, string> onFinish)
        {
            FirebaseAuth.DefaultInstance.SignInAnonymouslyAsync().ContinueWith(task =>
            {
                if (task.IsFaulted || task.IsCanceled)
                {
                    onFinish(false, Message(task.Exception));
                    return;
                }
                // The profile's email field is set to "NotSet" because the guest account has no
                // e-mail.
                Instance.SetUpNewUser(task.Result.UserId, "NotSet", () => onFinish(true, string.Empty));
            });
        }
    }
}
