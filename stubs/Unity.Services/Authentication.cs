// Stand-in for Unity Authentication (Unity.Services.Authentication): anonymous sign-in in process.
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Unity.Services.Authentication
{
    public class SignInOptions
    {
    }

    public interface IAuthenticationService
    {
        string PlayerId { get; }
        bool IsSignedIn { get; }
        bool IsAuthorized { get; }
        bool IsExpired { get; }
        Task SignInAnonymouslyAsync(SignInOptions options = null);
    }

    public static class AuthenticationService
    {
        public static IAuthenticationService Instance { get; } = new AnonymousAuthenticationService();
    }

    internal sealed class AnonymousAuthenticationService : IAuthenticationService
    {
        public string PlayerId { get; private set; }

        public bool IsSignedIn => PlayerId != null;

        public bool IsAuthorized => IsSignedIn && !IsExpired;

        // The session is kept fresh for as long as the program runs.
        public bool IsExpired => false;

        // The first sign-in makes the anonymous player (an id of 28 letters and digits); later ones resume it.
        public Task SignInAnonymouslyAsync(SignInOptions options = null)
        {
            PlayerId ??= RandomNumberGenerator.GetString("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", 28);
            return Task.CompletedTask;
        }
    }
}
