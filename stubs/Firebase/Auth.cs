// Stand-in for the sign-in service (Firebase Authentication): accounts are kept in memory, made by the game's own
// create-account calls; a wrong password, an unknown account and a taken e-mail fail with a message.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public sealed class FirebaseUser
    {
        public string UserId { get; internal set; }
    }

    public sealed class FirebaseAuth
    {
        static FirebaseAuth instance;
        public static FirebaseAuth DefaultInstance { get { return instance ?? (instance = new FirebaseAuth()); } }
        static Task<FirebaseUser> Fail(string message) { return Task.FromException<FirebaseUser>(new FirebaseException(message)); }

        /// <summary>
        /// This stub does not check the e-mail's format or the password's length, while the service
        /// rejects a malformed address and a password shorter than six characters.
        /// </summary>
        public Task<FirebaseUser> CreateUserWithEmailAndPasswordAsync(string email, string password)
        {
            if (Backend.Accounts.Any(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase)))
                return Fail("The email address is already in use by another account.");
            var account = new Backend.Account { UserId = Backend.NewUserId(), Email = email, Password = password };
            Backend.Accounts.Add(account);
            return Task.FromResult(account.User());
        }

        public Task<FirebaseUser> SignInAnonymouslyAsync()
        {
            var account = new Backend.Account { UserId = Backend.NewUserId() };
            Backend.Accounts.Add(account);
            return Task.FromResult(account.User());
        }

        public Task<FirebaseUser> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            var account = Backend.Accounts.FirstOrDefault(a => a.Email != null && string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
            if (account == null) return Fail("There is no user record corresponding to this identifier.");
            if (account.Password != password) return Fail("The password is invalid.");
            return Task.FromResult(account.User());
        }

        public Task SendPasswordResetEmailAsync(string email)
        {
            if (!Backend.Accounts.Any(a => a.Email != null && string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase)))
                return Fail("There is no user record corresponding to this identifier.");
            // The address is only recorded; no mail is sent.
            Backend.SentResetMails.Add(email);
            return Task.CompletedTask;
        }
    }
}
